/*
 * Renders one commodity record into the show.html template. The user id comes from
 * tools.domainToUid and the record from the mid query value. The lookup requires both id and uid
 * to match, so a record belonging to another uid counts as not found. Optional blocks for up to
 * four pictures and a price sit as HTML comments in the template and are uncommented and filled
 * only when the record has that value. Title, content, sort and date placeholders are then filled
 * and the page is written; a missing record or mid gives a 404 notice.
 */
using System; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
public class show : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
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
string mid="";//信息id

uid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip",out domain);
if(domain!=""){
	string[] domainS = domain.Split('|');
	skin = domainS[0];//皮肤名称
	skinS = domainS[1];//风格
	vip = domainS[2];//vip
}
// An empty mid skips the database and goes to the 404 notice further down.
mid = tools.requestDate("mid", 9);

if(uid!=""){
	if(uid!="-1"){
		if(vip!="0"){
			if(mid!=""){
			string outHtml = template.action(uid,skin,"show.html");
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
			conn.Open();
			// Parameters keep mid and uid out of the SQL text; only the first matching row is
			// read.
			string sql = "select top 1 * from zenravel_commodity where id=@mid and uid=@uid";
			System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, conn);
			cmd.Parameters.AddWithValue("@mid", mid);
			cmd.Parameters.AddWithValue("@uid", uid);
			System.Data.SqlClient.SqlDataReader rd = cmd.ExecuteReader();

			if(rd.Read()){
		
				webinfo ws=new webinfo();

				// Each ${pPicN} block is tied to one column: pic_path, pic_path1, pic_path2 and
				// pic_path3 feed pPic1 to pPic4. An empty column leaves its block commented out,
				// and therefore hidden.
				if(rd["pic_path"].ToString()!=""){
				string pPic1 = System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${pPic1}[^!]*?-->").ToString();
				if(pPic1!=""){
					// The replacement also strips the comment delimiters, so the block becomes
					// live markup holding the full picture URL.
					string newpPic1= pPic1.Replace("${pPic1}", "http://"+ws.tdomain+"/"+rd["pic_path"].ToString()).Replace("<!--","").Replace("-->","");
					outHtml = outHtml.Replace(pPic1,newpPic1);
					}
				}
				
				if(rd["pic_path1"].ToString()!=""){
				string pPic2 = System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${pPic2}[^!]*?-->").ToString();
				if(pPic2!=""){
					string newpPic2= pPic2.Replace("${pPic2}", "http://"+ws.tdomain+"/"+rd["pic_path1"].ToString()).Replace("<!--","").Replace("-->","");
					outHtml = outHtml.Replace(pPic2,newpPic2);
					}
				}
				
				if(rd["pic_path2"].ToString()!=""){
				string pPic3 = System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${pPic3}[^!]*?-->").ToString();
				if(pPic3!=""){
					string newpPic3= pPic3.Replace("${pPic3}", "http://"+ws.tdomain+"/"+rd["pic_path2"].ToString()).Replace("<!--","").Replace("-->","");
					outHtml = outHtml.Replace(pPic3,newpPic3);
					}
				}
				
				if(rd["pic_path3"].ToString()!=""){
				string pPic4 = System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${pPic4}[^!]*?-->").ToString();
				if(pPic4!=""){
					string newpPic4= pPic4.Replace("${pPic4}", "http://"+ws.tdomain+"/"+rd["pic_path3"].ToString()).Replace("<!--","").Replace("-->","");
					outHtml = outHtml.Replace(pPic4,newpPic4);
					}
				}
				
				// A price of "0" keeps the price block hidden in the same way.
				if(rd["price"].ToString()!="0"){
				string pPrice = System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${pPrice}[^!]*?-->").ToString();
				if(pPrice!=""){
				string newpPrice= pPrice.Replace("${pPrice}", rd["price"].ToString()).Replace("<!--","").Replace("-->","");
				outHtml = outHtml.Replace(pPrice,newpPrice);
				}
				}

				// The limit N comes from ${pTitle,N}. A value of 0 keeps the title whole; a longer
				// title is converted to text and cut to N, with Math.Min covering text shorter
				// than N after stripping.
				string pTitle = System.Text.RegularExpressions.Regex.Match(outHtml, "\\$\\{pTitle,[\\d]+\\}").ToString();
				if(pTitle!=""){
					int titleNum=0;
					int.TryParse(System.Text.RegularExpressions.Regex.Match(pTitle, "\\d+").ToString(), out titleNum);
					string newpTitle=rd["title"].ToString();
								if(titleNum!=0){
									if(newpTitle.Length>titleNum){	
									newpTitle=tools.htmlToText(newpTitle);
									newpTitle=newpTitle.Substring(0,Math.Min(titleNum,newpTitle.Length));
									}
								}
				outHtml=outHtml.Replace(pTitle,newpTitle);
				}
				
				string pContent = System.Text.RegularExpressions.Regex.Match(outHtml, "\\$\\{pContent,[\\d]+\\}").ToString();
				if(pContent!=""){
					int contentNum=0;
					int.TryParse(System.Text.RegularExpressions.Regex.Match(pContent, "\\d+").ToString(), out contentNum);
					string newpContent=rd["content"].ToString();
								// Image sources starting with /upload/ are made absolute on
								// ws.tdomain before any cutting.
								newpContent = newpContent.Replace("src=\"/upload/", "src=\"http://"+ws.tdomain+"/upload/");
								// Unlike the title, content is cut without tools.htmlToText, so
								// the limit counts markup characters too.
								if(contentNum!=0){
									if(newpContent.Length>contentNum){	
									newpContent = newpContent.Substring(0,contentNum);
									}
								}
				outHtml=outHtml.Replace(pContent,newpContent);
				}
				
				// Sort and date replace every occurrence of their placeholders; ms_date comes out
				// as yyyy-MM-dd.
				outHtml = outHtml.Replace("${pSort}", rd["sort"].ToString());
				outHtml = outHtml.Replace("${pDate}", Convert.ToDateTime(rd["ms_date"].ToString()).ToString("yyyy-MM-dd"));
				
			}else{
			//404

				outHtml = "";
				
					// The 404 status is set before the transfer so the notice page goes out with
					// it; the reader and connection are closed first, as the transfer ends the
					// request.
					Response.Status = "404 Not Found";//如果没有可读项则跳转到404页面
				rd.Close();
				conn.Close();
				conn.Dispose();
					Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
					System.Web.HttpContext.Current.Response.End();

			}
			// On the normal path, the reader and connection are released before the filled page is
			// written and the response ended.
			rd.Close();
			conn.Close();
			conn.Dispose();
			Response.Write(outHtml);
			Response.End();
			}else{
				//404
				
					Response.Status = "404 Not Found";
					Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
					System.Web.HttpContext.Current.Response.End();
			}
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
