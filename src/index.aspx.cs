/*
 * Page_Load only calls tools.indexDomainJumpWap, so everything this page does on load comes from
 * that call.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class wap_index : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        tools.indexDomainJumpWap();
    }
}
