/*
 * Checks the mobile pages under /wap/ for tea.localhost. Each page must show the member's heading
 * and the expected content. Every site-relative link must stay under /wap/, apart from
 * /index.aspx?pc. Mobile lists are shorter than the desktop ones, six products or five news per
 * page, and page with previous and next links that keep s and p.
 */
using System.Text.RegularExpressions;

namespace Site.Tests;

/// <summary>The mobile pages under /wap/.</summary>
[Collection("site")]
public class WapTests(SiteFixture site)
{
    [Theory]
    [InlineData("/wap/index.aspx", "Product 03")]
    [InlineData("/wap/about.aspx", "We sell&nbsp;tea.<br />Since 1990.")]
    [InlineData("/wap/contact.aspx", "Tel: <a href=\"tel:555-0100\">555-0100</a>")]
    [InlineData("/wap/feedback.aspx", "action=\"/action/?s=feedback&amp;id=1\"")]
    [InlineData("/wap/products.aspx", "Product 10")]
    [InlineData("/wap/news.aspx", "News 18")]
    [InlineData("/wap/show.aspx?mid=2", "<h2>Product 02</h2>")]
    public void EachPageShowsTheMemberWithItsLinksUnderWap(string path, string expected)
    {
        var page = site.Get("tea.localhost", path);
        Assert.Equal(200, page.Status);
        Assert.Contains("<h1>Tea Shop</h1>", page.Body);
        Assert.Contains(expected, page.Shown);
        // Links are taken from Shown, so links inside HTML comments are ignored, and only paths
        // starting with "/" are kept.
        var links = Regex.Matches(page.Shown, "href=\"(/[^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Contains("/wap/products.aspx", links);
        // A failing link is given as the assert message.
        Assert.All(links, link => Assert.True(link.StartsWith("/wap/") || link == "/index.aspx?pc", link));
    }

    [Fact]
    public void ProductsFilterBySortAndPageWithPreviousAndNext()
    {
        var first = site.Get("tea.localhost", "/wap/products.aspx");
        // Six per page, so 10 products leave 04–01 for page 2.
        Assert.Equal(["Product 10", "Product 09", "Product 08", "Product 07", "Product 06", "Product 05"], first.Titles("<ul class=\"list\">"));
        Assert.Contains("第1/2页", first.Body);
        Assert.Contains("<a href=\"/wap/products.aspx?s=0&p=2\">下一页</a>", first.Body);
        var second = site.Get("tea.localhost", "/wap/products.aspx?p=2");
        Assert.Equal(["Product 04", "Product 03", "Product 02", "Product 01"], second.Titles("<ul class=\"list\">"));
        Assert.Contains("<a href=\"/wap/products.aspx?s=0&p=1\">上一页</a>", second.Body);
        // Sort 1 holds the odd-numbered products.
        Assert.Equal(["Product 09", "Product 07", "Product 05", "Product 03", "Product 01"], site.Get("tea.localhost", "/wap/products.aspx?s=1").Titles("<ul class=\"list\">"));
    }

    [Fact]
    public void NewsFilterBySortAndPageWithPreviousAndNext()
    {
        var first = site.Get("tea.localhost", "/wap/news.aspx");
        // Five per page, so the eight news items leave 13–11 for page 2.
        Assert.Equal(["News 18", "News 17", "News 16", "News 15", "News 14"], first.Titles("<ul class=\"list\">"));
        Assert.Contains("<a href=\"/wap/news.aspx?s=0&p=2\">下一页</a>", first.Body);
        var second = site.Get("tea.localhost", "/wap/news.aspx?p=2");
        Assert.Equal(["News 13", "News 12", "News 11"], second.Titles("<ul class=\"list\">"));
        Assert.Contains("<a href=\"/wap/news.aspx?s=0&p=1\">上一页</a>", second.Body);
        // Sort 1 holds the odd-numbered news.
        Assert.Equal(["News 17", "News 15", "News 13", "News 11"], site.Get("tea.localhost", "/wap/news.aspx?s=1").Titles("<ul class=\"list\">"));
    }
}
