/*
 * Serves the about page for the suid that tools.domainToUid returns, writing about.html as
 * rendered by template.actionWap when the vip field is not "0". A suid of "-1" gets a 404 status
 * and a transfer to the notfound notice. A vip of "0" is transferred to the vip notice. An empty
 * suid matches no branch, so this handler writes nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class wap_about : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string webid = "";
        string stype = "";
        string nwpstype = "";
        string vip = "";
        string suid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip", out webid);
        if (webid != "")
        {
            // webid must carry at least three '|'-separated fields, read in order as stype,
            // nwpstype and vip; fewer fields throw an index error here.
            string[] webidarry = webid.Split('|');
            stype = webidarry[0];
            nwpstype = webidarry[1];
            vip = webidarry[2];
        }
        if (suid != "")
        {
            if (suid != "-1")
            {
                if (vip != "0")
                {
                    string htmlstr = template.actionWap(suid, nwpstype, "about.html");
                    Response.Write(htmlstr);
                    Response.End();
                }
                else
                {
                    Server.Transfer("/action/index.aspx?s=tishi&t=vip");
                    HttpContext.Current.Response.End();
                }
            }
            else
            {
                this.Response.Status = "404 Not Found";
                Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                HttpContext.Current.Response.End();
            }
        }
    }
}
