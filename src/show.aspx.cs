/*
 * Renders one zenravel_commodity record into show.html, chosen by the mid parameter and limited to
 * the uid from tools.domainToUid. Optional parts of the template sit inside <!-- --> comments and
 * are uncommented only when the record has a value for them, such as a picture path or a non-zero
 * price. The title, content, sort and date markers are then filled in. A missing mid, a record not
 * found for this uid or a uid of "-1" leads to the notfound notice with a 404, and a vip of "0"
 * leads to the vip notice.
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

public partial class wap_show : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string webid = "";
        string stype = "";
        string mnwpstype = "";
        string vip = "";
        // uide plays the role suid plays on the other pages, with "" and "-1" handled the same
        // way.
        string uide = tools.domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip", out webid);
        if (webid != "")
        {
            string[] webidarry = webid.Split('|');
            stype = webidarry[0];
            mnwpstype = webidarry[1];
            vip = webidarry[2];
        }
        string mid = tools.requestDate("mid", 9);
        if (uide != "")
        {
            if (uide != "-1")
            {
                if (vip != "0")
                {
                    if (mid != "")
                    {
                        string str = template.actionWap(uide, mnwpstype, "show.html");
                        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
                        conn.Open();
                        // Matching on both id and uid means a mid that belongs to another uid
                        // finds no row and takes the 404 path.
                        string sql = "select top 1 * from zenravel_commodity where id=@mid and uid=@uid";
                        SqlCommand cmd = new SqlCommand(sql, conn);
                        cmd.Parameters.AddWithValue("@mid", mid);
                        cmd.Parameters.AddWithValue("@uid", uide);
                        SqlDataReader sdr = cmd.ExecuteReader();
                        if (sdr.Read())
                        {
                            webinfo siteInfo = new webinfo();
                            string tmpstr = "";
                            if (sdr["pic_path"].ToString() != "")
                            {
                                tmpstr = Regex.Match(str, "<!--[^!]*?\\${pPic1}[^!]*?-->").ToString();
                                if (tmpstr != "")
                                {
                                    string tmpstr1 = tmpstr.Replace("${pPic1}", "http://" + siteInfo.tdomain + "/" + sdr["pic_path"].ToString()).Replace("<!--", "").Replace("-->", "");
                                    str = str.Replace(tmpstr, tmpstr1);
                                }
                            }
                            // Columns are offset from the markers: pic_path1 fills ${pPic2},
                            // pic_path2 fills ${pPic3} and pic_path3 fills ${pPic4}.
                            if (sdr["pic_path1"].ToString() != "")
                            {
                                tmpstr = Regex.Match(str, "<!--[^!]*?\\${pPic2}[^!]*?-->").ToString();
                                if (tmpstr != "")
                                {
                                    string tmpstr1 = tmpstr.Replace("${pPic2}", "http://" + siteInfo.tdomain + "/" + sdr["pic_path1"].ToString()).Replace("<!--", "").Replace("-->", "");
                                    str = str.Replace(tmpstr, tmpstr1);
                                }
                            }
                            if (sdr["pic_path2"].ToString() != "")
                            {
                                tmpstr = Regex.Match(str, "<!--[^!]*?\\${pPic3}[^!]*?-->").ToString();
                                if (tmpstr != "")
                                {
                                    string tmpstr1 = tmpstr.Replace("${pPic3}", "http://" + siteInfo.tdomain + "/" + sdr["pic_path2"].ToString()).Replace("<!--", "").Replace("-->", "");
                                    str = str.Replace(tmpstr, tmpstr1);
                                }
                            }
                            if (sdr["pic_path3"].ToString() != "")
                            {
                                tmpstr = Regex.Match(str, "<!--[^!]*?\\${pPic4}[^!]*?-->").ToString();
                                if (tmpstr != "")
                                {
                                    string tmpstr1 = tmpstr.Replace("${pPic4}", "http://" + siteInfo.tdomain + "/" + sdr["pic_path3"].ToString()).Replace("<!--", "").Replace("-->", "");
                                    str = str.Replace(tmpstr, tmpstr1);
                                }
                            }
                            // The price block is uncommented only when the price text is not
                            // exactly "0".
                            if (sdr["price"].ToString() != "0")
                            {
                                tmpstr = Regex.Match(str, "<!--[^!]*?\\${pPrice}[^!]*?-->").ToString();
                                if (tmpstr != "")
                                {
                                    string tmpstr1 = tmpstr.Replace("${pPrice}", sdr["price"].ToString()).Replace("<!--", "").Replace("-->", "");
                                    str = str.Replace(tmpstr, tmpstr1);
                                }
                            }


                            // The title follows the list page's rule: text longer than N is
                            // stripped of HTML and cut to N, and shorter text is kept as it is.
                            tmpstr = Regex.Match(str, "\\$\\{pTitle,[\\d]+\\}").ToString();
                            if (tmpstr != "")
                            {
                                int tmpint = 0;
                                int.TryParse(Regex.Match(tmpstr, "\\d+").ToString(), out tmpint);
                                string tmpstr1 = sdr["title"].ToString();
                                if (tmpint != 0)
                                {
                                    if (tmpstr1.Length > tmpint)
                                    {
                                        tmpstr1 = tools.htmlToText(tmpstr1);
                                        tmpstr1 = tmpstr1.Substring(0, Math.Min(tmpint, tmpstr1.Length));
                                    }
                                }
                                str = str.Replace(tmpstr, tmpstr1);
                            }


                            tmpstr = Regex.Match(str, "\\$\\{pContent,[\\d]+\\}").ToString();
                            if (tmpstr != "")
                            {
                                int tmpint = 0;
                                int.TryParse(Regex.Match(tmpstr, "\\d+").ToString(), out tmpint);
                                string tmpstr1 = sdr["content"].ToString();
                                // Image sources under /upload/ are made absolute on tdomain before
                                // any cut. Unlike the title, content is cut by raw characters with
                                // its HTML kept, so with N of 20 only the first 20 characters of
                                // the markup remain.
                                tmpstr1 = tmpstr1.Replace("src=\"/upload/", "src=\"http://" + siteInfo.tdomain + "/upload/");
                                if (tmpint != 0)
                                {
                                    if (tmpstr1.Length > tmpint)
                                    {
                                        tmpstr1 = tmpstr1.Substring(0, tmpint);                                        
                                    }
                                }
                                str = str.Replace(tmpstr, tmpstr1);
                            }


                            // Sort and date are filled last, with the date reformatted as
                            // yyyy-MM-dd.
                            str = str.Replace("${pSort}", sdr["sort"].ToString());
                            str = str.Replace("${pDate}", System.Convert.ToDateTime(sdr["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            str = "";
                            this.Response.Status = "404 Not Found";
                            // Server.Transfer ends the request, so the lines after it do not run
                            // on this branch: the reader and connection are closed before it.
                            sdr.Close();
                            conn.Close();
                            conn.Dispose();
                            Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                            HttpContext.Current.Response.End();
                        }
                        // On the found branch the reader and connection are closed before the page
                        // is written, and Response.End then stops the request.
                        sdr.Close();
                        conn.Close();
                        conn.Dispose();
                        Response.Write(str);
                        Response.End();
                    }
                    else
                    {
                        // An empty mid gets the same 404 status and notfound notice as an unknown
                        // record.
                        this.Response.Status = "404 Not Found";
                        Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                        HttpContext.Current.Response.End();
                    }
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
