/*
 * Serves the contact page for the suid from tools.domainToUid, writing contact.html through
 * template.actionWap when the vip field is not "0". A suid of "-1" leads to a 404 status and the
 * notfound notice, and a vip of "0" leads to the vip notice. When suid is empty, nothing here
 * runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class wap_contact : System.Web.UI.Page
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
            // webid is split on '|', and its first three fields become stype, nwpstype and vip;
            // with fewer than three fields this throws.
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
                    string htmlstr = template.actionWap(suid, nwpstype, "contact.html");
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
