/*
 * Calls the model loaders directly against the shared service, checking that an unknown language
 * or title id gives null, and that with no service LoadTitle gives null while LoadSettings throws.
 */
using _2020Election.Models;

namespace _2020Election.Tests;

[Collection("app")]
public class LoaderTests(StubService stub)
{
    [Fact]
    public async Task LoadersGiveNullForAnUnknownLanguageOrTitle()
    {
        Assert.Null(await Title.LoadTitles(stub.Url, "xx"));
        Assert.Null(await Title.LoadTitle(stub.Url, "99", "en"));
        Assert.Null(await Content.LoadContents(stub.Url, "2", "xx"));
        Assert.Null(await Content.LoadContents(stub.Url, "99", "en"));
    }

    [Fact]
    public async Task WhenNothingListensLoadTitleGivesNullAndLoadSettingsThrows()
    {
        string nothing = StubService.NothingListens();

        Assert.Null(await Title.LoadTitle(nothing, "1", "en"));
        await Assert.ThrowsAsync<HttpRequestException>(() => Setting.LoadSettings(nothing));
    }
}
