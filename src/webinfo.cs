/*
 * Loads the site-wide settings from the first row of zenravel_webconfig into public string fields
 * when an instance is constructed, so each new instance costs one database query. Most fields take
 * one column each, read as text. Three get derived values: tdomain falls back to the www host,
 * postPath is wrapped in slashes and template falls back to "default". Other code creates an
 * instance to read these values; tools.valiHash, for example, reads only domain.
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
///webinfo 的摘要说明
/// </summary>
public class webinfo
{
    /// <summary>
    /// Every field starts as an empty string and is set only by the constructor. If the table has
    /// no row, all fields stay empty, including the three that would otherwise get defaults.
    /// </summary>
    public string name = "";
    public string title = "";
    public string link = "";
    /// <summary>
    /// Read from qth8Domain; it is the base of the tdomain fallback.
    /// </summary>
    public string domain = "";//域名
    public string tdomain = "";
    public string city = "";
    public string keywords = "";
    public string description = "";
    public string valiCode = "";

    public string sitesay = "";//本站声明跳转内容
    public string sitesay1 = "";//外链跳转内容

    public string ad1 = "";//banner
    public string ad2 = "";
    public string ad3 = "";
    public string ad4 = "";
    public string ad5 = "";
    public string ad6 = "";
    public string ad7 = "";
    public string ad8 = "";
    public string ad9 = "";
    public string ad10 = "";
    public string ad11 = "";//首页友情链接头部广告位
    public string ad12 = "";//logo下方banner广告位

    public string tel = "";//电话
    public string qq = "";//QQ
    public string ipc = "";//备案号
    public string about = "";//关于我们
    public string stat = "";//统计代码
    public string email = "";//电子邮箱
    public string address = "";//联系地址

    public string s1 = "";//赞助关键词
    public string s2 = "";//信息总量
    public string s3 = "";//今日发布信息量
    public string s4 = "";
    public string s5 = "";//信息发布说明
    public string s6 = "";//缩短域名
    public string s7 = "";//域名上线时间
    public string s8 = "";//信息搜索说明
    public string s9 = "";
    public string s10 = "";
    public string s11 = "";
    public string s12 = "";
    public string s13 = "";
    public string s14 = "";
    public string s15 = "";
    public string s16 = "";
    public string s17 = "";
    public string s18 = "";//赞助商列表
    public string s19 = ""; //网站公告

    public string vali = "";//用户验证
    public string link1 = "";//广告跳转链接
    public string dynamicform = "";//信息发布表单
    public string telnumber = "";//电话显示位数
    public string word = "";//信息发布祝词
    public string nav = "";//首页左右导航
    public string nav1 = "";
    /// <summary>
    /// Stored with a leading and trailing slash: the column value "post" becomes "/post/", and an
    /// empty column gives "//".
    /// </summary>
    public string postPath = "";//信息发布文件路径
    public string weather = "";//首页天气提示(本站)

    /// <summary>
    /// Falls back to "default" when the column is empty.
    /// </summary>
    public string template = "";//免费版模板名称

    public string token = "";//微信口令


    public string picCount = "";//显示图片总数
    public string watermark = "";//是否开启水印
    public string watermarkPic = "";//是否开启图片水印
    public string watermarkText = "";//是否开启文字水印
    public string txAppId = "";//腾讯地图应用ID
    public string txAppKey = "";//腾讯地图应用密钥

    public string links = "";//链接分类
    public string contactus = "";
    public string joinus = "";
    public string advertising = "";


    public webinfo()
    {
        // Uses connStr, the same connection string the static helpers in tools use.
        System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["connStr"].ToString());

        System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select top 1 * from zenravel_webconfig", conn);

        // If the database cannot be opened, the visitor is sent to /update/. The one-argument
        // Response.Redirect ends the response, so the query below does not run in that case.
        try
        {
            conn.Open();

        }
        catch (Exception)
        {

            HttpContext.Current.Response.Redirect("/update/");
        }


        System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader();
        // Only the first row is read. The indexer throws for any column name the table lacks, so
        // the table must have every column read here.
        if (dr.Read())
        {
            links = dr["kfLinks"].ToString();
            contactus = dr["kfContactUs"].ToString();
            joinus = dr["kfJoinUs"].ToString();
            advertising = dr["kfAdvertising"].ToString();

            valiCode = dr["qth8ValiCode"].ToString();
            name = dr["qth8Name"].ToString();
            title = dr["qth8Title"].ToString();
            link = dr["qth8Link"].ToString();
            link1 = dr["qth8Link1"].ToString();
            domain = dr["qth8Domain"].ToString();
            city = dr["qth8City"].ToString();
            keywords = dr["qth8Keywords"].ToString();
            description = dr["qth8Description"].ToString();
            sitesay = dr["qth8sitesay"].ToString();
            sitesay1 = dr["qth8sitesay1"].ToString();
            qq = dr["qth8qq"].ToString();
            tel = dr["qth8tel"].ToString();
            stat = dr["qth8stat"].ToString();
            about = dr["qth8about"].ToString();
            ipc = dr["qth8ipc"].ToString();
            address = dr["qth8Address"].ToString();
            email = dr["qth8Email"].ToString();
            tdomain = dr["qth8tdomain"].ToString();
            token = dr["kfToken"].ToString();
            // This fallback runs after domain is read, because it is built from domain.
            if (tdomain == "")
            {
                tdomain = "www." + domain;
            }

            ad1 = dr["qth8ad1"].ToString();
            ad2 = dr["qth8ad2"].ToString();
            ad3 = dr["qth8ad3"].ToString();
            ad4 = dr["qth8ad4"].ToString();
            ad5 = dr["qth8ad5"].ToString();
            ad6 = dr["qth8ad6"].ToString();
            ad7 = dr["qth8ad7"].ToString();
            ad8 = dr["qth8ad8"].ToString();
            ad9 = dr["qth8ad9"].ToString();
            ad10 = dr["qth8ad10"].ToString();
            ad11 = dr["qth8ad11"].ToString();
            ad12 = dr["qth8ad12"].ToString();

            s1 = dr["qth8s1"].ToString();
            s2 = dr["qth8s2"].ToString();
            s3 = dr["qth8s3"].ToString();
            s4 = dr["qth8s4"].ToString();
            s5 = dr["qth8s5"].ToString();
            s6 = dr["qth8s6"].ToString();
            s7 = dr["qth8s7"].ToString();
            s8 = dr["qth8s8"].ToString();
            s9 = dr["qth8s9"].ToString();
            s10 = dr["qth8s10"].ToString();
            s11 = dr["qth8s11"].ToString();
            s12 = dr["qth8s12"].ToString();
            s13 = dr["qth8s13"].ToString();
            s14 = dr["qth8s14"].ToString();
            s15 = dr["qth8s15"].ToString();
            s16 = dr["qth8s16"].ToString();
            s17 = dr["qth8s17"].ToString();
            s18 = dr["qth8s18"].ToString();
            s19 = dr["qth8s19"].ToString();

            vali = dr["qth8Vali"].ToString();
            txAppId = dr["kfTxAppId"].ToString();
            txAppKey = dr["kfTxAppKey"].ToString();
            weather = dr["qth8Weather"].ToString();
            dynamicform = dr["qth8DynamicForm"].ToString();
            telnumber = dr["qth8TelNumber"].ToString();
            word = dr["qth8Word"].ToString();
            // The column value is wrapped in slashes so callers can join a file name directly onto
            // it.
            postPath = "/" + dr["qth8PostPath"].ToString() + "/";
            template = dr["qth8Template"].ToString();
            picCount = dr["kfPicCount"].ToString();

            watermark = dr["kfWatermark"].ToString();
            watermarkPic = dr["kfWatermarkPic"].ToString();
            watermarkText = dr["kfWatermarkText"].ToString();

            // An empty template column falls back to "default", so code that reads template gets a
            // name even when the site has not chosen one.
            if (template == "")
            {
                template = "default";
            }
            nav = dr["qth8Nav"].ToString();
            nav1 = dr["qth8Nav1"].ToString();

        }
        dr.Close();
        dr.Dispose();
        conn.Close();
        conn.Dispose();

    }

}
