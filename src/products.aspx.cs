/*
 * Renders a paged product list for the mobile pages from a site template. The lookup call returns
 * the site id plus a pipe-separated settings string, and an optional category index picks one name
 * from that settings list. The template's commented list block gives the page size and the row
 * markup, which is filled once per database row. The page links are then inserted, and the whole
 * page is written and the response ended.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.Configuration;
using System.Text.RegularExpressions;
public partial class wap_products : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string ids = "";
        string style = "";
        string styles = "";
        string adminStr = "";
        string s = "";
        string n = "";
        string g = "";
        string sorts = "";
        // ids comes back as four pipe-separated fields, which are read below by position (0 to 3).
        string uid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip,zenravel_sort_2", out ids);
        if (ids != "")
        {
            string[] idss = ids.Split('|');
            style = idss[0];
            styles = idss[1];
            adminStr = idss[2];//vip权限
            sorts = Server.UrlDecode(idss[3]);
        }
        // An empty value is treated as "0", which means no category filter.
        s = tools.requestDate("s", 9);
        if (s == "")
        {
            s = "0";
        }
        // The index is 1-based against the comma list, so sorts "A,B,C" with s "2" gives g "B"; an
        // index out of range leaves g empty and the list unfiltered.
        if (s != "0")
        {
            if (sorts != "")
            {
                string[] sortsss = sorts.Split(',');
                for (int i = 0; i < sortsss.Length; i++)
                {
                    if (s == (i + 1).ToString())
                    {
                        g = sortsss[i];
                    }
                }
            }
        }
        n = tools.requestDate("p");
        // An empty uid writes nothing, "-1" gives a not-found response, and any other value
        // renders the page when the VIP field is not "0".
        if (uid != "")
        {
            if (uid != "-1")
            {
                if (adminStr != "0")
                {
                    string modi = template.actionWap(uid, styles, "products.html");
                    // The match is an HTML comment that holds ${cProductsList,N} and no '!'
                    // characters; without such a block the template is written unchanged.
                    string temp = Regex.Match(modi, "<!--[^!]*?\\${cProductsList,\\d+}[^!]*?-->").ToString();
                 if (temp != "")
                    {
                        webinfo webinfo = new webinfo();
                        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
                        conn.Open();
        int showedit = 0;
        // N from the token becomes the page size used by every TOP clause and by the page count.
        int.TryParse(Regex.Match(Regex.Match(temp, "{cProductsList,\\d+}").ToString(),"\\d+").ToString(),out showedit);
        // show is the per-row markup, with the comment markers and the list token removed.
        string show = temp.Replace("<!--","").Replace("-->", "").Replace("${cProductsList," + showedit.ToString() + "}","");
        // S keeps the raw request value for the paging links.
        string S = tools.requestDate("s");
        string where = " and messsort=1";
        if (g != "")
        {
            g = tools.valiSqlStr(g);
            where += " and sort=@sort";
        }
        else
        {
            // With no category matched, the links carry s=0 so later pages are not filtered
            // either.
            S = "0";
        }
        int page = 1;
        int.TryParse(tools.requestDate("p"),out page);
        if (page <= 0)
        {
            page = 1;
        }
        SqlCommand myCommand = new SqlCommand("select count(*) from zenravel_commodity where uid=@uid" + where, conn);
        myCommand.Parameters.AddWithValue("@uid", uid);
        myCommand.Parameters.AddWithValue("@sort", g);
                            int countRs = Convert.ToInt32(myCommand.ExecuteScalar().ToString());
                        string sqlStr = "";
                        if (page == 1)
                        {
                            sqlStr = "select top " + showedit.ToString() + " * from zenravel_commodity where uid=@uid" + where + " order by num desc";
                        }
                        else
                        {
                            string minid = "0";
                            // Keyset paging: for N=10 and page 3, topnum is 20, and minid becomes
                            // the smallest num among the first 20 rows in num-descending order.
                            int topnum = (page - 1) * showedit;
                            myCommand = new SqlCommand("select min(num) from zenravel_commodity where id in(select top " + topnum.ToString() + " id from zenravel_commodity where uid=@uid" + where + " order by num desc)", conn);
                            myCommand.Parameters.AddWithValue("@uid", uid);
                            myCommand.Parameters.AddWithValue("@sort", g);
                            // When no rows match, min returns NULL, which becomes an empty string
                            // here; it is replaced with "0".
                            minid = myCommand.ExecuteScalar().ToString();
                            if (minid == "")
                            {
                                minid = "0";
                            }
                            // Rows strictly below minid in num order form the requested page.
                            sqlStr = "select top " + showedit.ToString() + " * from zenravel_commodity where uid=@uid" + where + " and num<" + minid + " order by num desc";
                        }
                        myCommand = new SqlCommand(sqlStr, conn);
                        myCommand.Parameters.AddWithValue("@uid", uid);
                        myCommand.Parameters.AddWithValue("@sort", g);
                        SqlDataReader objReader = myCommand.ExecuteReader();
                        string middle = "";
                        // listTemp keeps the whole matched block, because temp is reused for each
                        // row and the block is later replaced in modi.
                        string listTemp = temp;
                        while (objReader.Read())
                        {
                            temp = show;
                            // This placeholder image from the style folder is used when the row
                            // has no picture path.
                            string cPic = @"/template/wap/" + style + @"/images/nopic.gif";
                            if (objReader["pic_path"].ToString() != "")
                            {
                                cPic = "http://" + webinfo.tdomain + "/" + objReader["pic_path"].ToString();
                            }
                            temp = temp.Replace("${pLink}", "/wap/show.aspx?mid=" + objReader["id"].ToString());
                            temp = temp.Replace("${pDate}", Convert.ToDateTime(objReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                            temp = temp.Replace("${pSort}", objReader["sort"].ToString());
                            temp = temp.Replace("${pPic}", cPic);
                            temp = temp.Replace("${pPrice}", objReader["price"].ToString());
                            // Only the first ${pTitle,N} token is found. The Replace call then
                            // replaces every copy of that exact token.
                            string regiptitle = Regex.Match(temp, @"\$\{pTitle,[\d]+\}").ToString();
                            if (regiptitle != "")
                            {
                                int length = 0;
                                int.TryParse(Regex.Match(regiptitle, @"\d+").ToString(),out length);
                                string newtitle = objReader["title"].ToString();
                                // A length of 0 inserts the full title. HTML is stripped only when
                                // truncation applies, so a title of 12 characters with N=8 is
                                // converted to text and cut to 8 characters, while shorter titles
                                // keep their markup.
                                if (length != 0)
                                {
                                    if (newtitle.Length > length)
                                    {
                                        newtitle = tools.htmlToText(newtitle);
                                        newtitle = newtitle.Substring(0, Math.Min(length, newtitle.Length));
                                    }
                                }
                                temp = temp.Replace(regiptitle, newtitle);
                            }
                            // This works the same way as the title, using the content column and
                            // ${pContent,N}.
                            string regipcontent = Regex.Match(temp, @"\$\{pContent,[\d]+\}").ToString();
                            if (regipcontent != "")
                            {
                                int length = 0;
                                int.TryParse(Regex.Match(regipcontent, @"\d+").ToString(),out length);
                                string newcontent = objReader["content"].ToString();
                                if (length != 0)
                                {
                                    if (newcontent.Length > length)
                                    {
                                        newcontent = tools.htmlToText(newcontent);
                                        newcontent = newcontent.Substring(0, Math.Min(length, newcontent.Length));
                                    }
                                }
                                temp = temp.Replace(regipcontent, newcontent);
                            }
                            middle += temp;
                        }
                        // The rendered rows replace the original block, comment markers included.
                        modi = modi.Replace(listTemp, middle);
                        objReader.Close();
                        //分页处理开始======================================||
                        int pageAll = countRs / showedit;
                        // Ceiling division: 25 rows with a page size of 10 gives 2, plus 1 for the
                        // remainder, so 3 pages.
                        float pageRemain = countRs % showedit;
                        if (pageRemain > 0)
                        {
                            pageAll += 1;
                        }

                        int pagePri = 0;
                        // Previous is clamped to page 1.
                        if (page <= 1)
                        {
                            pagePri = 1;
                        }
                        else
                        {
                            pagePri = page - 1;
                        }
                        int pageNext = 0;
                        // Next is clamped to the last page. With no rows, pageAll is 0, so the
                        // link carries p=0, which the page check above turns back into page 1.
                        if (page >= pageAll)
                        {
                            pageNext = pageAll;
                        }
                        else
                        {
                            pageNext = page + 1;
                        }
                        // The links for first, previous, next and last keep the same s value so
                        // the category filter carries across pages.
                        string rellPage = @"<div class=""pn"">第" + page + "/" + pageAll + @"页</div><div class=""pn""><a href=""/wap/products.aspx?s=" + Server.UrlEncode(S) + "&p=1" + @""">首页</a></div><div class=""pn""><a href=""/wap/products.aspx?s=" + Server.UrlEncode(S) + "&p=" + pagePri + @""">上一页</a></div><div class=""pn""><a href=""/wap/products.aspx?s=" + Server.UrlEncode(S) + "&p=" + pageNext + @""">下一页</a></div><div class=""pn""><a href=""/wap/products.aspx?s=" + Server.UrlEncode(S) + "&p=" + pageAll + @""">尾页</a></div>";
                        modi = modi.Replace("${cPage}", rellPage);
                        //分页处理结束||=====================================||
                        conn.Close();
                        conn.Dispose();
                    }
                    // Response.End stops further page processing after the raw template output.
                    Response.Write(modi);
                    Response.End();
                }
                else
                {
                    // Sites whose VIP field is "0" are sent to the notice page instead of the
                    // list.
                    Server.Transfer("/action/index.aspx?s=tishi&t=vip");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            else
            {
                // The 404 status is set before the transfer, so the notice page is served with
                // that status.
                Response.Status = "404 Not Found";
                Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
}
