/*
 * Hands the root request entirely to tools.indexDomainJump. Page_Load does nothing else, and no
 * template or database work happens in this class.
 */
using System; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
public class index : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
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
tools.indexDomainJump();
}
}
