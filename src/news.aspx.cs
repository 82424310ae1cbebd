/*
 * Renders the news list for the suid from tools.domainToUid. It loads news.html through
 * template.actionWap, finds the commented block holding ${cNewsList,N}, and repeats that block
 * once per zenravel_commodity row with messsort 2, N rows a page, optionally narrowed to one sort.
 * Paging uses the num column as a descending key instead of row offsets, and ${cPage} is replaced
 * with a pager. A suid of "-1" gets the notfound notice with a 404, and a vip of "0" gets the vip
 * notice.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

public partial class wap_news : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string webid = "";
        string stype = "";
        string nwpstype = "";
        string vip = "";
        string keyword = "";
        string s = "";
        string suid = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip,zenravel_sort_3", out webid);
        if (webid != "")
        {
            string[] webidarry = webid.Split('|');
            stype = webidarry[0];
            nwpstype = webidarry[1];
            vip = webidarry[2];
            // The fourth field is URL-decoded and holds comma-separated sort names.
            keyword = Server.UrlDecode(webidarry[3]);
        }
        // s picks a sort name by its 1-based position in keyword. With keyword "A,B,C" and s=2, s
        // becomes "B". An s that is 0, empty or past the end of the list leaves s empty, so no
        // sort filter applies.
        string sort = tools.requestDate("s", 9);
        if (sort == "")
        {
            sort = "0";
        }
        if (sort != "0")
        {
            if (keyword != "")
            {
                string[] keywordlist = keyword.Split(',');
                for (int i = 0; i < keywordlist.Length; i++)
                {
                    if (sort == (i + 1).ToString())
                    {
                        s = keywordlist[i];
                    }
                }
            }
        }
        string strp = tools.requestDate("p");
        if (suid != "")
        {
            if (suid != "-1")
            {
                if (vip != "0")
                {
                    string htmlstr = template.actionWap(suid, nwpstype, "news.html");
                    // w is the first whole comment that contains ${cNewsList,N}. The pattern
                    // forbids '!' inside the block, so when no block matches, the template is
                    // written without the list or paging filled in.
                    string w = Regex.Match(htmlstr, "<!--[^!]*?\\${cNewsList,\\d+}[^!]*?-->").ToString();
                    if (w != "")
                    {
                        webinfo siteInfo = new webinfo();
                        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
                        conn.Open();
                        int pagerecordcount = 0;
                        // pagerecordcount is N from the marker, for example 10 from
                        // ${cNewsList,10}. instr is the block with its comment delimiters and the
                        // marker removed, and it serves as the pattern for each row.
                        int.TryParse(Regex.Match(Regex.Match(w, "{cNewsList,\\d+}").ToString(), "\\d+").ToString(), out pagerecordcount);
                        string instr = w.Replace("<!--", "").Replace("-->", "").Replace("${cNewsList," + pagerecordcount.ToString() + "}", "");
                        // pasrid is the raw s echoed into the pager links. It is reset to "0" when
                        // no sort name matched, so links carry no unmatched value.
                        string pasrid = tools.requestDate("s");
                        // str_sql is shared by the count, boundary and page queries, so all three
                        // apply the same filter.
                        string str_sql = " and messsort=2";
                        if (s != "")
                        {
                            str_sql += " and sort=@sort";
                        }
                        else
                        {
                            pasrid = "0";
                        }
                        int ii = 1;
                        // A missing or non-numeric p parses to 0, and any value of 0 or less
                        // becomes page 1.
                        int.TryParse(tools.requestDate("p"), out ii);
                        if (ii <= 0)
                        {
                            ii = 1;
                        }
                        SqlCommand cmd = new SqlCommand("select count(*) from zenravel_commodity where uid=@uid" + str_sql, conn);
                        cmd.Parameters.AddWithValue("@uid", suid);
                        if (s != "")
                        {
                            cmd.Parameters.AddWithValue("@sort", s);
                        }
                        int allrecordnum = System.Convert.ToInt32(cmd.ExecuteScalar().ToString());
                        string str = "";
                        // Page 1 takes the top N rows by num. For a later page, the code finds the
                        // smallest num among the first (ii-1)*N rows and takes the next N rows
                        // below it. With N=10 and page 3, the 20 highest nums give a minimum m,
                        // and the page is the top 10 rows with num<m.
                        if (ii == 1)
                        {
                            str = "select top " + pagerecordcount.ToString() + " * from zenravel_commodity where uid=@uid" + str_sql + " order by num desc";
                        }
                        else
                        {
                            string minid = "0";
                            int a = (ii - 1) * pagerecordcount; 
                            cmd = new SqlCommand("select min(num) from zenravel_commodity where id in(select top " + a.ToString() + " id from zenravel_commodity where uid=@uid" + str_sql + " order by num desc)", conn);
                            cmd.Parameters.AddWithValue("@uid", suid);
                            if (s != "")
                            {
                                cmd.Parameters.AddWithValue("@sort", s);
                            }
                            // Past the last record, min() returns null and becomes "", then 0,
                            // so num<0 finds no rows.
                            minid = cmd.ExecuteScalar().ToString();
                            if (minid == "") { minid = "0"; }
                            str = "select top " + pagerecordcount.ToString() + " * from zenravel_commodity where uid=@uid" + str_sql + " and num<" + minid + " order by num desc";
                        }
                        cmd = new SqlCommand(str, conn);
                        cmd.Parameters.AddWithValue("@uid", suid);
                        if (s != "")
                        {
                            cmd.Parameters.AddWithValue("@sort", s);
                        }
                        SqlDataReader sdr = cmd.ExecuteReader();
                        string tr = "";
                        string translist = instr;
                        // Each row starts again from the clean pattern kept in translist, fills
                        // its markers and is appended to tr. tr then replaces the whole block w in
                        // the page.
                        while (sdr.Read())
                        {
                            instr = translist;
                            // A row without pic_path gets nopic.gif from the style's images
                            // folder. Otherwise the picture is an absolute URL on tdomain.
                            string trlist = "/template/wap/" + stype + "/images/nopic.gif";
                            if (sdr["pic_path"].ToString() != "")
                            {
                                trlist = "http://" + siteInfo.tdomain + "/" + sdr["pic_path"].ToString();
                            }
                            instr = instr.Replace("${pLink}", "/wap/show.aspx?mid=" + sdr["id"].ToString());
                            instr = instr.Replace("${pDate}", System.Convert.ToDateTime(sdr["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                            instr = instr.Replace("${pSort}", sdr["sort"].ToString());
                            instr = instr.Replace("${pPic}", trlist);
                            instr = instr.Replace("${pPrice}", sdr["price"].ToString());


                            // The first ${pTitle,N} found sets the length, and every identical
                            // copy of that marker gets the same text. An N of 0 leaves the title
                            // whole.
                            string tmpstr = Regex.Match(instr, "\\$\\{pTitle,[\\d]+\\}").ToString();
                            if (tmpstr != "")
                            {
                                int tmpint = 0;
                                int.TryParse(Regex.Match(tmpstr, "\\d+").ToString(), out tmpint);
                                string tmpstr1 = sdr["title"].ToString();
                                if (tmpint != 0)
                                {
                                    // Text is cut only when longer than the limit. HTML is
                                    // stripped before cutting, and the cut stops at the end of a
                                    // string that shrinks below the limit.
                                    if (tmpstr1.Length > tmpint)
                                    {
                                        tmpstr1 = tools.htmlToText(tmpstr1);
                                        tmpstr1 = tmpstr1.Substring(0, Math.Min(tmpint, tmpstr1.Length));
                                    }
                                }
                                instr = instr.Replace(tmpstr, tmpstr1);
                            }


                            // Content follows the title rule. With ${pContent,50} and
                            // 200-character content, HTML is stripped and the first 50 characters
                            // are kept. Content of 50 characters or fewer keeps its HTML.
                            tmpstr = Regex.Match(instr, "\\$\\{pContent,[\\d]+\\}").ToString();
                            if (tmpstr != "")
                            {
                                int tmpint = 0;
                                int.TryParse(Regex.Match(tmpstr, "\\d+").ToString(), out tmpint);
                                string tmpstr1 = sdr["content"].ToString();
                                if (tmpint != 0)
                                {
                                    if (tmpstr1.Length > tmpint)
                                    {
                                        tmpstr1 = tools.htmlToText(tmpstr1);
                                        tmpstr1 = tmpstr1.Substring(0, Math.Min(tmpint, tmpstr1.Length));
                                    }
                                }
                                instr = instr.Replace(tmpstr, tmpstr1);
                            }


                            tr += instr;
                        }
                        htmlstr = htmlstr.Replace(w, tr);
                        sdr.Close();


                        //分页
                        int g2 = 0;
                        // The page count rounds up: 25 rows at 10 a page give 2, plus 1 for the
                        // remainder of 5, so p is 3.
                        int p = allrecordnum / pagerecordcount;
                        float u = allrecordnum % pagerecordcount;
                        if (u > 0)
                        {
                            p += 1;
                        }
                        int updownpage = 0;
                        // The previous link never goes below page 1, and the next link never goes
                        // above p; on the last page, next points at p itself.
                        if (ii <= 1)
                        {
                            updownpage = 1;
                        }
                        else
                        {
                            updownpage = ii - 1;
                        }
                        if (ii >= p)
                        {
                            g2 = p;
                        }
                        else
                        {
                            g2 = ii + 1;
                        }
                        // The pager shows page ii of p, and every link carries the URL-encoded
                        // sort so moving between pages keeps the filter.
                        string pagestr = "<div class=\"pn\">第" + ii + "/" + p + "页</div>" +
                            "<div class=\"pn\"><a href=\"/wap/news.aspx?s=" + Server.UrlEncode(pasrid) + "&p=1\">首页</a></div>" +
                            "<div class=\"pn\"><a href=\"/wap/news.aspx?s=" + Server.UrlEncode(pasrid) + "&p=" + updownpage + "\">上一页</a></div>" +
                            "<div class=\"pn\"><a href=\"/wap/news.aspx?s=" + Server.UrlEncode(pasrid) + "&p=" + g2 + "\">下一页</a></div>" +
                            "<div class=\"pn\"><a href=\"/wap/news.aspx?s=" + Server.UrlEncode(pasrid) + "&p=" + p + "\">尾页</a></div>";
                        htmlstr = htmlstr.Replace("${cPage}", pagestr);
                        
                        // One connection serves the count, boundary and page queries, and it is
                        // closed here after the reader.
                        conn.Close();
                        conn.Dispose();
                    }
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
