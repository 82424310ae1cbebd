/*
 * Checks the desktop pages of the member reached at tea.localhost through the shared site fixture.
 * Each test fetches one page and compares the titles, text and links it renders from the seeded
 * rows. Titles are read in page order with Page.Titles, so the equality checks also fix the order,
 * which runs newest first. The show tests also require the 404 notice for an item of another
 * member or for no item.
 */
namespace Site.Tests;

/// <summary>The desktop pages of a member: home, contact, feedback, products, news and item.</summary>
[Collection("site")]
public class DesktopTests(SiteFixture site)
{
    [Fact]
    public void HomePageShowsHotItemsLatestNewsProductsAndMessages()
    {
        var page = site.Get("tea.localhost", "/index.aspx");
        // Only the text before </head> is searched, so a link to /wap/index.aspx in the body would
        // not satisfy this check.
        Assert.Contains("/wap/index.aspx", page.Body[..page.Body.IndexOf("</head>")]);
        Assert.Equal(["Product 03"], page.Titles("<ul class=\"hot\">"));
        // Four news items are shown in the news block, counting down from the newest (18).
        Assert.Equal(["News 18", "News 17", "News 16", "News 15"], page.Titles("<ul class=\"news\">"));
        // The title keeps its double spaces. Titles cannot match it, so Part is searched instead.
        Assert.Contains(">Green  tea  harvest</a>", page.Part("<ul class=\"news\">"));
        // Six products appear in the products block, 10 down to 05.
        Assert.Equal(["Product 10", "Product 09", "Product 08", "Product 07", "Product 06", "Product 05"], page.Titles("<ul class=\"products\">"));
        // Without (?s) the dot does not cross line breaks, so both messages must sit on one line,
        // with the newer "Thanks" first.
        Assert.Matches("Thanks.*Welcome", page.Part("<ul class=\"feedback\">"));
    }

    [Fact]
    public void ContactShowsOnlyTheFilledFields()
    {
        // Shown drops HTML comments, so a field the template wraps in a comment counts as absent
        // in the checks below.
        var shown = site.Get("tea.localhost", "/contact.aspx").Shown;
        Assert.Contains("Tel: 555-0100", shown);
        Assert.Contains("QQ: 12345", shown);
        Assert.Contains("Email: shop@tea-shop.test", shown);
        Assert.DoesNotContain("Mobile:", shown);
        Assert.DoesNotContain("Address:", shown);
        Assert.DoesNotContain("Hours:", shown);
    }

    [Fact]
    public void FeedbackPageListsTheMembersMessagesNewestFirstAndPostsToTheAction()
    {
        var page = site.Get("tea.localhost", "/feedback.aspx");
        // Dates print as yyyy-MM-dd. The message from 2026-11-21 must come before the one from
        // 2026-11-20.
        Assert.Matches("(?s)<p>Thanks</p><span>2026-11-21</span>.*<p>Welcome</p><span>2026-11-20</span>", page.Part("<ul class=\"feedback\">"));
        // The ampersand is HTML-encoded in the attribute. MessageTests posts id=4 for uid 4, so
        // id=1 here is this member's uid.
        Assert.Contains("action=\"/action/index.aspx?s=feedback&amp;id=1\"", page.Body);
    }

    [Fact]
    public void ProductsListsOnlyProductsFiltersBySortAndPages()
    {
        var first = site.Get("tea.localhost", "/products.aspx");
        // Desktop product lists hold eight per page, so 10 products give pages 10–03 and 02–01,
        // hence "第1/2页".
        Assert.Equal(["Product 10", "Product 09", "Product 08", "Product 07", "Product 06", "Product 05", "Product 04", "Product 03"], first.Titles("<ul class=\"list\">"));
        Assert.Contains("第1/2页", first.Body);
        // With no s in the request, the page links carry s=0.
        Assert.Contains("<a href=\"/products.aspx?s=0&p=2\">2</a>", first.Body);
        Assert.Equal(["Product 02", "Product 01"], site.Get("tea.localhost", "/products.aspx?p=2").Titles("<ul class=\"list\">"));
        var teaware = site.Get("tea.localhost", "/products.aspx?s=2");
        // Sort 2 holds the even-numbered products, five in all, so one page.
        Assert.Equal(["Product 10", "Product 08", "Product 06", "Product 04", "Product 02"], teaware.Titles("<ul class=\"list\">"));
        // The link for that single page keeps s=2. Part ends at "</div>\n" so that only the pager
        // is searched.
        Assert.Contains("<a href=\"/products.aspx?s=2&p=1\">1</a>", teaware.Part("<div class=\"pages\">", "</div>\n"));
    }

    [Fact]
    public void NewsListsOnlyNewsFiltersBySortAndPages()
    {
        var first = site.Get("tea.localhost", "/news.aspx");
        // Desktop news lists hold seven per page, so the eight news items 18–11 leave News 11
        // alone on page 2.
        Assert.Equal(["News 18", "News 17", "News 16", "News 15", "News 14", "News 13", "News 12"], first.Titles("<ul class=\"list\">"));
        Assert.Contains("第1/2页", first.Body);
        Assert.Equal(["News 11"], site.Get("tea.localhost", "/news.aspx?p=2").Titles("<ul class=\"list\">"));
        // Sort 2 holds the even-numbered news.
        Assert.Equal(["News 18", "News 16", "News 14", "News 12"], site.Get("tea.localhost", "/news.aspx?s=2").Titles("<ul class=\"list\">"));
    }

    [Fact]
    public void ShowGivesOneItemOfThisMember()
    {
        // mid is the item's id. Item 2 belongs to this member.
        var page = site.Get("tea.localhost", "/show.aspx?mid=2");
        Assert.Equal(200, page.Status);
        Assert.Contains("<h2>Product 02</h2>", page.Body);
        Assert.Contains("Teaware | 2026-10-02", page.Body);
        Assert.Contains("<div class=\"content\">Text 02</div>", page.Body);
        // The price label is read from Shown. Item 1 has no price, so its label stays hidden (see
        // the last check).
        Assert.Contains("Price: 12", page.Shown);
        // The picture URL is absolute and uses the fixture's port, which the fixture writes into
        // the seeded rows in place of {port}.
        Assert.Contains($"<img src=\"http://localhost:{site.Port}/upload/p02.jpg\"", page.Shown);
        // The second picture's placeholder must not show when that picture is not set.
        Assert.DoesNotContain("<img src=\"${pPic2}", page.Shown);
        Assert.DoesNotContain("Price:", site.Get("tea.localhost", "/show.aspx?mid=1").Shown);
    }

    /// <summary>
    /// Item 20 belongs to another member, a missing mid gives no item, and the mobile show page
    /// must behave the same way.
    /// </summary>
    [Theory]
    [InlineData("/show.aspx?mid=20")]
    [InlineData("/show.aspx")]
    [InlineData("/wap/show.aspx?mid=20")]
    public void ShowOfAnotherMembersItemOrOfNoneGives404(string path)
    {
        var page = site.Get("tea.localhost", path);
        Assert.Equal(404, page.Status);
        Assert.Contains("No member site or page was found", page.Body);
    }
}
