/*
 * Rechecks list pages on data that made them fail: titles and texts with runs of spaces must show
 * whole, and a page beyond the end of a sort with no items must render an empty list.
 */
namespace Site.Tests;

/// <summary>List pages on data that made them fail: a title or text that htmlToText shortens, and a page past the end.</summary>
[Collection("site")]
public class SlipTests(SiteFixture site)
{
    [Theory]
    [InlineData("tea.localhost", "/news.aspx", ">Green  tea  harvest</a>")]
    [InlineData("tea.localhost", "/wap/news.aspx", ">Green  tea  harvest</a>", "Picked in spring on the hills")]
    [InlineData("other.localhost", "/index.aspx", "/> Hot   pot</a>", "/> Other   item</a>", "A pot of red clay by hand")]
    [InlineData("other.localhost", "/products.aspx", "/> Other   item</a>")]
    [InlineData("other.localhost", "/wap/index.aspx", "/> Hot   pot</a>", "/> Other   item</a>", "A pot of red clay by hand")]
    [InlineData("other.localhost", "/wap/products.aspx", "/> Other   item</a>", "A pot of red clay by hand")]
    public void TextThatConversionShortensBelowTheLimitIsShownWhole(string host, string path, params string[] shown)
    {
        // Each string given must appear in Shown, the body without HTML comments.
        var page = site.Get(host, path);
        Assert.Equal(200, page.Status);
        foreach (var text in shown)
            Assert.Contains(text, page.Shown);
    }

    [Theory]
    [InlineData("/products.aspx?s=3&p=2")]
    [InlineData("/news.aspx?s=3&p=2")]
    [InlineData("/wap/news.aspx?s=3&p=2")]
    public void PagePastTheEndGivesAnEmptyList(string path)
    {
        var page = site.Get("tea.localhost", path);
        Assert.Equal(200, page.Status);
        // Sort 3 has no items for this member, so page 2 has no list rows.
        Assert.DoesNotContain("<li>", page.Part("<ul class=\"list\">"));
        // With no items the page count is 0, so the counter reads page 2 of 0.
        Assert.Contains("第2/0页", page.Body);
    }
}
