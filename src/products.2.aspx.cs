/*
 * Lists commodity rows with messsort=1 in the products.html template, page by page and optionally
 * filtered to one sort. tools.domainToUid supplies the user id and '|'-joined fields; the fourth
 * field is a URL-encoded comma list of sort ids, which the s query value indexes from 1. The
 * commented template block holding ${cProductsList,N} serves as a row pattern: each row fills a
 * copy of it, the copies replace the block, and ${cPage} receives pager links back to
 * products.aspx. All three queries use one connection and the same uid and sort filter.
 */
using System; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
public class products : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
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
string p="";
string s="";
string ss="";
string sid="";

uid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip,zenravel_sort_2",out domain);
if(domain!=""){
	string[] domainS = domain.Split('|');
	skin = domainS[0];//皮肤名称
	skinS = domainS[1];//风格
	vip = domainS[2];//vip
	ss = Server.UrlDecode( domainS[3] );//sort
}
// An s of "0", or a missing s, means all sorts; otherwise the s-th entry of the list becomes sid.
// Example: ss "3,7" with s "2" gives sid "7", while s "5" finds nothing and the filter is dropped.
s = tools.requestDate("s", 9);
if(s==""){
s="0";
}
if(s!="0"){
if(ss!=""){
	string[] ssA = ss.Split(',');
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
			string outHtml = template.action(uid,skin,"products.html");
			// Matches the first HTML comment holding the marker with no '!' between its
			// delimiters. If there is none, the page is written without a list or pager.
			string cProductsList=System.Text.RegularExpressions.Regex.Match(outHtml, "<!--[^!]*?\\${cProductsList,\\d+}[^!]*?-->").ToString();
			if(cProductsList!=""){
			webinfo ws=new webinfo();
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
			conn.Open();
			int cpNum=0;
			// cpNum is the N from the marker (for example, 12 for ${cProductsList,12}) and sets
			// the page size.
			int.TryParse(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(cProductsList,"{cProductsList,\\d+}").ToString(), "\\d+").ToString(),out cpNum);
			string newcProductsList=cProductsList.Replace("<!--","").Replace("-->","").Replace("${cProductsList,"+cpNum.ToString()+"}","");
			
			// Pager links carry this raw s value, forced to "0" when the filter was dropped.
			string sortID = tools.requestDate("s");
			string sortRs=" and messsort=1";
			if(sid!=""){
				sortRs+=" and sort=@sort";
			}else{
				sortID="0";
			}
			
			int pageNow=1;
			// An invalid, zero or negative p falls back to page 1.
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
			// Page 1 takes the top cpNum rows by num descending. A later page takes the cpNum rows
			// below the smallest num among the preceding (page-1)*cpNum rows; for example, page 2
			// at 12 per page starts below the 12th row's num.
			if(pageNow==1){
			subsql= "select top "+cpNum.ToString()+" * from zenravel_commodity where uid=@uid"+sortRs+" order by num desc";
			}else{
			string pageMinNum="0";				
			int subnum=(pageNow-1)*cpNum;
			subsql="select min(num) from zenravel_commodity where id in(select top "+subnum+" id from zenravel_commodity where uid=@uid"+sortRs+" order by num desc)";
			cmd1 = new System.Data.SqlClient.SqlCommand(subsql, conn);
			cmd1.Parameters.AddWithValue("@uid", uid);
			if(sid!=""){
				cmd1.Parameters.AddWithValue("@sort", sid);
			}
			// Past the last row min(num) is NULL, which makes pageMinNum empty; it becomes 0, so
			// num<0 finds no rows.
			pageMinNum=cmd1.ExecuteScalar().ToString();
			if(pageMinNum==""){pageMinNum="0";}
			subsql= "select top "+cpNum.ToString()+" * from zenravel_commodity where uid=@uid"+sortRs+" and num<"+pageMinNum+" order by num desc";
			}
			cmd1 = new System.Data.SqlClient.SqlCommand(subsql, conn);
			cmd1.Parameters.AddWithValue("@uid", uid);
			if(sid!=""){
				cmd1.Parameters.AddWithValue("@sort", sid);
			}
			System.Data.SqlClient.SqlDataReader rd1 = cmd1.ExecuteReader();
			string outHtmls="";
				while(rd1.Read()){
				string newcProductsListone=newcProductsList;	
				// The default picture lives under the skin folder; a stored pic_path becomes an
				// absolute URL on ws.tdomain.
				string newpPic="template/"+skin+"/images/nopic.gif";
				if(rd1["pic_path"].ToString()!=""){
				newpPic="http://"+ws.tdomain+"/"+rd1["pic_path"].ToString();
				}


				newcProductsListone=newcProductsListone.Replace("${pLink}","/show.aspx?mid="+rd1["id"].ToString());
				// ms_date is reformatted as yyyy-MM-dd.
				newcProductsListone=newcProductsListone.Replace("${pDate}",Convert.ToDateTime(rd1["ms_date"].ToString()).ToString("yyyy-MM-dd"));
				newcProductsListone=newcProductsListone.Replace("${pSort}",rd1["sort"].ToString());
				newcProductsListone=newcProductsListone.Replace("${pPic}",newpPic);
				newcProductsListone=newcProductsListone.Replace("${pPrice}",rd1["price"].ToString());
					// The marker's digits set a length limit; a limit of 0 leaves the title whole.
					string pTitle = System.Text.RegularExpressions.Regex.Match(newcProductsListone, "\\$\\{pTitle,[\\d]+\\}").ToString();
					if(pTitle!=""){
						int titleNum=0;
						int.TryParse(System.Text.RegularExpressions.Regex.Match(pTitle, "\\d+").ToString(), out titleNum);
						string newpTitle=rd1["title"].ToString();
						if(titleNum!=0){
							// Only an over-long title is converted with tools.htmlToText before
							// cutting, so a short title keeps any markup it has.
							if(newpTitle.Length>titleNum){
							newpTitle=tools.htmlToText(newpTitle);
							newpTitle=newpTitle.Substring(0,Math.Min(titleNum,newpTitle.Length));
							}
						}
					newcProductsListone=newcProductsListone.Replace(pTitle,newpTitle);
					}
					string pContent = System.Text.RegularExpressions.Regex.Match(newcProductsListone, "\\$\\{pContent,[\\d]+\\}").ToString();
					if(pContent!=""){
						int contentNum=0;
						int.TryParse(System.Text.RegularExpressions.Regex.Match(pContent, "\\d+").ToString(), out contentNum);
						string newpContent=rd1["content"].ToString();
						if(contentNum!=0){
							// Uses the same limit rule as the title; the inner check keeps
							// Substring in range once markup has been stripped.
							if(newpContent.Length>contentNum){
							newpContent=tools.htmlToText(newpContent);
							if(newpContent.Length>contentNum){
							newpContent= newpContent.Substring(0,contentNum);
							}
							}
						}
					newcProductsListone=newcProductsListone.Replace(pContent,newpContent);
					}
					outHtmls = outHtmls + newcProductsListone;
				}
				
				// Zero rows leave nothing where the block was.
				outHtml=outHtml.Replace(cProductsList,outHtmls);
			rd1.Close();
			//页码
			int nowPageAll=totalNum/cpNum;
			float totalYu=totalNum % cpNum;
			if(totalYu>0){
			nowPageAll++;
			}

			// Shows at most twelve numbered links, starting six before the current page (or at 1)
			// and stopping at the last page; page 3 of 20 shows 1 to 12.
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
			string pageHtml="<div class=\"pn\">第"+pageNow+"/"+nowPageAll+"页</div><div class=\"pn\"><a href=\"/products.aspx?s="+Server.UrlEncode(sortID)+"&p=1\">首页</a></div>";
			for(int i=showindex;i<=showindexEND;i++){
			if(i==pageNow){
			pageHtml=pageHtml+"<div class=\"pn pnc\"><a href=\"/products.aspx?s="+Server.UrlEncode(sortID)+"&p="+i.ToString()+"\">"+i+"</a></div>";
			}else{
			pageHtml=pageHtml+"<div class=\"pn\"><a href=\"/products.aspx?s="+Server.UrlEncode(sortID)+"&p="+i.ToString()+"\">"+i+"</a></div>";
			}
			}
			pageHtml=pageHtml+"<div class=\"pn\"><a href=\"/products.aspx?s="+Server.UrlEncode(sortID)+"&p="+nowPageAll.ToString()+"\">尾页</a></div>";
			// Only reached when the list block existed.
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
