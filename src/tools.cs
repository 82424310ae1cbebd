/*
 * Static helpers shared by the site's ASP.NET pages. They read and filter request values, convert
 * text between plain and HTML forms, hash with MD5, check the login cookie, count member visits
 * per day, build HTML fragments from template files and map the request host to a member record.
 * Nearly every method reads HttpContext.Current, so they only work inside a request. Each database
 * helper opens its own SqlConnection from the connStr connection string and closes it on the
 * normal path. Both domainToUid overloads run the license check valiHash first, and
 * indexDomainJump and indexDomainJumpWap use the string-key overload to choose between a member
 * template, a VIP notice and a not-found page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
///path 的摘要说明
/// </summary>
public class tools
{
	/// <summary>
	/// Holds no state; every member is static, so the constructor does nothing.
	/// </summary>
	public tools()
	{
	}

    /// <summary>
    /// 判断是否手机浏览
    /// </summary>
    /// <returns></returns>
    public static bool IsWap()
    {
        // Reports a mobile visitor when the Accept header contains lowercase "wap" or the
        // upper-cased User-Agent contains XIAOMI, IPHONE or ANDROID. The Accept check is
        // case-sensitive because that header is not upper-cased. A missing header counts as an
        // empty string, so a request with neither header returns false.
        string hedt = "";
        if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_ACCEPT"] != null)
        {
            hedt = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_ACCEPT"].ToString();
        }
        if (hedt.IndexOf("wap") != -1)
        {
            return true;
        }

        string User_Agent = "";
        if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_USER_AGENT"] != null)
        {
            User_Agent = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_USER_AGENT"].ToString().ToUpper();
        }
        if (User_Agent.IndexOf("XIAOMI") != -1 || User_Agent.IndexOf("IPHONE") != -1 || User_Agent.IndexOf("ANDROID") != -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检测域名是否正确授权
    /// </summary>
    public static void valiHash()
    {
        // Loads the site config row, but only its domain is used here. Constructing webinfo
        // redirects to /update/ when the database cannot be opened.
        webinfo webinfomess = new webinfo();
        string serverDomain = webinfomess.domain;
        // The expected code comes from the rCode app setting; if that key is missing, AppSettings
        // returns null and ToString throws.
        string serverHash = System.Configuration.ConfigurationManager.AppSettings["rCode"].ToString();
        bool clientDomainFlag = false;

        string clientDomain = "";
        // A domain that starts with four dot-separated groups of one to three digits is treated as
        // an IP address and passes with no hash comparison. The pattern is anchored only at the
        // start.
        if (System.Text.RegularExpressions.Regex.IsMatch(serverDomain, @"^[\d]{1,3}[.]{1}[\d]{1,3}[.]{1}[\d]{1,3}[.]{1}[\d]{1,3}"))
        {
            clientDomainFlag = true;
        }
        else
        {
            // A domain without a dot gives one label and skips the comparison, which leaves the
            // flag false. Example: "shop.example.com" splits into three labels and clientDomain
            // becomes "example.com".
            string[] tempStr = serverDomain.Split('.');
            int arrCount = tempStr.Length;
            if (arrCount > 1)
            {
                clientDomain = tempStr[arrCount - 2] + "." + tempStr[arrCount - 1];
                if (clientDomain == "org.cn" || clientDomain == "gov.cn" || clientDomain == "com.cn" || clientDomain == "net.cn")
                {
                    // For the four listed suffixes, the third-from-last label is prepended with no
                    // separator, so "a.example.com.cn" gives "examplecom.cn".
                    clientDomain = tempStr[arrCount - 3] + clientDomain;
                }
                // The code joins two 16-character MD5 slices: the first 12 characters of the
                // domain's slice, with the first 8 characters of the last label's slice inserted
                // at index 4. With head "abcdefghijkl" and tail "12345678" the result is
                // "abcd12345678efghijkl", 20 characters. It is compared with rCode exactly and
                // case-sensitively, and md5 returns lowercase.
                string hashHead = tools.md5(clientDomain, 16).Substring(0, 12);
                string hashTail = tools.md5(tempStr[arrCount - 1], 16).Substring(0, 8);
                string httphash = hashHead.Insert(4, hashTail);
                if (serverHash == httphash)
                {
                    clientDomainFlag = true;
                }
                else
                {
                    clientDomainFlag = false;
                }
            }
        }
        // On failure a fixed URL-encoded notice is decoded and written to the response. The method
        // neither throws nor ends the response, so the caller's own output follows the notice.
        if (!clientDomainFlag)
        {
            HttpContext.Current.Response.Write(HttpContext.Current.Server.UrlDecode("%3C%21DOCTYPE+html+PUBLIC+%22-%2F%2FW3C%2F%2FDTD+XHTML+1.0+Transitional%2F%2FEN%22+%22http%3A%2F%2Fwww.w3.org%2FTR%2Fxhtml1%2FDTD%2Fxhtml1-transitional.dtd%22%3E%3Cscript+type%3D%22text%2Fjavascript%22+language%3D%22javascript%22%3Ealert%28%22%C4%FA%D5%FD%D4%DA%CA%B9%D3%C3%B5%C4%CA%C7%BF%F2%B7%D6%C0%E0%D0%C5%CF%A2%CF%B5%CD%B3%28%CE%B4%CA%DA%C8%A8%29%5Cn%C7%EB%B5%C7%C2%BC+http%3A%2F%2Fwww.license-vendor.example+%BB%F1%C8%A1%CA%DA%C8%A8%C2%EB%22%29%3C%2Fscript%3E"));

        }
    }

    /// <summary>
    /// 读取模板
    /// </summary>
    /// <param name="sPath"></param>
    /// <returns></returns>
    public static string getTemplate(string sPath)
    {
        // Reads the file at the virtual path as GB2312 text.
        string tempStr="";
        try 
	    {	        
		    System.IO.StreamReader streamReader=new System.IO.StreamReader(System.Web.HttpContext.Current.Server.MapPath(sPath),System.Text.Encoding.GetEncoding("GB2312"));
            tempStr = streamReader.ReadToEnd();
        	streamReader.Close();
            streamReader.Dispose();
	    }
	    catch(Exception)
	    {
		    // Any failure, such as a missing file or a bad path, is swallowed and replaced by a
		    // Chinese error text that contains sPath. Callers therefore receive that text as
		    // template content instead of an exception.
		    tempStr="获取" +sPath + "模板失败";
	    }
        finally
        {
        }
        return tempStr;
    }


    /// <summary>
    /// 读取GET数据并SQL验证
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
	public static string requestDate(string str)
	{
        //过滤sql类型的危险字符
		if(HttpContext.Current.Request.QueryString[str]!=null)
		{
            string tempStr = HttpContext.Current.Request.QueryString[str].ToString();

            // Removes, case-insensitively, each listed SQL keyword that stands as a whole word,
            // plus every single quote, then HTML-encodes the rest. Example: "Select it's" becomes
            // " its". Words that merely contain a keyword, such as "candy", are kept because of
            // the \b anchors.
            tempStr = System.Text.RegularExpressions.Regex.Replace(tempStr, @"\b(and|exec|insert|select|delete|update|count|chr|mid|master|truncate|char|declare)\b|'", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            tempStr = HttpContext.Current.Server.HtmlEncode(tempStr);
		    return tempStr;
		}
		else
		{
			// A missing parameter yields an empty string, never null.
			return "";
		}
	}

    /// <summary>
    /// 读取GET数据，不过滤HTML
    /// </summary>
    /// <param name="str"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string requestDate(string str, int state)
    {
        //过滤sql类型的危险字符
        if (HttpContext.Current.Request.QueryString[str] != null)
        {
            // Unlike the one-argument overload, this one keeps SQL keywords and doubles single
            // quotes instead of removing them, then HTML-encodes the value.
            string tempStr = HttpContext.Current.Server.HtmlEncode(HttpContext.Current.Request.QueryString[str].ToString().Replace("'", "''"));
            // State 9 means a numeric value. Anything TryParse rejects, including an empty value
            // or one too large for Int32, becomes "0"; "042" becomes "42".
            if (state == 9)
            {
                int temp = 0;
                int.TryParse(tempStr, out temp);
                tempStr = temp.ToString();
            }
            return tempStr;
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// 读取POST数据并SQL验证
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
	public static string requestForm(string str)
	{
        //过滤sql类型的危险字符
		if(HttpContext.Current.Request.Form[str]!=null)
		{
            string tempStr = HttpContext.Current.Request.Form[str].ToString();
            // Same keyword and quote removal as the query-string reader, applied to a posted
            // field.
            tempStr=System.Text.RegularExpressions.Regex.Replace(tempStr, @"\b(and|exec|insert|select|delete|update|count|chr|mid|master|truncate|char|declare)\b|'", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            tempStr = HttpContext.Current.Server.HtmlEncode(tempStr);
            return tempStr;
		}
		else
		{
			return "";
		}
	}

    /// <summary>
    /// 读取POST数据不过滤SQL
    /// </summary>
    /// <param name="str"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string requestForm(string str, int state)
    {        
        if (HttpContext.Current.Request.Form[str] != null)
        {         
            // Strips single quotes and HTML-encodes; SQL keywords are left in place.
            return HttpContext.Current.Server.HtmlEncode(HttpContext.Current.Request.Form[str].ToString().Replace("'", "")); 
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// 去除单引号
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string valiString(string str)
    {
        // Removes every single quote, trims, then HTML-encodes. A null str throws
        // NullReferenceException.
        return HttpContext.Current.Server.HtmlEncode(str.Replace("'", "").Trim()).ToString();
    }

    /// <summary>
    /// 限制字符串最大长度，然后加省略符 …
    /// </summary>
    /// <param name="str"></param>
    /// <param name="strcount"></param>
    /// <returns></returns>
    public static string valiStrCount(string str, int strcount)
    {
        // Keeps the first strcount characters and appends one ellipsis character, so "abcdef" with
        // 4 gives "abcd…" (5 characters). A string no longer than strcount is returned unchanged.
        if (str.Length > strcount)
        {
            return str.Substring(0, strcount).ToString() + "…";
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// MD5 加密
    /// </summary>
    /// <param name="str"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    public static string md5(string str, int code)
    {
        // FormsAuthentication returns 32 uppercase hex characters, which are lower-cased here.
        // Code 16 returns the middle 16 characters (indexes 8 to 23); any other code returns all
        // 32.
        if (code == 16)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower().Substring(8, 16); 
        }
        return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower(); 
    }

    /// <summary>
    /// 判断当前登录状态
    /// </summary>
    /// <returns></returns>
    public static bool valiUser()
    {
        // Starts false, so a missing qth8User cookie, an unknown id and a key mismatch all report
        // not logged in.
        bool state = false;
        if (HttpContext.Current.Request.Cookies["qth8User"] != null)
        {
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
            // The id subkey is cleaned with valiString and bound as a parameter. A cookie without
            // the id or key subkey makes ToString throw.
            string uid = tools.valiString(HttpContext.Current.Request.Cookies["qth8User"]["id"].ToString());
            string key=HttpContext.Current.Request.Cookies["qth8User"]["key"].ToString();

            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select top 1 id,zenravel_pass_word from zenravel_user_list where id=@id", conn);
            comm.Parameters.AddWithValue("@id", uid);
            conn.Open();
            System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
            if (dr.Read())
            {
                // The cookie key must equal the full 32-character lowercase MD5 of the stored
                // password column. Changing the stored password therefore invalidates existing
                // cookies.
                if (key == tools.md5(dr["zenravel_pass_word"].ToString(), 32))
                {
                    state = true;
                }
            }
            dr.Close();
            conn.Close();     
        }
        return state;
    }

    /// <summary>
    /// 会员访问跳转统计
    /// </summary>
    /// <param name="id"></param>
    public static void userVisitCount(string id)
    {
        // A per-member cookie named qth8UserVisit plus the id marks this browser as already
        // counted today. The counters are touched only when that cookie is absent.
        if (HttpContext.Current.Request.Cookies["qth8UserVisit" + id] == null)
        {
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select top 1 zenravel_today_Date from zenravel_user_list where id=@id", conn);
            comm.Parameters.AddWithValue("@id", id);
            conn.Open();
            // Eight digits in yyyyMMdd form; this text is concatenated into the update below and
            // stored in zenravel_today_Date.
            string today = DateTime.Today.ToString("yyyyMMdd");

            // If the stored day differs from today, the daily counter restarts at 1; otherwise it
            // is incremented. Both branches add 1 to the point total. ExecuteScalar returns null
            // when no row has the id, and ToString then throws.
            if (comm.ExecuteScalar().ToString() != today)
            {
                comm = new System.Data.SqlClient.SqlCommand("update zenravel_user_list set zenravel_today_Date=" + today + ",zenravel_today_Point=1,point=point+1 where id=@id", conn);
            }
            else
            {
                comm = new System.Data.SqlClient.SqlCommand("update zenravel_user_list set zenravel_today_Point=zenravel_today_Point+1,point=point+1 where id=@id", conn);
            }
            comm.Parameters.AddWithValue("@id", id);
            comm.ExecuteNonQuery();
            // The marker expires at the start of the next day in server local time. The same
            // browser is therefore counted again after midnight, not 24 hours later.
            HttpContext.Current.Response.Cookies["qth8UserVisit" + id].Value = System.DateTime.Now.ToString();
            HttpContext.Current.Response.Cookies["qth8UserVisit" + id].Expires = DateTime.Today.AddDays(1);
  
            conn.Close();
        }
    }

    /// <summary>
    /// 构造省市选择框
    /// </summary>
    /// <param name="formName1"></param>
    /// <param name="formName2"></param>
    /// <returns></returns>
    public static string showCitySelect(string formName1, string formName2)
    {
        // Both files are read whole as UTF-8 from fixed paths under /inc. The first holds the
        // region list and the second an HTML fragment with placeholders.
        System.IO.StreamReader cityreader = new System.IO.StreamReader(HttpContext.Current.Server.MapPath("/inc/city.txt"), System.Text.Encoding.GetEncoding("UTF-8"));
        System.IO.StreamReader tempreader = new System.IO.StreamReader(HttpContext.Current.Server.MapPath("/inc/citySelect.txt"), System.Text.Encoding.GetEncoding("UTF-8"));
        string cityStr = cityreader.ReadToEnd();
        string str = tempreader.ReadToEnd();
        cityreader.Close();
        tempreader.Close();
        // Entries are separated by '|', and each is expected to start with a name followed by a
        // comma.
        string[] arr=cityStr.Split('|');
        string addressList = "";
        for (int i = 0; i < arr.Length; i++)
        {
            // The lazy match takes text up to the first comma and then drops the comma, so the
            // entry "A,b,c" gives the option "A". An entry without a comma gives an empty match
            // and an empty option.
            string tempStr = System.Text.RegularExpressions.Regex.Match(arr[i], @"[\S\s]*?[,]").ToString().Replace(",", "");
            addressList = addressList + "<option value=\"" + tempStr + "\">" + tempStr + "</option>";
        }

        // Fills four placeholders: the two field names, the generated option list and the raw list
        // text, which the fragment receives unchanged.
        str = str.Replace("{formName1}", formName1).Replace("{formName2}", formName2).Replace("{addressList}", addressList).Replace("{cityStr}", cityStr).ToString();
        return str;
    }

    /// <summary>
    /// 分类选择框构造函数
    /// </summary>
    /// <param name="formName1"></param>
    /// <param name="formName2"></param>
    /// <returns></returns>
    public static string showSortSelect(string formName1, string formName2)
    {
        // Reads the GB2312 template and fills only the two field-name placeholders. Unlike
        // getTemplate, a read failure throws here.
        System.IO.StreamReader tempreader = new System.IO.StreamReader(HttpContext.Current.Server.MapPath("/template/sortselect.html"), System.Text.Encoding.GetEncoding("GB2312"));
        string str = tempreader.ReadToEnd();
        tempreader.Close();
        str = str.Replace("{formName1}", formName1).Replace("{formName2}", formName2).ToString();

        return str;
    }

    /// <summary>
    /// 对POST数据进行安全性验证
    /// </summary>
    /// <returns></returns>
    public static bool valiRefer()
    {
        if (HttpContext.Current.Request.ServerVariables["HTTP_REFERER"] != null)
        {
            string serverName = HttpContext.Current.Request.ServerVariables["SERVER_NAME"].ToString();
            Uri refererUri;
            // A Referer that is not an absolute URI yields an empty host, which never equals a
            // non-empty server name.
            string fromReferer = Uri.TryCreate(HttpContext.Current.Request.ServerVariables["HTTP_REFERER"].ToString(), UriKind.Absolute, out refererUri) ? refererUri.Host : "";
            // Only the host is compared, ignoring case, scheme and port. A request without a
            // Referer also returns false.
            if (string.Equals(serverName, fromReferer, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// 根据分类名称返回一个ID
    /// </summary>
    /// <param name="sortName"></param>
    /// <returns></returns>
    public static string sortNameToId(string sortName)
    {
        // Stays "0" when no row has that name; if several rows match, the first one read wins.
        string sortId = "0";

        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

        System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select * from zenravel_bizsort where sortname=@sortName", conn);
        comm.Parameters.AddWithValue("@sortName", sortName);

        conn.Open();
        System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
        if (dr.Read())
        {
            sortId = dr["id"].ToString();            
        }
        dr.Close();
        conn.Close();
        conn.Dispose();

        return sortId;
    }

    /// <summary>
    /// 根据分类ID返回分类名称
    /// </summary>
    /// <param name="sortId"></param>
    /// <returns></returns>
    public static string sortIdToName(string sortId)
    {
        string sortName = "";
        int sortIdInt = 0;
        // Non-numeric input parses to 0, so only the integer reaches the SQL text. An unmatched id
        // returns an empty name.
        int.TryParse(sortId, out sortIdInt);
        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

        System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select * from zenravel_bizsort where id='" + sortIdInt + "'", conn);

        conn.Open();
        System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
        if (dr.Read())
        {
            sortName = dr["sortname"].ToString();
        }
        dr.Close();
        conn.Close();
        conn.Dispose();

        return sortName;
    }


    /// <summary>
    /// 以HTML格式显示文本内容
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string textToHtml(string str)
    {
        // Every space becomes &nbsp; and only CR+LF pairs become <br />; a bare \n is left as is.
        // htmlToText undoes both replacements.
        return str.Replace(" ", "&nbsp;").Replace("\r\n", "<br />").ToString();
    }

    /// <summary>
    /// 合法化数据库存储的HTML源代码
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string htmlToText(string str)
    {
        // Any tag beginning with <br, in any case and with any attributes or slash, becomes CR+LF,
        // and then &nbsp; becomes a space. Example: "a<BR/>b&nbsp;c" gives "a\r\nb c".
        return  System.Text.RegularExpressions.Regex.Replace(str,"<br[\\s\\S]*?>","\r\n",System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace("&nbsp;", " ").ToString();
    }

    /// <summary>
    /// 根据管理员的UID 构造分类选项框
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static string getUserSort(string uid)
    {
        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

        System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select top 1 zenravel_sort_2 from zenravel_user_list where id=@id", conn);
        comm.Parameters.AddWithValue("@id", uid);
        conn.Open();
        System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
        string listStr = "";
        if (dr.Read())
        {
            listStr = dr["zenravel_sort_2"].ToString();
        }
        dr.Close();
        conn.Close();
        // The stored value is a comma-separated list. Each item becomes one option line whose
        // value and text are the item itself, and empty items give empty options. An empty value
        // or unknown user returns an empty string.
        if (listStr != "")
        {
            string[] arrListStr = listStr.Split(',');
            listStr = "";
            for (int i = 0; i < arrListStr.Length; i++)
            {
                listStr = listStr + "<option value=\"" + arrListStr[i] + "\">" + arrListStr[i] + "</option>\r\n";
            }
        }

        return listStr;
    }

    /// <summary>
    /// 通过域名得到管理员的UID
    /// </summary>
    /// <param name="pageStyle"></param>
    /// <param name="power"></param>
    /// <returns></returns>
    public static string domainToUid(out string pageStyle, out string power)
    {
        // Runs the license check first, so its notice, if any, comes before any output from the
        // caller.
        valiHash();
        string serverName = HttpContext.Current.Request.ServerVariables["server_name"].ToString();
        string domain = System.Configuration.ConfigurationManager.AppSettings["domain"].ToString();//主站域名
        string userName = "";
        string uid = "";

        // Values returned for the main site and its www host: uid empty, pageStyle "0", power "1".
        pageStyle = "0";
        power = "1";

        if ((serverName != domain) && (serverName != "www." + domain))
        {
            userName = serverName;
            userName = userName.Replace("." + domain, "").Replace("www.", "");
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
            string sqlStr = "";
            // A key without a dot is a member subdomain and is matched exactly on the user name. A
            // key with a dot is a custom domain and is matched with LIKE as a substring of
            // zenravel_Domain, so the first row containing it wins.
            if (userName.IndexOf(".") < 0)
            {
                sqlStr = "select top 1 * from zenravel_user_list where zenravel_user_name=@userName";
            }
            else
            {
                sqlStr = "select top 1 * from zenravel_user_list where zenravel_Domain like '%' + @userName + '%'";
            }
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(sqlStr, conn);
            comm.Parameters.AddWithValue("@userName", userName);
            conn.Open();
            System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
            if (dr.Read())
            {
                uid = dr["uid"].ToString();   
            
                pageStyle = dr["zenravel_page_style"].ToString();
                power = dr["zenravel_vip"].ToString();                
            }
            else
            {
                // "-1" marks a host with no matching member, distinct from the empty string
                // returned for the main site.
                uid = "-1";
            }
            dr.Close();
            conn.Close();
        }
        return uid;
    }

    /// <summary>
    /// 通过域名得到管理员的UID
    /// </summary>
    /// <param name="sKey"></param>
    /// <param name="sOutStr"></param>
    /// <returns></returns>
    public static string domainToUid(string sKey,out string sOutStr)
    {
        valiHash();
        string serverName = HttpContext.Current.Request.ServerVariables["server_name"].ToString();
        string domain = System.Configuration.ConfigurationManager.AppSettings["domain"].ToString();//主站域名
        string userName = "";
        string uid = "";
        // sKey is a comma-separated list of column names to read from the matched row. A name that
        // is not a column makes the reader's indexer throw.
        string[] arrKey = sKey.Split(',');
        sOutStr = "";

        if ((serverName != domain) && (serverName != "www." + domain))
        {
            userName = serverName;
            userName = userName.Replace("." + domain, "").Replace("www.", "");
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
            string sqlStr = "";
            if (userName.IndexOf(".") < 0)
            {
                sqlStr = "select top 1 * from zenravel_user_list where zenravel_user_name=@userName";
            }
            else
            {
                sqlStr = "select top 1 * from zenravel_user_list where zenravel_Domain like '%' + @userName + '%'";
            }
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(sqlStr, conn);
            comm.Parameters.AddWithValue("@userName", userName);
            conn.Open();
            System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
            if (dr.Read())
            {
                uid = dr["uid"].ToString();

                for (int i = 0; i < arrKey.Length; i++)
                {
                    // Each value is URL-encoded before it is joined with '|', so a '|' inside a
                    // value cannot upset the callers' split. Keys "a,b,c" with values "x", "" and
                    // "z" give "x||z".
                    sOutStr = sOutStr + HttpContext.Current.Server.UrlEncode(dr[arrKey[i]].ToString()) + "|";
                }
                // Drops the trailing '|'. A lone "|", from one key with an empty value, becomes an
                // empty string.
                if (sOutStr.Length > 1)
                {
                    sOutStr = sOutStr.Substring(0, sOutStr.Length - 1);
                }
                else
                {
                    sOutStr = "";
                }
            }
            else
            {
                uid = "-1";
            }
            dr.Close();
            conn.Close();
        }
        return uid;
    }


    /// <summary>
    /// 抓取第三方信息
    /// </summary>
    /// <param name="url"></param>
    public static void getBizSiteMess(string url)
    {
        // Fetches the URL with the process's default credentials and a fixed browser User-Agent,
        // decodes the body as GB2312 and writes it unchanged to the current response. An error
        // status surfaces as a WebException from GetResponse.
        System.Net.HttpWebRequest webReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
        webReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
        webReq.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2;";
        System.Net.HttpWebResponse myRes = (System.Net.HttpWebResponse)webReq.GetResponse();
        System.IO.StreamReader str = new System.IO.StreamReader(myRes.GetResponseStream(), System.Text.Encoding.GetEncoding("GB2312"));
        string sbuilder = str.ReadToEnd();
        HttpContext.Current.Response.Write(sbuilder);
        str.Close();
        myRes.Close();
    }

    /// <summary>
    /// 去除html标记
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string noHtml(string str)
    {
        // Removes each span from '<' to the nearest following '>', so "a<b>c</b>" gives "ac". A
        // '<' with no later '>' is kept.
        return System.Text.RegularExpressions.Regex.Replace(str, @"<[\S\s]*?>", "");        
    }

    /// <summary>
    /// 通过域名得到会员UID和页面样式索引
    /// </summary>
    public static void indexDomainJump()
    {
        string serverName = HttpContext.Current.Request.ServerVariables["server_name"].ToString();
        string UID = "";
        string pageStyle = "";
        string pageStyle1 = "";
        string power = "";
        // UID receives the three requested columns joined by '|' and still URL-encoded. findUID
        // holds the uid, "-1" for an unknown host, or "" for the main site.
        string findUID = domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip", out UID);
        if (UID != "")
        {
            // Any non-empty join of three keys splits into exactly three parts, even when values
            // are empty. UID stays empty for the main site and for an unknown host, which leaves
            // power empty.
            string[] arrUid = UID.Split('|');
            pageStyle = arrUid[0];
            pageStyle1 = arrUid[1];
            power = arrUid[2];
        }
        // An empty findUID means the main site, so nothing is written and the calling page renders
        // normally.
        if (findUID != "")
        {
            if (findUID != "-1")
            {
                // Any power other than "0" renders the member's index.html through template.action
                // with the first page style; "0" shows the VIP notice. An unknown host gets status
                // 404 and the not-found notice.
                if (power != "0")
                {
                    string str1 = template.action(findUID, pageStyle, "index.html");                    
                    HttpContext.Current.Response.Write(str1);
                    HttpContext.Current.Response.End();
                }
                else
                {
                    HttpContext.Current.Server.Transfer("/action/index.aspx?s=tishi&t=vip");
                    HttpContext.Current.Response.End();
                }
            }
            else
            {
                HttpContext.Current.Response.Status = "404 Not Found";
                HttpContext.Current.Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                HttpContext.Current.Response.End();
            }
        }
    }  

    /// <summary>
    /// 转换移动版首页
    /// </summary>
    public static void indexDomainJumpWap()
    {
        string serverName = HttpContext.Current.Request.ServerVariables["server_name"].ToString();
        string UID = "";
        string pageStyle = "";
        string pageStyle1 = "";
        string power = "";
        string findUID = domainToUid("zenravel_page_style,zenravel_page_style1,zenravel_vip", out UID);
        if (UID != "")
        {
            string[] arrUid = UID.Split('|');
            pageStyle = arrUid[0];
            pageStyle1 = arrUid[1];
            power = arrUid[2];
        }
        if (findUID != "")
        {
            if (findUID != "-1")
            {
                if (power != "0")
                {
                    // Same flow as indexDomainJump, except that the second page style column
                    // selects the template and template.actionWap renders it.
                    string str1 = template.actionWap(findUID, pageStyle1, "index.html");
                    HttpContext.Current.Response.Write(str1);
                    HttpContext.Current.Response.End();
                }
                else
                {
                    HttpContext.Current.Server.Transfer("/action/index.aspx?s=tishi&t=vip");
                    HttpContext.Current.Response.End();
                }
            }
            else
            {
                HttpContext.Current.Response.Status = "404 Not Found";
                HttpContext.Current.Server.Transfer("~/action/index.aspx?s=tishi&t=notfound");
                HttpContext.Current.Response.End();
            }
        }
    }

    /// <summary>
    /// 返回 和数据库匹配的字符
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string  valiSqlStr(string str)
    {        
        // Doubles each single quote for use inside a quoted SQL literal, then trims; "it's "
        // becomes "it''s".
        return str.Replace("'", "''").Trim().ToString();
    }

    /// <summary>
    /// 更新关键词搜索表
    /// </summary>
    /// <param name="keysword"></param>
    /// <param name="sort"></param>
    public static void updateKeysword(string keysword,string sort)
    {
        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());
        conn.Open();
        int orderid = 0;
        // Nothing is written unless sort parses as an integer; the connection is opened and closed
        // either way.
        if (int.TryParse(sort, out orderid))
        {
            string[] arr = keysword.Split(',');
            for (int i = 0; i < arr.Length; i++)
            {
                // Each comma-separated keyword is checked separately and inserted only if no row
                // holds it yet. Repeats within one call or across calls are skipped, and an empty
                // item between commas is stored once as an empty keyword.
                System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select count(*) from zenravel_keysword where zenravel_Keysword=@keysword", conn);
                comm.Parameters.AddWithValue("@keysword", arr[i]);
                // Convert.ToInt16 throws OverflowException if the count exceeds 32767.
                int iscount = Convert.ToInt16(comm.ExecuteScalar());
                if (iscount == 0)
                {
                    System.Data.SqlClient.SqlCommand comm1 = new System.Data.SqlClient.SqlCommand("insert zenravel_keysword(zenravel_Keysword) values(@keysword)", conn);
                    comm1.Parameters.AddWithValue("@keysword", arr[i]);
                    comm1.ExecuteNonQuery();
                    comm1.Dispose();
                }
                comm.Dispose();
            }
        }
        conn.Close();
        conn.Dispose();
    }

    /// <summary>
    /// Returns false only when the member's zenravel_vip value is exactly "0". An unknown id keeps
    /// the default "1" and counts as VIP.
    /// </summary>
    public static bool valiVip(string uid)
    {
        bool flag = true;
        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

        System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select * from zenravel_user_list where id=@id", conn);
        comm.Parameters.AddWithValue("@id", uid);
        conn.Open();
        System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
        string vali = "1";
        if (dr.Read())
        {
            vali = dr["zenravel_vip"].ToString();
        }
        dr.Close();
        conn.Close();
        conn.Dispose();

        if (vali != "0")
        {
            flag = true;
        }
        else
        {
            flag = false;
        }
        return flag;
    }
}
