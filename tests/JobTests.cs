// One test for each job, driving the app through the device stand-in with the commands a user types.
namespace _2020Election.Tests;

/// <summary>
/// The collection hands in the shared StubService, whose InitializeAsync has already started the
/// service and pointed API_URL at it before any test here makes a Phone.
/// </summary>
[Collection("app")]
public class JobTests(StubService stub)
{
    [Fact]
    public void StartShowsTheTitlePageAndGivesTheMenuHeaderItsLogoAndColours()
    {
        // The Phone constructor returns only once the app is idle, with no queued work or HTTP
        // request left, so the title page's loads are done before Show reads the screen.
        using var phone = new Phone();

        Assert.Equal("""
            //MainPage
            image: myanmar_logo.png
            **ပြည်ထောင်စုသမ္မတမြန်မာနိုင်ငံတော်**
            **ပြည်ထောင်စုရွေးကောက်ပွဲကော်မရှင်**
            **၂၀၂၀ ပြည့်နှစ် ပါတီစုံဒီမိုကရေစီအထွေထွေရွေးကောက်ပွဲတွင် ဖြစ်ပွားခဲ့သည့်**
            **မဲမသမာမှုနှင့်တရားမဲ့ပြုကျင့်မှုများအပေါ် စုံစမ်းစစ်ဆေးတွေ့ရှိချက်များ**
            picker: *Select Language | English | Myanmar
            """, phone.Show().TrimEnd());
        var shell = Shell.Current;
        // Shell.Current is the shell that this Phone made; the menu header's logo is a URI under
        // the shared service's address, while the title page itself shows the local
        // myanmar_logo.png.
        Assert.Equal(new Uri(stub.Url + "images/logo.png"), ((UriImageSource)shell.FindByName<Image>("logoImage").Source).Uri);
        Assert.Equal(Color.FromArgb("#002E63"), shell.FindByName<Border>("imageBorder").BackgroundColor);
        Assert.Equal(Color.FromArgb("#7C0A02"), shell.FindByName<Label>("footer_label").BackgroundColor);
        Assert.Equal(Color.FromArgb("#F5F5F5"), shell.FindByName<Label>("footer_label").TextColor);
    }

    // The service answers 404 under a path it doesn't have, or nothing answers at all.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithoutTheReportTheStartSaysSoAndStaysOnTheTitlePage(bool serviceDown)
    {
        // serviceDown picks a loopback port that nothing listens on; otherwise every API path
        // under none/ matches none of the service's routes, so the static file lookup finds
        // nothing and the answer is 404.
        string url = serviceDown ? StubService.NothingListens() : stub.Url + "none/";
        // A fresh start, as on a phone: nothing is loaded yet.
        App.Settings = null;
        App.Languages = null;
        // StartAt sets the bad address only while the Phone is made, so the app starts against it
        // and the variable is back at the shared address before the assertion.
        using var phone = StartAt(url);

        // Only the start of the screen is pinned: Show prints the alerts first, then the route,
        // which stays //MainPage.
        Assert.StartsWith("alert: Error: The report could not be loaded. [OK]\n//MainPage\n", phone.Show());
    }

    [Fact]
    public void ChoosingALanguageFillsTheMenuAndShowsTheContentsPage()
    {
        using var phone = new Phone();

        // Show is evaluated before Send, so it captures the screen before the pick; picking the
        // placeholder leaves the screen exactly as it was.
        Assert.Equal(phone.Show(), phone.Send("pick Select Language"));
        Assert.Equal("""
            //content_0_lang_en
            **Contents**
            • | Introduction
            • | Findings
            • | Procedures
            • | Conclusion
            """, phone.Send("pick English").TrimEnd());
        // Opened from the contents page, the menu shows the header image from the service, a
        // picker without the placeholder, the same four chapters as the contents, and the footer
        // text.
        Assert.Equal($"""
            menu
            image: {stub.Url}images/logo.png
            picker: *English | Myanmar
            • | Introduction
            • | Findings
            • | Procedures
            • | Conclusion
            Sample Vote Authority © 2024
            """, phone.Send("menu").TrimEnd());
    }

