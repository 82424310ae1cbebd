/*
 * Renders a member's web page by loading an HTML template from disk, splicing in shared top and
 * foot fragments, and filling ${...} placeholders with that member's data from SQL Server. action
 * serves the desktop templates under /template/{style}/ and actionWap the mobile ones under
 * /template/wap/{style}/. Both follow one order: add a point to the member, read the member row
 * and fill page-level tags while that reader is open, close it, then reuse the same connection for
 * up to four listing queries (messages, hot items, news, products). Optional sections are written
 * as HTML comments that wrap a placeholder, and they are revealed by stripping the comment markers
 * once data exists.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Text.RegularExpressions;  


/// <summary>
/// Holds only static rendering methods; no state survives between calls, because each call creates
/// its own webinfo and its own connection.
/// </summary>
public class template
{
	public template()
	{
	}
	/// <summary>
	/// Builds the desktop page for member sUid from template file sTemplateName in style folder
	/// sPageStyle. Tags bound to the member row are filled only when that row exists; for an
	/// unknown uid they stay in the output as literal text, while the comment-wrapped listing
	/// blocks are still processed and, with no rows, removed.
	/// </summary>
	public static string action(string sUid, string sPageStyle, string sTemplateName)
    {
        // webinfo supplies the site-wide domain, tdomain, name and stat values used for absolute
        // picture URLs and for the ${sWeb...} tags.
        webinfo webinfo1 = new webinfo();
        // The fragments are loaded and spliced in before any other replacement, so placeholders
        // written inside top.html or foot.html are filled by the same passes as the page body.
        string top = tools.getTemplate("/template/" + sPageStyle + "/top.html");
        string foot = tools.getTemplate("/template/" + sPageStyle + "/foot.html");
        string text = tools.getTemplate("/template/" + sPageStyle + "/" + sTemplateName);
        // The foot replacement runs on text that already contains top, so a ${foot.html} written
        // inside top.html is expanded too; a ${top.html} inside foot.html is not.
        text = text.Replace("${top.html}", top).Replace("${foot.html}", foot);

        // Only the index template, matched case-insensitively, gets this script. It sends browsers
        // whose user agent matches the listed mobile names to /wap/index.aspx unless the current
        // URL contains ?pc, which lets a phone stay on the desktop page. A template without
        // </head> gets no script.
        if (sTemplateName.ToLower() == "index.html")
        {
            text = text.Replace("</head>", "<script type=\"text/javascript\">if(/Android|webOS|iPhone|iPod|BlackBerry|Windows CE|Windows Phone/i.test(navigator.userAgent)){if(window.location.href.toLowerCase().indexOf(\"?pc\")<0){try{window.location.href=\"/wap/index.aspx\"}catch(e){}}}</script></head>");
        }

        // One connection serves the point update, the member read and every later listing query;
        // it stays open until the last listing block has finished.
        SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
        sqlConnection.Open();
        // The update runs before the select, so the ${cPoint} value read back below already
        // includes this request. A uid with no matching row updates nothing and the select returns
        // no row.
        SqlCommand sqlCommand = new SqlCommand("update zenravel_user_list set point=point+1 where uid=@uid", sqlConnection);
        sqlCommand.Parameters.AddWithValue("@uid", sUid);
        sqlCommand.ExecuteNonQuery();
        sqlCommand = new SqlCommand("select * from zenravel_user_list where uid=@uid", sqlConnection);
        sqlCommand.Parameters.AddWithValue("@uid", sUid);
        // This reader stays open for the whole member block, since every field there is read from
        // it by column name; it must be closed before any listing query can run on the connection.
        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

        string text2 = "";
        string pic = "";
        // Everything up to the reader's close depends on the member row; with no row, tags such as
        // ${cWebIndex}, ${cTitle} and ${cDomain} are left unreplaced.
        if (sqlDataReader.Read())
        {
            // qth8_web_index holds comma-separated label|url pairs, rendered as li links in stored
            // order.
            text2 = sqlDataReader["qth8_web_index"].ToString();
            if (text2 != "")
            {
                string[] items = text2.Split(',');
                // The raw column value is dropped here so text2 can collect the generated markup.
                text2 = "";
                int i = 0;
                // The loop stops one short of the split length, so the text after the last comma
                // is never rendered and the stored value is expected to end with a comma. For
                // example 'Home|/,About|/a.aspx,' splits into three pieces and yields two items.
                // Each rendered piece must contain a '|', otherwise item[1] throws
                // IndexOutOfRangeException.
                while (i < items.Length - 1)
                {
                    string[] item = items[i].Split('|');
                    string classAttr = "";

                    // The first item gets class fi and the last rendered item, at index Length-2,
                    // gets class ei. With a single item both tests hold and the later one wins, so
                    // that item ends up with ei.
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    if (i == items.Length - 2)
                    {
                        classAttr = " class=\"ei\"";
                    }

                    text2 = text2 + "<li" + classAttr + "><a href=\"" + item[1] + "\">" + item[0] + "</a></li>";
                    i++;
                }
            }

            // This runs even when the column is empty, so ${cWebIndex} is then removed instead of
            // being left in the page.
            text = text.Replace("${cWebIndex}", text2);
            // Only the first ${cProductSort,N} found is handled. Replace later swaps every copy of
            // that exact tag, but a second tag with a different N stays in the output.
            string productSortTag = Regex.Match(text, "\\$\\{cProductSort,[\\d]+\\}").ToString();
            
            if (productSortTag != "")
            {
                int num = 0;
                // N caps how many categories are listed, and N of 0 lists all of them; TryParse
                // leaves 0 when the digits overflow an int, which also means all.
                int.TryParse(Regex.Match(productSortTag, "\\d+").ToString(), out num);
                // Unlike the label|url lists, every comma-separated piece here is rendered, so no
                // trailing comma is expected, and an empty column still yields one empty item.
                // Each link's s parameter is the 1-based position in this list.
                string[] sorts = sqlDataReader["zenravel_sort_2"].ToString().Split(',');
                string productSortList = "";
                int i = 0;
               
                // Runs while categories remain and either N is 0 or i is below N. With names
                // 'A,B,C' and N=2, i=0 and i=1 are rendered with s=1 and s=2, then i=2 fails the N
                // test.
                while (i < sorts.Length && (num - 1 >= i || num == 0))
                {
                    string classAttr = "";
                    // ei marks the last rendered item, whether the list or the N cap ends it; the
                    // fi test runs afterwards and overrides it at index 0, so a one-item list
                    // shows fi. In the A,B,C example with N=2, A gets fi and B gets ei.
                    if (i == sorts.Length - 1 || i == num - 1)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    productSortList = string.Concat(productSortList, "<li", classAttr, "><a href=\"/products.aspx?s=", i + 1, "&p=1\">", sorts[i], "</a></li>");
                    i++;
                }
                text = text.Replace(productSortTag, productSortList);
            }
            // News categories follow the same rules as product categories, reading zenravel_sort_3
            // and linking to /news.aspx.
            string newsSortTag = Regex.Match(text, "\\$\\{cNewsSort,[\\d]+\\}").ToString();
            if (newsSortTag != "")
            {
                int num = 0;
                int.TryParse(Regex.Match(newsSortTag, "\\d+").ToString(), out num);
                string[] sorts = sqlDataReader["zenravel_sort_3"].ToString().Split(',');
                string newsSortList = "";
                int i = 0;
                while (i < sorts.Length && (num - 1 >= i || num == 0))
                {
                    string classAttr = "";
                    if (i == sorts.Length - 1 || i == num - 1)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    newsSortList = string.Concat(newsSortList, "<li", classAttr, "><a href=\"/news.aspx?s=", i + 1, "&p=1\">", sorts[i], "</a></li>");
                    i++;
                }
                text = text.Replace(newsSortTag, newsSortList);
            }

            // ${cLink} takes no count. qth8_link uses the same label|url format with a trailing
            // comma as qth8_web_index, so the last split piece is skipped and each rendered piece
            // needs a '|'.
            string linkTag = Regex.Match(text, "\\$\\{cLink\\}").ToString();
            if (linkTag != "")
            {
                string[] links = sqlDataReader["qth8_link"].ToString().Split(',');
                string linkList = "";
                int i = 0;
                while (i < links.Length - 1)
                {
                    string classAttr = "";
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    if (i == links.Length - 2)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    string[] link = links[i].Split('|');
                    // These links carry target="_blank", unlike the web index links, so they open
                    // in a new window.
                    linkList = string.Concat(linkList, "<li", classAttr, "><a href=\"", link[1], "\" target=\"_blank\">", link[0], "</a></li>");
                    i++;
                }
                text = text.Replace(linkTag, linkList);
            }
            
            string topPic = sqlDataReader["qth8_top_pic"].ToString();
            string topPic1 = sqlDataReader["qth8_top_pic1"].ToString();
            string bgPic = sqlDataReader["qth8_bg_pic"].ToString();
            pic = sqlDataReader["qth8_pic"].ToString();

            if (pic != "")
            {
                pic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_pic"].ToString();
            }
            else
            {
                pic = "/template/" + sPageStyle + "/images/nopic.gif";
            }

            if (topPic != "")
            {
                topPic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_top_pic"].ToString();
            }
            else
            {
                topPic = "/template/" + sPageStyle + "/images/top.jpg";
            }

            if (topPic1 != "")
            {
                topPic1 = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_top_pic1"].ToString();
            }
            else
            {
                topPic1 = "/template/" + sPageStyle + "/images/top.jpg";
            }

            if (bgPic != "")
            {
                bgPic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_bg_pic"].ToString();
            }
            else
            {
                bgPic = "/template/" + sPageStyle + "/images/bg.jpg";
            }
            // All four picture tags are replaced everywhere in one chain; a tag the template does
            // not use is simply not found.
            text = text.Replace("${cTopPic}", topPic).Replace("${cBgPic}", bgPic).Replace("${cTopPic1}", topPic1).Replace("${cPic}", pic);
            bool replaced = true;
            string text14;
            // Repeats until no ${cAbout,N} tag remains, handling one distinct N per pass. With
            // ${cAbout,0} and ${cAbout,80} both in the template, one pass inserts the raw
            // qth8_about HTML for the 0 tag and the other inserts the text form cut to 80
            // characters.
            while (replaced)
            {
                replaced = false;
                
                text14 = Regex.Match(text, "\\$\\{cAbout,[\\d]+\\}").ToString();

                if (text14 != "")
                {
                    replaced = true;
                    int num = 0;
                    int.TryParse(Regex.Match(text14, "\\d+").ToString(), out num);
                    text2 = sqlDataReader["qth8_about"].ToString();
                    // A nonzero N converts the about text with tools.htmlToText before cutting, so
                    // the limit counts characters of the converted text, not of the stored HTML. A
                    // converted text no longer than N is inserted whole.
                    if (num != 0)
                    {
                        text2 = tools.htmlToText(text2);
                        if (text2.Length > num)
                        {
                            text2 = text2.Substring(0, num);
                        }
                    }
                    text = text.Replace(text14, text2);
                }
            }
            
            replaced = true;
            // Contact fields appear in the template as HTML comments wrapping a placeholder, such
            // as <!-- Tel: ${cTel} -->. When a field has a value, the comment markers are stripped
            // to reveal the block with the value filled in; when it is empty the block stays a
            // hidden comment. The loop repeats while any block was revealed, so several blocks for
            // the same field are all shown.
            while (replaced)
            {
                replaced = false;
              
                if (sqlDataReader["qth8_tel"].ToString() != "")
                {
                    // The pattern allows no '!' between the markers, so a block whose text
                    // contains '!' is never matched and stays hidden. Because every comment opener
                    // contains '!', a match also cannot stretch back across an earlier comment.
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cTel}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        // The markers are removed only inside the matched block, and Replace then
                        // swaps every identical copy of that block in the page.
                        text2 = text14.Replace("${cTel}", sqlDataReader["qth8_tel"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }

                if (sqlDataReader["qth8_phone"].ToString() != "")
                {
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cPhone}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        text2 = text14.Replace("${cPhone}", sqlDataReader["qth8_phone"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }

                if (sqlDataReader["qth8_qq"].ToString() != "")
                {
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cQq}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        text2 = text14.Replace("${cQq}", sqlDataReader["qth8_qq"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }

                if (sqlDataReader["qth8_address_1"].ToString() != "")
                {
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cAddress}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        text2 = text14.Replace("${cAddress}", sqlDataReader["qth8_address_1"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }

                if (sqlDataReader["qth8_email"].ToString() != "")
                {
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cEmail}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        text2 = text14.Replace("${cEmail}", sqlDataReader["qth8_Email"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }

                if (sqlDataReader["qth8_businesshours"].ToString() != "")
                {
                    text14 = Regex.Match(text, "<!--[^!]*?\\${cBusiness}[^!]*?-->").ToString();
                    if (text14 != "")
                    {
                        replaced = true;
                        text2 = text14.Replace("${cBusiness}", sqlDataReader["qth8_Businesshours"].ToString()).Replace("<!--", "").Replace("-->", "");
                        text = text.Replace(text14, text2);
                    }
                }
            }

            // The video block is handled once rather than in a loop: identical copies of the first
            // match are all replaced, but a differently worded second block stays hidden.
            if (sqlDataReader["qth8_video"].ToString() != "")
            {
                text14 = Regex.Match(text, "<!--[^!]*?\\${cVideo}[^!]*?-->").ToString();
                if (text14 != "")
                {
                    string video = sqlDataReader["qth8_video"].ToString();
                    // The last three characters decide the format, so the stored value needs at
                    // least three characters or Substring throws ArgumentOutOfRangeException. A
                    // value such as clip.flv becomes
                    // template/flvplayer.swf?file=clip.flv&autostart=true; any other value is
                    // inserted as stored.
                    string videoExtension = video.Substring(video.Length - 3, 3);
                    
                    if (videoExtension == "flv")
                    {
                        video = "template/flvplayer.swf?file=" + video + "&autostart=true";
                    }

                    text2 = text14.Replace("${cVideo}", video).Replace("<!--", "").Replace("-->", "");
                    text = text.Replace(text14, text2);
                }
            }

            string memberUrl = "http://www." + sqlDataReader["zenravel_user_name"].ToString() + "." + webinfo1.domain;
            text = text.Replace("${cDomain}", memberUrl);
            text = text.Replace("${cId}", sqlDataReader["uid"].ToString());
            text = text.Replace("${cName}", sqlDataReader["qth8_name"].ToString());
            text = text.Replace("${cPoint}", sqlDataReader["point"].ToString());
            // Title and keywords fall back to qth8_name when their kf columns are empty.
            string title = sqlDataReader["kfTitle"].ToString();
            
            if (title == "")
            {
                title = sqlDataReader["qth8_name"].ToString();
            }

            string keywords = sqlDataReader["kfKeywords"].ToString();
            if (keywords == "")
            {
                keywords = sqlDataReader["qth8_name"].ToString();
            }

            string description = sqlDataReader["kfDescription"].ToString();
            if (description == "")
            {
                // The fallback description is the about text passed through tools.noHtml and cut
                // to its first 50 characters.
                description = tools.noHtml(sqlDataReader["qth8_about"].ToString());
                if (description.Length > 50)
                {
                    description = description.Substring(0, 50);
                }
            }
            // kfStat is inserted unaltered, while the ${sWeb...} tags take site-wide values from
            // webinfo rather than from the member row; ${sWebDomain} uses tdomain, not domain.
            string stat = sqlDataReader["kfStat"].ToString();
            text = text.Replace("${cStat}", stat);
            text = text.Replace("${cTitle}", title);
            text = text.Replace("${cKeywords}", keywords);
            text = text.Replace("${cDescription}", description);
            text = text.Replace("${sWebDomain}", webinfo1.tdomain);
            text = text.Replace("${sWebName}", webinfo1.name);
            text = text.Replace("${sWebStat}", webinfo1.stat);
        }
        // Closing here is required before the connection can run another command, and it happens
        // whether or not a member row was found.
        sqlDataReader.Close();

        // Listing blocks look like <!-- row markup ${cFeedback,N} -->. The markup, minus the
        // markers and the tag, becomes a per-row template that is repeated once per returned row,
        // and the whole comment is replaced by the result. Only the first such block is expanded.
        string text22 = Regex.Match(text, "<!--[^!]*?\\${cFeedback,\\d+}[^!]*?-->").ToString();
        if (text22 != "")
        {
            int num = 0;
            // The inner match finds the tag and the outer one its number. The tag is later removed
            // by rebuilding its text from the parsed number, so a count written with leading
            // zeros, such as 05, leaves the tag in the row markup.
            int.TryParse(Regex.Match(Regex.Match(text22, "{cFeedback,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text23 = text22.Replace("<!--", "").Replace("-->", "").Replace("${cFeedback," + num.ToString() + "}", "");
            // N is an int, so joining it into TOP adds only digits. With N of 0 the query returns
            // no rows and the block disappears from the page; messages come newest first by id.
            string text24 = "select top " + num.ToString() + " * from zenravel_user_mess where uid=@uid order by id desc";
            sqlCommand = new SqlCommand(text24, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text25 = "";
            // text26 keeps the clean row template, and each row starts again from it so its
            // placeholders are still present for the next row.
            string text26 = text23;
            while (sqlDataReader.Read())
            {
                text23 = text26;
                // msdate goes through a string and Convert.ToDateTime, so a null or unparsable
                // date throws FormatException; valid dates print as yyyy-MM-dd. The message text
                // is inserted without conversion.
                text23 = text23.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["msdate"].ToString()).ToString("yyyy-MM-dd"));
                text23 = text23.Replace("${pContent}", sqlDataReader["mess"].ToString());
                text25 += text23;
            }
            // With zero rows text25 is empty, so the comment block is removed rather than left
            // hidden.
            text = text.Replace(text22, text25);
            sqlDataReader.Close();
        }

        // Hot items are zenravel_commodity rows with sort2=1, highest num first, using the same
        // block syntax and row-template cycle as the feedback list.
        string text27 = Regex.Match(text, "<!--[^!]*?\\${cHot,\\d+}[^!]*?-->").ToString();
        if (text27 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text27, "{cHot,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text28 = text27.Replace("<!--", "").Replace("-->", "").Replace("${cHot," + num.ToString() + "}", "");
            string text30 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and sort2=1 order by num desc";
            sqlCommand = new SqlCommand(text30, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text31 = "";
            string text32 = text28;
            while (sqlDataReader.Read())
            {
                text28 = text32;
                pic = "template/" + sPageStyle + "/images/nopic.gif";
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                // Each row links to show.aspx by its id; the date column here is ms_date, not the
                // msdate used by messages, and it throws the same way when empty.
                text28 = text28.Replace("${pLink}", "/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text28 = text28.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text28 = text28.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text28 = text28.Replace("${pPic}", pic);
                text28 = text28.Replace("${pPrice}", sqlDataReader["price"].ToString());

                // pTitle,N is optional. N of 0 inserts the stored title as is. A nonzero N acts
                // only when the stored title is longer than N: it is then converted by
                // tools.htmlToText and cut to at most N characters. A stored title of 20
                // characters with N=30 is inserted unchanged, markup included.
                string text33 = Regex.Match(text28, "\\$\\{pTitle,[\\d]+\\}").ToString();
                
                if (text33 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text33, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            // Math.Min keeps the cut in range, because the converted text can be
                            // shorter than N even though the stored value was longer.
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text28 = text28.Replace(text33, text2);
                }

                // pContent,N follows the same rules against the content column.
                string text34 = Regex.Match(text28, "\\$\\{pContent,[\\d]+\\}").ToString();
               
                if (text34 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text34, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text28 = text28.Replace(text34, text2);
                }
                
                // Rows are appended in query order, so the highest num appears first.
                text31 += text28;
            }
            text = text.Replace(text27, text31);
            sqlDataReader.Close();
        }

        // News items are zenravel_commodity rows with messsort=2 and sort2=0, rendered exactly
        // like the hot list.
        string text35 = Regex.Match(text, "<!--[^!]*?\\${cNews,\\d+}[^!]*?-->").ToString();
        if (text35 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text35, "{cNews,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text36 = text35.Replace("<!--", "").Replace("-->", "").Replace("${cNews," + num.ToString() + "}", "");
            string text38 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and messsort=2 and sort2=0 order by num desc";
            sqlCommand = new SqlCommand(text38, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text39 = "";
            string text40 = text36;
            
            while (sqlDataReader.Read())
            {
                text36 = text40;
                // Same per-row picture reset and relative nopic.gif fallback as the hot list.
                pic = "template/" + sPageStyle + "/images/nopic.gif";
                
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                text36 = text36.Replace("${pLink}", "/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text36 = text36.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text36 = text36.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text36 = text36.Replace("${pPic}", pic);
                text36 = text36.Replace("${pPrice}", sqlDataReader["price"].ToString());

                string text41 = Regex.Match(text36, "\\$\\{pTitle,[\\d]+\\}").ToString();
                
                if (text41 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text41, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text36 = text36.Replace(text41, text2);
                }

                string text42 = Regex.Match(text36, "\\$\\{pContent,[\\d]+\\}").ToString();
                if (text42 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text42, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text36 = text36.Replace(text42, text2);
                }
                text39 += text36;
            }
            text = text.Replace(text35, text39);
            sqlDataReader.Close();
        }

        // Products are zenravel_commodity rows with messsort=1 and sort2=0. Each listing block
        // runs its own query, so a template can hold hot, news and product blocks together, each
        // with its own count.
        string text43 = Regex.Match(text, "<!--[^!]*?\\${cProducts,\\d+}[^!]*?-->").ToString();
        
        if (text43 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text43, "{cProducts,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text44 = text43.Replace("<!--", "").Replace("-->", "").Replace("${cProducts," + num.ToString() + "}", "");
            string text46 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and messsort=1 and sort2=0 order by num desc";
            sqlCommand = new SqlCommand(text46, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text47 = "";
            string text48 = text44;
            while (sqlDataReader.Read())
            {
                text44 = text48;
                pic = "template/" + sPageStyle + "/images/nopic.gif";
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                text44 = text44.Replace("${pLink}", "/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text44 = text44.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text44 = text44.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text44 = text44.Replace("${pPic}", pic);
                text44 = text44.Replace("${pPrice}", sqlDataReader["price"].ToString());
                string text49 = Regex.Match(text44, "\\$\\{pTitle,[\\d]+\\}").ToString();

                if (text49 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text49, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text44 = text44.Replace(text49, text2);
                }
                string text50 = Regex.Match(text44, "\\$\\{pContent,[\\d]+\\}").ToString();

                if (text50 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text50, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text44 = text44.Replace(text50, text2);
                }
                text47 += text44;
            }
            text = text.Replace(text43, text47);
            sqlDataReader.Close();
        }

        // Reached only after the member reader and any listing readers have been closed; the
        // returned string is the filled page.
        sqlConnection.Close();
        sqlConnection.Dispose();
        return text;
    }
    /// <summary>
    /// Mobile counterpart of action with the same queries and placeholders. Templates come from
    /// /template/wap/{style}/, no redirect script is added, and generated links point to /wap/
    /// pages.
    /// </summary>
    public static string actionWap(string sUid, string sPageStyle, string sTemplateName)
    {
        webinfo webinfo1 = new webinfo();
        string top = tools.getTemplate("/template/wap/" + sPageStyle + "/top.html");
        string foot = tools.getTemplate("/template/wap/" + sPageStyle + "/foot.html");
        string text = tools.getTemplate("/template/wap/" + sPageStyle + "/" + sTemplateName);
        text = text.Replace("${top.html}", top).Replace("${foot.html}", foot);

        SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connStr"].ToString());
        sqlConnection.Open();
        SqlCommand sqlCommand = new SqlCommand("update zenravel_user_list set point=point+1 where uid=@uid", sqlConnection);
        sqlCommand.Parameters.AddWithValue("@uid", sUid);
        // As on desktop, every mobile view also adds one point to the member.
        sqlCommand.ExecuteNonQuery();
        sqlCommand = new SqlCommand("select * from zenravel_user_list where uid=@uid", sqlConnection);
        sqlCommand.Parameters.AddWithValue("@uid", sUid);
        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
    
        string text2 = "";
        string pic = "";
        string text14;
        if (sqlDataReader.Read())
        {
            text2 = sqlDataReader["qth8_web_index"].ToString();
            if (text2 != "")
            {
                   string[] items = text2.Split(',');
                text2 = "";
                int i = 0;
                // Same trailing-comma convention as action: the last split piece is skipped and
                // each rendered piece needs a '|'.
                while (i < items.Length - 1)
                {
                    string[] item = items[i].Split('|');
                    string classAttr = "";
                        if (i == 0)
                        {
                            classAttr = " class=\"fi\"";
                        }
                        if (i == items.Length - 2)
                        {
                            classAttr = " class=\"ei\"";
                        }
                        text2 = text2 + "<li" + classAttr + "><a href=\"" + item[1] + "\">" + item[0] + "</a></li>";
                        i++;
                }
            }
            // As in action, the tag is cleared even when the column is empty.
            text = text.Replace("${cWebIndex}", text2);
            // These plain substring rewrites run after the fragments and ${cWebIndex} are merged,
            // so desktop links written there are sent to the wap pages too. They must come before
            // the category lists are built, because those lists already write /wap/ paths that a
            // products.aspx or news.aspx rewrite would prefix again.
            text = text.Replace("template/wap/", "/template/wap/");
            // index.aspx?pc is parked as ${WebPc} so the index.aspx rewrite below cannot turn the
            // desktop link into wap/index.aspx?pc; it is restored right after that rewrite.
            text = text.Replace("index.aspx?pc", "${WebPc}");
            text = text.Replace("products.aspx", "wap/products.aspx");
            text = text.Replace("news.aspx", "wap/news.aspx");
            text = text.Replace("about.aspx", "wap/about.aspx");
            text = text.Replace("contact.aspx", "wap/contact.aspx");
            text = text.Replace("feedback.aspx", "wap/feedback.aspx");
            text = text.Replace("index.aspx", "wap/index.aspx");
            text = text.Replace("${WebPc}", "index.aspx?pc");
            // Same count rules as action: N of 0 lists every category, and the first and last
            // items get fi and ei.
            string productSortTag = Regex.Match(text, "\\$\\{cProductSort,[\\d]+\\}").ToString();
           if (productSortTag != "")
           {
               int num = 0;
               int.TryParse(Regex.Match(productSortTag, "\\d+").ToString(), out num);
               string[] sorts = sqlDataReader["zenravel_sort_2"].ToString().Split(',');
               string productSortList = "";
               int i = 0;
               while (i < sorts.Length && (num - 1 >= i || num == 0))
               {
                   string classAttr = "";
                    if (i == sorts.Length - 1 || i == num - 1)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    // Category links go straight to /wap/products.aspx, which is why this list is
                    // built only after the link rewrites.
                    productSortList = string.Concat(productSortList, "<li", classAttr, "><a href=\"/wap/products.aspx?s=", i + 1, "&p=1\">", sorts[i], "</a></li>");
                    i++;
               }
               text = text.Replace(productSortTag, productSortList);
           }
           string newsSortTag = Regex.Match(text, "\\$\\{cNewsSort,[\\d]+\\}").ToString();
           if (newsSortTag != "")
           {
               int num = 0;
               int.TryParse(Regex.Match(newsSortTag, "\\d+").ToString(), out num);
               string[] sorts = sqlDataReader["zenravel_sort_3"].ToString().Split(',');
               string newsSortList = "";
               int i = 0;
               while (i < sorts.Length && (num - 1 >= i || num == 0))
               {
                   string classAttr = "";
                    if (i == sorts.Length - 1 || i == num - 1)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    // News category links likewise point directly at /wap/news.aspx.
                    newsSortList = string.Concat(newsSortList, "<li", classAttr, "><a href=\"/wap/news.aspx?s=", i + 1, "&p=1\">", sorts[i], "</a></li>");
                    i++;
               }
               text = text.Replace(newsSortTag, newsSortList);
           }

           // Links use the same label|url format as on desktop and are not rewritten, since they
           // are built after the rewrite pass.
           string linkTag = Regex.Match(text, "\\$\\{cLink\\}").ToString();
           if (linkTag != "")
           {
               string[] links = sqlDataReader["qth8_link"].ToString().Split(',');
               string linkList = "";
               int i = 0;
               while (i < links.Length - 1)
               {
                   string classAttr = "";
                    if (i == 0)
                    {
                        classAttr = " class=\"fi\"";
                    }
                    if (i == links.Length - 2)
                    {
                        classAttr = " class=\"ei\"";
                    }
                    string[] link = links[i].Split('|');
                    linkList = string.Concat(linkList, "<li", classAttr, "><a href=\"", link[1], "\" target=\"_blank\">", link[0], "</a></li>");
                    i++;
               }
               text = text.Replace(linkTag, linkList);
           }

           string topPic = sqlDataReader["qth8_top_pic"].ToString();
           string topPic1 = sqlDataReader["qth8_top_pic1"].ToString();
           string bgPic = sqlDataReader["qth8_bg_pic"].ToString();
           pic = sqlDataReader["qth8_pic"].ToString();
           if (pic != "")
           {
               pic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_pic"].ToString();
           }
           else
           {
               pic = "/template/wap/" + sPageStyle + "/images/nopic.gif";
           }

           if (topPic != "")
           {
               topPic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_top_pic"].ToString();
           }
           else
           {
               topPic = "/template/wap/" + sPageStyle + "/images/top.jpg";
           }

           if (topPic1 != "")
           {
               topPic1 = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_top_pic1"].ToString();
           }
           else
           {
               topPic1 = "/template/wap/" + sPageStyle + "/images/top.jpg";
           }

           if (bgPic != "")
           {
               bgPic = "http://www." + webinfo1.domain + "/" + sqlDataReader["qth8_bg_pic"].ToString();
           }
           else
           {
               bgPic = "/template/wap/" + sPageStyle + "/images/bg.jpg";
           }
           
           text = text.Replace("${cTopPic}", topPic).Replace("${cBgPic}", bgPic).Replace("${cTopPic1}", topPic1).Replace("${cPic}", pic);
          
            // Same ${cAbout,N} pass as in action, one distinct N per iteration.
            bool replaced = true;
            while (replaced)
            {
                replaced = false;
                text14 = Regex.Match(text, "\\$\\{cAbout,[\\d]+\\}").ToString();
                if (text14 != "")
                {
                    replaced = true;
                    int num = 0;
                    int.TryParse(Regex.Match(text14, "\\d+").ToString(), out num);
                    text2 = sqlDataReader["qth8_about"].ToString();
                    if (num != 0)
                    {
                        text2 = tools.htmlToText(text2);
                        if (text2.Length > num)
                        {
                            text2 = text2.Substring(0, num);
                        }
                    }
                    text = text.Replace(text14, text2);
                }
            }
            // The loop above can only end with replaced false, so this block always runs; it
            // reveals contact blocks exactly as action does.
            if (!replaced)
            {
                replaced = true;
                while (replaced)
                {
                    replaced = false;
                    if (sqlDataReader["qth8_tel"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cTel}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cTel}", sqlDataReader["qth8_tel"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                    if (sqlDataReader["qth8_phone"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cPhone}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cPhone}", sqlDataReader["qth8_phone"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                    if (sqlDataReader["qth8_qq"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cQq}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cQq}", sqlDataReader["qth8_qq"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                    if (sqlDataReader["qth8_address_1"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cAddress}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cAddress}", sqlDataReader["qth8_address_1"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                    if (sqlDataReader["qth8_email"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cEmail}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cEmail}", sqlDataReader["qth8_Email"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                    if (sqlDataReader["qth8_businesshours"].ToString() != "")
                    {
                        text14 = Regex.Match(text, "<!--[^!]*?\\${cBusiness}[^!]*?-->").ToString();
                        if (text14 != "")
                        {
                            replaced = true;
                            text2 = text14.Replace("${cBusiness}", sqlDataReader["qth8_Businesshours"].ToString()).Replace("<!--", "").Replace("-->", "");
                            text = text.Replace(text14, text2);
                        }
                    }
                }
            }
            if (sqlDataReader["qth8_video"].ToString() != "")
            {
                text14 = Regex.Match(text, "<!--[^!]*?\\${cVideo}[^!]*?-->").ToString();
                if (text14 != "")
                {
                    string video = sqlDataReader["qth8_video"].ToString();
                    // Same three-character extension test as action; the flv player path stays the
                    // relative template/flvplayer.swf, not a path under template/wap.
                    string videoExtension = video.Substring(video.Length - 3, 3);
                    if (videoExtension == "flv")
                    {
                        video = "template/flvplayer.swf?file=" + video + "&autostart=true";
                    }
                    text2 = text14.Replace("${cVideo}", video).Replace("<!--", "").Replace("-->", "");
                    text = text.Replace(text14, text2);
                }
            }
            // The member address is built as on desktop, not under /wap/.
            string memberUrl = "http://www." + sqlDataReader["zenravel_user_name"].ToString() + "." + webinfo1.domain;
            text = text.Replace("${cDomain}", memberUrl);
            text = text.Replace("${cId}", sqlDataReader["uid"].ToString());
            text = text.Replace("${cName}", sqlDataReader["qth8_name"].ToString());
            text = text.Replace("${cPoint}", sqlDataReader["point"].ToString());
            string title = sqlDataReader["kfTitle"].ToString();
            if (title == "")
            {
                title = sqlDataReader["qth8_name"].ToString();
            }
            string keywords = sqlDataReader["kfKeywords"].ToString();
            if (keywords == "")
            {
                keywords = sqlDataReader["qth8_name"].ToString();
            }
            string description = sqlDataReader["kfDescription"].ToString();
         
            if (description == "")
            {
                // The fallback description again comes from tools.noHtml and is capped at 50
                // characters.
                description = tools.noHtml(sqlDataReader["qth8_about"].ToString());
                if (description.Length > 50)
                {
                    description = description.Substring(0, 50);
                }
            }

            string stat = sqlDataReader["kfStat"].ToString();
            text = text.Replace("${cStat}", stat);
            text = text.Replace("${cTitle}", title);
            text = text.Replace("${cKeywords}", keywords);
            text = text.Replace("${cDescription}", description);
            text = text.Replace("${sWebDomain}", webinfo1.tdomain);
            text = text.Replace("${sWebName}", webinfo1.name);
            text = text.Replace("${sWebStat}", webinfo1.stat);
        }
           
        // The member reader is closed here whether or not a row was read; text14 is then reused to
        // hold the feedback block.
        sqlDataReader.Close();
        text14 = Regex.Match(text, "<!--[^!]*?\\${cFeedback,\\d+}[^!]*?-->").ToString();
        
        if (text14 != "")
        {
            int num = 0;
            // Same two-step number extraction as action, with the same leading-zero behaviour when
            // the tag is removed.
            int.TryParse(Regex.Match(Regex.Match(text14, "{cFeedback,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text22 = text14.Replace("<!--", "").Replace("-->", "").Replace("${cFeedback," + num.ToString() + "}", "");
            // TOP takes the parsed int; a count of 0 returns no rows and removes the block.
            string text23 = "select top " + num.ToString() + " * from zenravel_user_mess where uid=@uid order by id desc";
            sqlCommand = new SqlCommand(text23, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
       
            string text24 = "";
            string text25 = text22;
            // Each message row restarts from the clean template in text25.
            while (sqlDataReader.Read())
            {
                text22 = text25;
                text22 = text22.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["msdate"].ToString()).ToString("yyyy-MM-dd"));
                text22 = text22.Replace("${pContent}", sqlDataReader["mess"].ToString());
                text24 += text22;
            }

            text = text.Replace(text14, text24);
            sqlDataReader.Close();
        }

        // Hot items use the same query as on desktop; only the picture fallback and link paths
        // change.
        string text26 = Regex.Match(text, "<!--[^!]*?\\${cHot,\\d+}[^!]*?-->").ToString();
 
        if (text26 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text26, "{cHot,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text27 = text26.Replace("<!--", "").Replace("-->", "").Replace("${cHot," + num.ToString() + "}", "");
            string text29 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and sort2=1 order by num desc";
            sqlCommand = new SqlCommand(text29, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text30 = "";
            string text31 = text27;
            while (sqlDataReader.Read())
            {
                text27 = text31;
                // Mobile rows fall back to a nopic.gif with a leading slash and link to
                // /wap/show.aspx.
                pic = "/template/wap/" + sPageStyle + "/images/nopic.gif";
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                text27 = text27.Replace("${pLink}", "/wap/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text27 = text27.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text27 = text27.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text27 = text27.Replace("${pPic}", pic);
                text27 = text27.Replace("${pPrice}", sqlDataReader["price"].ToString());
                // pTitle,N and pContent,N keep action's rules: converted and cut only when the
                // stored value is longer than N.
                string text32 = Regex.Match(text27, "\\$\\{pTitle,[\\d]+\\}").ToString();
          
                if (text32 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text32, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text27 = text27.Replace(text32, text2);
                }
                string text33 = Regex.Match(text27, "\\$\\{pContent,[\\d]+\\}").ToString();

                if (text33 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text33, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text27 = text27.Replace(text33, text2);
                }
                text30 += text27;
            }
            text = text.Replace(text26, text30);
            sqlDataReader.Close();
        }
        // News block for the mobile page, built like the hot list.
        string text34 = Regex.Match(text, "<!--[^!]*?\\${cNews,\\d+}[^!]*?-->").ToString();
        
        if (text34 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text34, "{cNews,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text35 = text34.Replace("<!--", "").Replace("-->", "").Replace("${cNews," + num.ToString() + "}", "");
            string text37 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and messsort=2 and sort2=0 order by num desc";
            sqlCommand = new SqlCommand(text37, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();
            string text38 = "";
            string text39 = text35;
           
            while (sqlDataReader.Read())
            {
                text35 = text39;
                // The picture reset per row keeps a missing pic_path from reusing the previous
                // row's image.
                pic = "/template/wap/" + sPageStyle + "/images/nopic.gif";
                
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                text35 = text35.Replace("${pLink}", "/wap/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text35 = text35.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text35 = text35.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text35 = text35.Replace("${pPic}", pic);
                text35 = text35.Replace("${pPrice}", sqlDataReader["price"].ToString());
                string text40 = Regex.Match(text35, "\\$\\{pTitle,[\\d]+\\}").ToString();

                if (text40 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text40, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text35 = text35.Replace(text40, text2);
                }

                string text41 = Regex.Match(text35, "\\$\\{pContent,[\\d]+\\}").ToString();
                
                if (text41 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text41, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text35 = text35.Replace(text41, text2);
                }
                text38 += text35;
            }
            text = text.Replace(text34, text38);
            sqlDataReader.Close();
        }

        // Product block for the mobile page, built like the hot and news lists.
        string text42 = Regex.Match(text, "<!--[^!]*?\\${cProducts,\\d+}[^!]*?-->").ToString();

        if (text42 != "")
        {
            int num = 0;
            int.TryParse(Regex.Match(Regex.Match(text42, "{cProducts,\\d+}").ToString(), "\\d+").ToString(), out num);
            string text43 = text42.Replace("<!--", "").Replace("-->", "").Replace("${cProducts," + num.ToString() + "}", "");
            string text45 = "select top " + num.ToString() + " * from zenravel_commodity where uid=@uid and messsort=1 and sort2=0 order by num desc";
            sqlCommand = new SqlCommand(text45, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@uid", sUid);
            sqlDataReader = sqlCommand.ExecuteReader();   
            string text46 = "";
            string text47 = text43;
            
            while (sqlDataReader.Read())
            {
                text43 = text47;
                pic = "/template/wap/" + sPageStyle + "/images/nopic.gif";
                if (sqlDataReader["pic_path"].ToString() != "")
                {
                    pic = "http://" + webinfo1.tdomain + "/" + sqlDataReader["pic_path"].ToString();
                }
                // Product rows also link to /wap/show.aspx by id.
                text43 = text43.Replace("${pLink}", "/wap/show.aspx?mid=" + sqlDataReader["id"].ToString());
                text43 = text43.Replace("${pDate}", Convert.ToDateTime(sqlDataReader["ms_date"].ToString()).ToString("yyyy-MM-dd"));
                text43 = text43.Replace("${pSort}", sqlDataReader["sort"].ToString());
                text43 = text43.Replace("${pPic}", pic);
                text43 = text43.Replace("${pPrice}", sqlDataReader["price"].ToString());
                string text48 = Regex.Match(text43, "\\$\\{pTitle,[\\d]+\\}").ToString();

                if (text48 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text48, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["title"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text43 = text43.Replace(text48, text2);
                }
                
                string text49 = Regex.Match(text43, "\\$\\{pContent,[\\d]+\\}").ToString();
                
                if (text49 != "")
                {
                    int num2 = 0;
                    int.TryParse(Regex.Match(text49, "\\d+").ToString(), out num2);
                    text2 = sqlDataReader["content"].ToString();
                    if (num2 != 0)
                    {
                        if (text2.Length > num2)
                        {
                            text2 = tools.htmlToText(text2);
                            text2 = text2.Substring(0, Math.Min(num2, text2.Length));
                        }
                    }
                    text43 = text43.Replace(text49, text2);
                }
                text46 += text43;
            }
            // With zero rows text46 is empty and the block is removed from the page.
            text = text.Replace(text42, text46);
            sqlDataReader.Close();
        }
        // The connection is closed only after every listing block has run; the mobile page is
        // returned with all blocks expanded.
        sqlConnection.Close();
        sqlConnection.Dispose();
        return text;
    }

}
