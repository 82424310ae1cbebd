/*
 * Handles two requests chosen by the s parameter, and the wap pages transfer here with s=tishi.
 * For a tishi request it fetches Vip.html or NotFound.html from the site's tdomain over HTTP,
 * decodes it as gb2312 and writes it out. For a feedback request with a positive id it validates
 * the posted message and, when s13 is "1", a captcha carried in a time-keyed cookie. It then masks
 * listed words, inserts the message for that uid and replies with a script that shows an alert and
 * returns to the referrer.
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
using System.IO;
using System.Net;

public partial class action_index : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        //tishi
        if (tools.requestDate("s") == "tishi")
        {
            // t is lowered before each comparison, so "VIP" and "vip" match alike; any other t
            // writes nothing.
            string str_t = tools.requestDate("t", 1);
            if (str_t.ToLower() == "vip")
            {
                webinfo siteInfo = new webinfo();
                string strhtml = "";
                System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + siteInfo.tdomain + "/tishi/Vip.html");
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2;)";
                request.Credentials = CredentialCache.DefaultCredentials;
                // Any failure fetching Vip.html is swallowed and leaves strhtml empty, so an empty
                // body is written. Unlike the notfound branch below, the body of an HTTP error
                // response is not read here.
                try
                {
                    HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                    // The explicit gb2312 encoding is used whatever charset the remote server
                    // declares.
                    StreamReader myreader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding("gb2312"));
                    strhtml = myreader.ReadToEnd();
                    myreader.Close();
                    response.Close();
                }
                catch (Exception)
                {
                }
                Response.Write(strhtml);
            }
            if (str_t.ToLower() == "notfound")
            {
                webinfo siteInfo = new webinfo();
                string strhtml = "";
                System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + siteInfo.tdomain + "/tishi/NotFound.html");
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2;)";
                request.Credentials = CredentialCache.DefaultCredentials;
                try
                {
                    System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                    StreamReader myreader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding("gb2312"));
                    strhtml = myreader.ReadToEnd();
                    myreader.Close();
                    response.Close();
                }
                catch (WebException e1)
                {
                    // A 404 or other HTTP error status still carries the page body, which is read
                    // from the exception's response. A failure with no response, such as a DNS
                    // error, leaves strhtml empty.
                    HttpWebResponse response = (System.Net.HttpWebResponse)e1.Response;
                    if (response != null)
                    {
                        StreamReader myreader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding("gb2312"));
                        strhtml = myreader.ReadToEnd();
                        myreader.Close();
                        response.Close();
                    }
                }
                Response.Write(strhtml);
            }
        }
        //有话说
        if (tools.requestDate("s") == "feedback")
        {
            string sid = tools.requestDate("id");
            int iid = 0;
            // A missing or non-numeric id parses to 0, and like a negative id it skips the whole
            // feedback branch, so no alert is written.
            int.TryParse(sid, out iid);
            if (iid > 0)
            {
                
                string strMsg = "";
                string message = tools.requestForm("message");
                // The typed code is compared in capitals, so the visitor's case does not matter.
                string validate = tools.requestForm("validate").ToUpper();
                string ip = Request.ServerVariables["REMOTE_ADDR"].ToString();
                Boolean isInset = true;
                if (message == "")
                {
                    isInset = false;
                    strMsg = "请输入内容";
                }
                // Each failing check clears isInset and sets strMsg, so the last failing check,
                // including the captcha below, decides the alert text.
                if (message.Length > 500)
                {
                    isInset = false;
                    strMsg = "内容请保持400字以内！";
                }
                webinfo siteInfo = new webinfo();
                // The captcha is checked only when s13 is exactly "1".
                if (siteInfo.s13=="1")
                {
                    string valSessionValidate = "";
                    DateTime dtime = DateTime.Now;
                    // Cookie names follow ten-minute slots of the clock. At minute 37 thisM is 3,
                    // and the second name uses 4. Each name is the first 8 characters of the
                    // 16-character md5 of dynamicform plus the slot number, so a cookie named for
                    // the current slot or the next one is accepted.
                    int thisM = dtime.Minute / 10;
                    string valValidateMode = tools.md5(siteInfo.dynamicform + thisM.ToString(), 16).Substring(0, 8);
                    dtime = DateTime.Now;
                    thisM = (dtime.Minute / 10) + 1;
                    string valValidateMode1 = tools.md5(siteInfo.dynamicform + thisM.ToString(), 16).Substring(0, 8);
                    // Each cookie found is read and then sent back empty with a past expiry, so
                    // the browser drops it after this request. If both cookies exist, the one for
                    // the next slot is read last and wins.
                    if (Request.Cookies[valValidateMode] != null)
                    {
                        valSessionValidate = Server.UrlDecode(Request.Cookies[valValidateMode].Value).ToUpper();
                        Response.Cookies[valValidateMode].Value = "";
                        Response.Cookies[valValidateMode].Expires = DateTime.Now.AddHours(-1);
                    }
                    if (Request.Cookies[valValidateMode1] != null)
                    {
                        valSessionValidate = Server.UrlDecode(Request.Cookies[valValidateMode1].Value).ToUpper();
                        Response.Cookies[valValidateMode1].Value = "";
                        Response.Cookies[valValidateMode1].Expires = DateTime.Now.AddHours(-1);
                    }
                    // The cookie holds the 16-character md5 of dynamicform and the code in capitals,
                    // so a visitor cannot choose a cookie that matches an answer of their own. An
                    // empty stored value is always rejected.
                    if (tools.md5(siteInfo.dynamicform + validate, 16).ToUpper() != valSessionValidate || valSessionValidate == "")
                    {
                        isInset = false;
                        strMsg = "验证码错误";
                    }
                }
                if (isInset)
                {
                    //自定义过滤字符
                    string word = siteInfo.word;
                    if (word != "")
                    {
                        // Entries are masked in list order by exact, case-sensitive matching.
                        string[] wordlist = word.Split(',');
                        for (int i = 0; i < wordlist.Length; i++)
                        {
                            message = message.Replace(wordlist[i], "**");
                        }
                    }
                    // Masking runs before tools.textToHtml, so the word list is matched against
                    // the text as it was posted.
                    message = tools.textToHtml(message);

                    // The row stores mid 0, the uid taken from id and the caller's REMOTE_ADDR.
                    // The finally block closes the connection even when the insert throws, but the
                    // exception still ends the request before any alert is written.
                    SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
                    SqlCommand cmd = new SqlCommand("insert into zenravel_user_mess(uid,mid,mess,ip) values(@uid,0,@mess,@ip)", conn);
                    cmd.Parameters.AddWithValue("@uid", iid);
                    cmd.Parameters.AddWithValue("@mess", message);
                    cmd.Parameters.AddWithValue("@ip", ip);
                    conn.Open();
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    strMsg = "留言成功";
                }
                // The AdeadValidate session value is cleared on every outcome, whether or not the
                // message was stored.
                Session["AdeadValidate"] = "";
                Response.Write("<script type=\"text/javascript\" language=\"javascript\">\n");
                Response.Write("alert(\"" + strMsg + "\")\n");
                // Redirects back to the referring page, or to the member's home page when the
                // request has no Referer header.
                Response.Write("window.location.replace(\"" + HttpUtility.JavaScriptStringEncode(Request.ServerVariables["HTTP_REFERER"] ?? "/") + "\")\n");
                Response.Write("</script>");
            }            
        } 
    }
}
