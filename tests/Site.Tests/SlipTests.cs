namespace Site.Tests;

/// <summary>List pages on data that made them fail: a title that htmlToText shortens, and a page past the end.</summary>
[Collection("site")]
public class SlipTests(SiteFixture site)
{
    [Fact]
    public void TitleThatConversionShortensBelowTheLimitIsShownWhole()
    {
        var page = site.Get("tea.localhost", "/news.aspx");
        Assert.Equal(200, page.Status);
        Assert.Contains(">Green tea harvest</a>", page.Body);
    }

    [Theory]
    [InlineData("/products.aspx?s=3&p=2")]
    [InlineData("/news.aspx?s=3&p=2")]
    [InlineData("/wap/news.aspx?s=3&p=2")]
    public void PagePastTheEndGivesAnEmptyList(string path)
    {
        var page = site.Get("tea.localhost", path);
        Assert.Equal(200, page.Status);
        Assert.DoesNotContain("<li>", page.Part("<ul class=\"list\">"));
        Assert.Contains("第2/0页", page.Body);
    }
}
