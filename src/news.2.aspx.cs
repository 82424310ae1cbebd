/*
 * Builds a paged list from zenravel_commodity inside the news.html template. tools.domainToUid
 * returns the user id and '|'-joined fields giving skin, vip and a URL-encoded comma list of sort
 * ids; the s query value picks one of those ids by position. The template's list block is cut out,
 * repeated once per database row with its placeholders filled, and put back; ${cPage} then gets
 * the pager. The count, page-boundary and row queries share one connection and the same uid and
 * sort filter.
 */
using System; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
public class news : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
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

/// <summary>
/// Page_Load is the news list: products.aspx with messsort=2, block ${cNewsList,N}, sort list
/// zenravel_sort_3, and pager links to news.aspx.
/// </summary>
protected void Page_Load(object sender, EventArgs e){
string domain="";//域名
string uid = "";//用户id
string skin = "";//皮肤目录
string skinS = "";//风格
string vip = "";
string p="";
string s="";
string ss="";
string sid="";

uid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip,zenravel_sort_3",out domain);
if(domain!=""){
	string[] domainS = domain.Split('|');
	skin = domainS[0];//皮肤名称
	skinS = domainS[1];//风格
	vip = domainS[2];//vip
	ss = Server.UrlDecode( domainS[3] );//sort
}
// s is a 1-based position in the sort list. When it is absent it becomes "0", which means no
// filter.
s = tools.requestDate("s", 9);
if(s==""){
s="0";
}
if(s!="0"){
if(ss!=""){
	string[] ssA = ss.Split(',');
	// Example: ss "12,15,20" with s "2" gives sid "15". An s beyond the end of the list leaves sid
	// empty, so the list is unfiltered.
	for(int a=0;a<ssA.Length;a++){
		if(s==(a+1).ToString()){
		sid = ssA[a];
		}
	}
}
}
p = tools.requestDate("p");
if(uid!=""){
	if(uid!="-1"){
		if(vip!="0"){
			string outHtml = template.action(uid,skin,"news.html");
			// Without such a block, the template goes out exactly as rendered and ${cPage} is left
			// untouched.
			string cNewsList=System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${cNewsList,\\d+}[^!]*?-->").ToString();
			if(cNewsList!=""){
			webinfo ws=new webinfo();
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
			conn.Open();	
			int cnNum=0;
			// ${cNewsList,10} gives cnNum 10, the page size. The block, minus its comment
			// delimiters and marker, becomes the row template.
			int.TryParse(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(cNewsList,"{cNewsList,\\d+}").ToString(), "\\d+").ToString(),out cnNum);
			string newcNewsList=cNewsList.Replace("<!--","").Replace("-->","").Replace("${cNewsList,"+cnNum.ToString()+"}","");
			
			// The raw s value is carried into the pager links. It is reset to "0" when no sort id
			// was resolved, so the links match the unfiltered list.
			string sortID = tools.requestDate("s");
			string sortRs=" and messsort=2";
			if(sid!=""){
				sortRs+=" and sort=@sort";
			}else{
				sortID="0";
			}
			
			int pageNow=1;
			// A failed parse yields 0, so a bad or negative p means page 1.
			int.TryParse(tools.requestDate("p"),out pageNow);
			if(pageNow<=0){
				pageNow=1;
			}
			
			System.Data.SqlClient.SqlCommand cmd1 = new System.Data.SqlClient.SqlCommand("select count(*) from zenravel_commodity where uid=@uid"+sortRs+"", conn);
			cmd1.Parameters.AddWithValue("@uid", uid);
			if(sid!=""){
				cmd1.Parameters.AddWithValue("@sort", sid);
			}
			int totalNum=System.Convert.ToInt32(cmd1.ExecuteScalar().ToString());
			
			string subsql="";
			// Paging is keyed on num in descending order. Page k reads the N rows whose num is
			// below the minimum num of the first (k-1)*N rows. Example: with N 10, page 3 finds
			// that minimum over the first 20 rows.
			if(pageNow==1){
			subsql= "select top "+cnNum.ToString()+" * from zenravel_commodity where uid=@uid"+sortRs+" order by num desc";
			}else{
			string pageMinNum="0";				
			int subnum=(pageNow-1)*cnNum;
			subsql="select min(num) from zenravel_commodity where id in(select top "+subnum+" id from zenravel_commodity where uid=@uid"+sortRs+" order by num desc)";
			cmd1 = new System.Data.SqlClient.SqlCommand(subsql, conn);
			cmd1.Parameters.AddWithValue("@uid", uid);
			if(sid!=""){
				cmd1.Parameters.AddWithValue("@sort", sid);
			}
			// A page past the end gives NULL, an empty string here, which becomes 0 so that the list
			// comes out empty.
			pageMinNum=cmd1.ExecuteScalar().ToString();
			if(pageMinNum==""){pageMinNum="0";}
			subsql= "select top "+cnNum.ToString()+" * from zenravel_commodity where uid=@uid"+sortRs+" and num<"+pageMinNum+" order by num desc";
			}
			
			cmd1 = new System.Data.SqlClient.SqlCommand(subsql, conn);
			cmd1.Parameters.AddWithValue("@uid", uid);
			if(sid!=""){
				cmd1.Parameters.AddWithValue("@sort", sid);
			}
			System.Data.SqlClient.SqlDataReader rd1 = cmd1.ExecuteReader();
			string outHtmls="";
				while(rd1.Read()){
				string newcNewsListone=newcNewsList;	
				// A row with no pic_path falls back to the skin's nopic.gif; otherwise the picture
				// gets an absolute URL on ws.tdomain.
				string newpPic="template/"+skin+"/images/nopic.gif";
				if(rd1["pic_path"].ToString()!=""){
				newpPic="http://"+ws.tdomain+"/"+rd1["pic_path"].ToString();
				}
				newcNewsListone=newcNewsListone.Replace("${pLink}","/show.aspx?mid="+rd1["id"].ToString());
				newcNewsListone=newcNewsListone.Replace("${pDate}",Convert.ToDateTime(rd1["ms_date"].ToString()).ToString("yyyy-MM-dd"));
				newcNewsListone=newcNewsListone.Replace("${pSort}",rd1["sort"].ToString());
				newcNewsListone=newcNewsListone.Replace("${pPic}",newpPic);
				newcNewsListone=newcNewsListone.Replace("${pPrice}",rd1["price"].ToString());
					string pTitle = System.Text.RegularExpressions.Regex.Match(newcNewsListone, "\\$\\{pTitle,[\\d]+\\}").ToString();
					if(pTitle!=""){
						int titleNum=0;
						int.TryParse(System.Text.RegularExpressions.Regex.Match(pTitle, "\\d+").ToString(), out titleNum);
						string newpTitle=rd1["title"].ToString();
						// An N of 0 keeps the title whole. A title longer than N is converted to
						// text and cut, with Math.Min covering text that shrank below N. Example:
						// N 8 and a 20-character title give 8 characters, while a 6-character
						// title stays exactly as stored.
						if(titleNum!=0){
							if(newpTitle.Length>titleNum){
							newpTitle=tools.htmlToText(newpTitle);
							newpTitle=newpTitle.Substring(0,Math.Min(titleNum,newpTitle.Length));
							}
						}
					newcNewsListone=newcNewsListone.Replace(pTitle,newpTitle);
					}
					string pContent = System.Text.RegularExpressions.Regex.Match(newcNewsListone, "\\$\\{pContent,[\\d]+\\}").ToString();
					if(pContent!=""){
						int contentNum=0;
						int.TryParse(System.Text.RegularExpressions.Regex.Match(pContent, "\\d+").ToString(), out contentNum);
						string newpContent=rd1["content"].ToString();
						if(contentNum!=0){
							if(newpContent.Length>contentNum){
							newpContent=tools.htmlToText(newpContent);
							// Checked again because stripping markup may leave fewer than
							// contentNum characters, which would make Substring throw.
							if(newpContent.Length>contentNum){
							newpContent= newpContent.Substring(0,contentNum);
							}
							}
						}
					newcNewsListone=newcNewsListone.Replace(pContent,newpContent);
					}
					outHtmls = outHtmls + newcNewsListone;
				}
				
				// When there are no rows, the block simply vanishes.
				outHtml=outHtml.Replace(cNewsList,outHtmls);
			rd1.Close();
			//页码
			int nowPageAll=totalNum/cnNum;
			float totalYu=totalNum % cnNum;
			if(totalYu>0){
			nowPageAll++;
			}

			// Links start six pages back (never below 1) and run up to eleven further, capped at
			// the last page; page 10 of 30 shows 4 to 15. With no rows, nowPageAll is 0 and no
			// numbered link appears.
			int showindex=0;
			if((pageNow-6)<1){
			   showindex=1;
			}else{
			   showindex=pageNow-6;
			}
			int showindexEND=0;
			if((showindex+11)>nowPageAll){
			showindexEND=nowPageAll;
			}else{
			showindexEND=showindex+11;
			}
			string pageHtml="<div class=\"pn\">第"+pageNow+"/"+nowPageAll+"页</div><div class=\"pn\"><a href=\"/news.aspx?s="+Server.UrlEncode(sortID)+"&p=1\">首页</a></div>";
			for(int i=showindex;i<=showindexEND;i++){
			// The current page's link also gets the pnc class.
			if(i==pageNow){
			pageHtml=pageHtml+"<div class=\"pn pnc\"><a href=\"/news.aspx?s="+Server.UrlEncode(sortID)+"&p="+i.ToString()+"\">"+i+"</a></div>";
			}else{
			pageHtml=pageHtml+"<div class=\"pn\"><a href=\"/news.aspx?s="+Server.UrlEncode(sortID)+"&p="+i.ToString()+"\">"+i+"</a></div>";
			}
			}
			pageHtml=pageHtml+"<div class=\"pn\"><a href=\"/news.aspx?s="+Server.UrlEncode(sortID)+"&p="+nowPageAll.ToString()+"\">尾页</a></div>";
			outHtml=outHtml.Replace("${cPage}",pageHtml);
			conn.Close();
			conn.Dispose();
			}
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
