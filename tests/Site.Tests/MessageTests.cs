/*
 * Posts visitor messages for the member at post.localhost (uid 4) and reads back with sqlite3 what
 * the action stored. Each test first deletes uid 4's messages, so Stored sees only that test's
 * posts. The database is shared by every class in the "site" collection, so the captcha test
 * resets the qth8s13 setting in finally. The answers asserted here are script pages: an alert,
 * then a redirect back to the Referer.
 */
using System.Security.Cryptography;
using System.Text;

namespace Site.Tests;

/// <summary>The visitor-message post, /action/index.aspx?s=feedback, for the member "post" (uid 4).</summary>
[Collection("site")]
public class MessageTests(SiteFixture site)
{
    /// <summary>
    /// The action redirects back to this Referer, which the success check reads.
    /// </summary>
    const string Referer = "http://post.localhost/feedback.aspx";

    /// <summary>
    /// id defaults to 4, the post member's uid. validate stays empty except in the captcha test.
    /// </summary>
    Page Send(string message, string id = "4", string? cookie = null, string validate = "") =>
        site.Post("post.localhost", "/action/index.aspx?s=feedback&id=" + id,
            new() { ["message"] = message, ["validate"] = validate }, Referer, cookie);

    /// <summary>
    /// Joins the stored messages in id order with '|'. With no rows sqlite3 prints nothing, so
    /// Stored returns "".
    /// </summary>
    string Stored() => site.Sql("select group_concat(mess, '|') from (select mess from zenravel_user_mess where uid=4 order by id);");

    [Fact]
    public void MessageIsStoredAsHtmlAndShownAsTypedNewestFirst()
    {
        site.Sql("delete from zenravel_user_mess where uid=4;");
        var answer = Send("Tea & candy < 5 \"hot\"\r\nmandarin discount");
        Assert.Contains("alert(\"留言成功\")", answer.Body);
        Assert.Contains($"window.location.replace(\"{Referer}\")", answer.Body);
        // Traced from the input: spaces become &nbsp;, & becomes &amp;, < becomes &lt;, the quotes
        // become &quot; and \r\n becomes <br />.
        const string stored = "Tea&nbsp;&amp;&nbsp;candy&nbsp;&lt;&nbsp;5&nbsp;&quot;hot&quot;<br />mandarin&nbsp;discount";
        Assert.Equal(stored, Stored());
        // The recorded ip is the loopback address the fixture sends from.
        Assert.Equal("127.0.0.1", site.Sql("select distinct ip from zenravel_user_mess where uid=4;"));
        foreach (var path in new[] { "/feedback.aspx", "/index.aspx", "/wap/feedback.aspx", "/wap/index.aspx" })
        {
            var list = site.Get("post.localhost", path).Body;
            Assert.Contains(stored, list);
            // Each list page must print the stored HTML as it is, not encoded a second time.
            foreach (var twice in new[] { "&amp;amp;", "&amp;nbsp;", "&lt;br" })
                Assert.DoesNotContain(twice, list);
        }
    }

    [Fact]
    public void EmptyMessageIsRefusedAndNotStored()
    {
        site.Sql("delete from zenravel_user_mess where uid=4;");
        Assert.Contains("alert(\"请输入内容\")", Send("").Body);
        Assert.Equal("", Stored());
    }

    [Fact]
    public void WordListedInTheSettingsIsStoredAsStars()
    {
        site.Sql("delete from zenravel_user_mess where uid=4;");
        Send("buy spam now");
        // "spam" is stored as "**", and the spaces around it as &nbsp;.
        Assert.Equal("buy&nbsp;**&nbsp;now", Stored());
    }

    /// <summary>tools.md5(text, 16): the middle 16 hex digits of the MD5.</summary>
    static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower().Substring(8, 16);

    /// <summary>The captcha cookies the action reads: named from qth8DynamicForm and the ten-minute slot,
    /// this one and the next, so that a slot that turns during the request still matches.</summary>
    static string CaptchaCookie(string value)
    {
        // Minute 37, for example, gives slot 3, so the cookies are named from md5 of "testform3"
        // and "testform4".
        int slot = DateTime.Now.Minute / 10;
        return $"{Md5("testform" + slot)[..8]}={value}; {Md5("testform" + (slot + 1))[..8]}={value}";
    }

    [Fact]
    public void CaptchaMustMatchTheOneTimeCookieWhenTheSettingAsksForIt()
    {
        // Both statements run in one sqlite3 call.
        site.Sql("delete from zenravel_user_mess where uid=4; update zenravel_webconfig set qth8s13='1';");
        try
        {
            Assert.Contains("alert(\"验证码错误\")", Send("Nocookie", validate: "AB12").Body);
            // The cookie holds the hash of "testformAB12" but the typed code differs.
            Assert.Contains("alert(\"验证码错误\")", Send("Wrongcode", cookie: CaptchaCookie(Md5("testformAB12")), validate: "CD34").Body);
            // A cookie that holds the plain code is refused: the cookie must hold the hash.
            Assert.Contains("alert(\"验证码错误\")", Send("Ownvalue", cookie: CaptchaCookie("ab12"), validate: "ab12").Body);
            // The typed "ab12" is accepted against the hash of "testformAB12", so the typed code's
            // case does not matter.
            var answer = Send("Rightcode", cookie: CaptchaCookie(Md5("testformAB12")), validate: "ab12");
            Assert.Contains("alert(\"留言成功\")", answer.Body);
            Assert.Equal("Rightcode", Stored());
            // CaptchaCookie("")[..9] is the first cookie's name plus '='. The answer must set that
            // cookie again with an expiry, so the code cannot be used twice.
            Assert.Contains(answer.Cookies, c => c.StartsWith(CaptchaCookie("")[..9]) && c.Contains("expires="));
        }
        finally
        {
            site.Sql("update zenravel_webconfig set qth8s13='0';");
        }
    }

    [Fact]
    public void MissingOrNonNumericIdDoesNothing()
    {
        site.Sql("delete from zenravel_user_mess where uid=4;");
        // Counts all members' messages, since a post with no id or a bad id would not land under
        // uid 4.
        int before = int.Parse(site.Sql("select count(*) from zenravel_user_mess;"));
        var missing = site.Post("post.localhost", "/action/index.aspx?s=feedback", new() { ["message"] = "Lost" }, Referer);
        var word = Send("Lost", id: "abc");
        // A post with no id and a post with a non-numeric id each get an empty 200 answer, with no
        // alert.
        Assert.Equal((200, ""), (missing.Status, missing.Body));
        Assert.Equal((200, ""), (word.Status, word.Body));
        Assert.Equal(before, int.Parse(site.Sql("select count(*) from zenravel_user_mess;")));
    }
}