    [Fact]
    public void AChapterShowsEveryKindOfContent()
    {
        using var phone = new Phone();
        phone.Send("pick English");

        // Grid rows print their cells joined by " | ", and when a row has more than one cell,
        // later lines of its cells are indented four spaces. That is why the table and the "(a)"
        // item sit indented below "1." and "2.". The tooltips name the neighbours in the service's
        // reading order: Introduction before Findings and Procedures after it.
        Assert.Equal($"""
            //content_2_lang_en
            **Findings**
            The review looked at every station in one district. [1]
            Most stations opened on time and kept full records. [2] [3]
            Chart 1: opening times
            image: {stub.Url}images/chart-1.png
            image: {stub.Url}images/chart-2.png
            Chart 2: records checked
            **Voter lists were on display.**
            **Ballot boxes were sealed.**
            1. | Staff by station:
                **Station** | **Staff**
                North | 4
            2. | Steps after closing:
                (a) | Ballots were counted in public. [4]
            **District** | **Stations** | **Complaints**
            South | 12
            North | 9 | 1
            [Previous] tooltip: Introduction
            [Next] tooltip: Procedures
            """, phone.Send("tap Findings").TrimEnd());
    }

    [Fact]
    public async Task WhenTheServiceGoesDownAChapterOrALanguageSaysSo()
    {
        // A service of this test's own, so stopping it leaves the shared one running for the other
        // tests in the collection.
        await using var api = StubService.Own();
        await api.StartAsync();
        // Urls.First() has no trailing slash, so one is added, as StubService.InitializeAsync does
        // for the shared address.
        using var phone = StartAt(api.Urls.First() + "/");
        phone.Send("pick English");
        // The service stops after the language is chosen, so the contents and the menu are already
        // on screen but every later load fails.
        await api.StopAsync();

        Assert.StartsWith("alert: Error: The report could not be loaded. [OK]\n//content_2_lang_en\n", phone.Send("tap Findings"));
        // With the menu open, Pick finds the menu's picker, because the screen's roots are then
        // the menu rows.
        phone.Send("menu");
        Assert.StartsWith("alert: Error: The report could not be loaded. [OK]\n//content_2_lang_en\n", phone.Send("pick Myanmar"));
    }

    [Fact]
    public void AFootnoteMarkerShowsItsTextInAnAlert()
    {
        using var phone = new Phone();
        phone.Send("pick English");
        phone.Send("tap Findings");

        // Tap matches the text of a span with a tap gesture; the footnote's number becomes the
        // alert title and its text the message.
        Assert.StartsWith("alert: 3: Records were checked twice. [OK]\n//content_2_lang_en\n", phone.Send("tap [3]"));
        Assert.StartsWith("alert: 4: Observers could watch the count. [OK]\n", phone.Send("tap [4]"));
    }

    [Fact]
    public void NextAndPreviousShowTheNeighboursAndListTheSectionsOnce()
    {
        using var phone = new Phone();
        phone.Send("pick English");
        string procedures = phone.Send("tap Procedures");

        Assert.Contains("• | Counting the votes\n", procedures);
        // Next from Procedures goes to its own section, route content_4, because the reading order
        // puts each title's sections straight after it.
        Assert.StartsWith("//content_4_lang_en\n**Counting the votes**\n", phone.Send("tap Next"));
        // Coming back must give the very same screen, so returning does not add the section rows a
        // second time.
        Assert.Equal(procedures, phone.Send("tap Previous"));
    }

    [Fact]
    public void SwitchingTheLanguageInTheMenuShowsTheSameChapterInIt()
    {
        using var phone = new Phone();
        phone.Send("pick English");
        phone.Send("tap Findings");
        phone.Send("menu");

        // The route keeps chapter 2 and only the language part changes to my.
        Assert.StartsWith("//content_2_lang_my\n**တွေ့ရှိချက်များ**\nစာပိုဒ် ၁ [1]\n", phone.Send("pick Myanmar"));
        Assert.Contains("picker: English | *Myanmar\n• | နိဒါန်း\n• | တွေ့ရှိချက်များ\n", phone.Send("menu"));
        // Menu items are tapped by their title, here the Myanmar one.
        Assert.StartsWith("//content_5_lang_my\n**နိဂုံး**\n", phone.Send("tap နိဂုံး"));
    }

    // Starts the app at another address than the shared service's.
    Phone StartAt(string url)
    {
        // The finally block restores the shared address even when the Phone constructor throws.
        Environment.SetEnvironmentVariable("API_URL", url);
        try { return new Phone(); }
        finally { Environment.SetEnvironmentVariable("API_URL", stub.Url); }
    }
}
