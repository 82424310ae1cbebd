/*
 * Checks how the Host header chooses the member: a name under localhost, a bound domain, an
 * unknown name that gets the 404 notice, a member whose vip is zero, and the bare main domain,
 * which gets no member page.
 */
namespace Site.Tests;

/// <summary>The about page and the member lookup by host name that every page rests on.</summary>
[Collection("site")]
public class StartTests(SiteFixture site)
{
    [Fact]
    public void AboutPageShowsTheMembersNameAndAboutTextAfterTheNotice()
    {
        var page = site.Get("tea.localhost", "/about.aspx");
        Assert.Equal(200, page.Status);
        // Raw keeps the notice, which the fixture cuts from Body.
        Assert.StartsWith("<!DOCTYPE html PUBLIC", page.Raw);
        Assert.Contains("<h2>About Tea Shop</h2>", page.Body);
        Assert.Contains("We sell&nbsp;tea.<br />Since 1990.", page.Body);
    }

    [Fact]
    public void DomainBoundToTheMemberFindsItsSite()
    {
        Assert.Contains("<h2>About Tea Shop</h2>", site.Get("www.tea-shop.test", "/about.aspx").Body);
    }

    [Fact]
    public void UnknownMemberGets404WithTheNotFoundNotice()
    {
        var page = site.Get("nobody.localhost", "/about.aspx");
        Assert.Equal(404, page.Status);
        Assert.Contains("No member site or page was found", page.Body);
    }

    [Fact]
    public void MemberWhoseVipIsZeroGetsTheVipNotice()
    {
        var page = site.Get("closed.localhost", "/about.aspx");
        Assert.Contains("membership has lapsed", page.Body);
        // The lapsed member's name must not appear at all.
        Assert.DoesNotContain("Closed Shop", page.Body);
    }

    [Fact]
    public void MainDomainItselfGivesNoMemberPage()
    {
        var page = site.Get("localhost", "/about.aspx");
        Assert.Equal(200, page.Status);
        Assert.StartsWith("<!DOCTYPE html PUBLIC", page.Raw);
        // The main domain writes the notice and nothing after it, so Body is empty.
        Assert.Equal("", page.Body);
    }
}
