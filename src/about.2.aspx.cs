/*
 * Serves the about page. tools.domainToUid returns a user id and, through its out parameter, a
 * '|'-joined string whose first three parts are read as skin, style and vip. If the id is neither
 * empty nor "-1" and vip is not "0", template.action renders about.html in that skin, the result
 * is written, and the response ends.
 */
using System; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
public class about : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
{
    protected System.Web.Profile.DefaultProfile Profile {

        get {

            return (System.Web.Profile.DefaultProfile)this.Context.Profile;

        }

    }

    protected System.Web.HttpApplication ApplicationInstance
{ 
    get 
    { 
        return this.Context.ApplicationInstance; 
    } 
    }

protected void Page_Load(object sender, EventArgs e){
string domain="";//域名
string uid = "";//用户id
string skin = "";//皮肤目录
string skinS = "";//风格
string vip = "";

uid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip",out domain);
if(domain!=""){
	string[] domainS = domain.Split('|');
	skin = domainS[0];//皮肤名称
	skinS = domainS[1];//风格
	vip = domainS[2];//vip
}

// An empty uid leaves Page_Load writing nothing at all.
if(uid!=""){
	if(uid!="-1"){
		if(vip!="0"){
			string outHtml = template.action(uid,skin,"about.html");
			Response.Write(outHtml);
			Response.End();
		}else{
			Server.Transfer("/action/index.aspx?s=tishi&t=vip");
				System.Web.HttpContext.Current.Response.End();
				
		}
	}else{
		
					Response.Status = "404 Not Found";
					Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
					System.Web.HttpContext.Current.Response.End();
	}
}
}
}
