// The rules that the jobs rest on, in Codes/LoadViews.cs and the pages.
using System.Text.RegularExpressions;
using _2020Election.Codes;
using _2020Election.Models;

namespace _2020Election.Tests;

[Collection("app")]
public class RuleTests(StubService stub)
{
    [Fact]
    public void FootnoteNumbersRunOnAcrossOnePageAndStartAgainOnTheNext()
    {
        using var phone = new Phone();
        phone.Send("pick English");
        string[] findings = ["[1]", "[2]", "[3]", "[4]"];

        // Findings shows markers [1] to [4]; Conclusion starts again at [1]; and showing Findings
        // again gives [1] to [4] once more, not a count carried on from earlier pages.
        Assert.Equal(findings, Markers(phone.Send("tap Findings")));
        phone.Send("menu");
        Assert.Equal(["[1]"], Markers(phone.Send("tap Conclusion")));
        phone.Send("menu");
        Assert.Equal(findings, Markers(phone.Send("tap Findings")));
    }

    /// <summary>
    /// Collects every bracketed run of digits in screen order, so "[12]" counts but "[a]" does not.
    /// </summary>
    static string[] Markers(string screen) => Regex.Matches(screen, @"\[\d+\]").Select(match => match.Value).ToArray();

    [Fact]
    public async Task AddDataTablePutsTheHeaderAboveTheBodyAndCountsColumnsByTheWidestBodyRow()
    {
        // App.Settings is static, so the value set here stays in place for later tests in the
        // collection.
        App.Settings = await Setting.LoadSettings(stub.Url);
        // The body rows have one and two cells, so the widest body row gives 2 columns. There are
        // 3 grid rows, one for the header and two for the body. The thead comes last in the list
        // yet must land in row 0, with the th in bold. Each cell's text ends in a tab.
        var table = new Content
        {
            DataTables =
            [
                new() { Id = 1, tag = "tbody" },
                new() { Id = 2, tag = "tr", Parent_id = "1" },
                new() { Id = 3, tag = "td", Parent_id = "2", Description = "a" },
                new() { Id = 4, tag = "tr", Parent_id = "1" },
                new() { Id = 5, tag = "td", Parent_id = "4", Description = "b" },
                new() { Id = 6, tag = "td", Parent_id = "4", Description = "c" },
                new() { Id = 7, tag = "thead" },
                new() { Id = 8, tag = "tr", Parent_id = "7" },
                new() { Id = 9, tag = "th", Parent_id = "8", Description = "head" },
            ]
        };
        var layout = new StackLayout();

        LoadViews.AddDataTable(table, layout);

        // The table is the layout's first child: a ScrollView that wraps the Grid.
        var grid = (Grid)((ScrollView)layout.Children[0]).Content;
        Assert.Equal(2, grid.ColumnDefinitions.Count);
        Assert.Equal(3, grid.RowDefinitions.Count);
        Assert.Equal([(0, 0, "head\t", true), (1, 0, "a\t", false), (2, 0, "b\t", false), (2, 1, "c\t", false)],
            grid.Children.Cast<Label>().Select(cell => (Grid.GetRow(cell), Grid.GetColumn(cell), cell.Text, cell.FontAttributes == FontAttributes.Bold)));
    }

    [Theory]
    [InlineData("{\"caption_position\":\"top\"}", true)]
    [InlineData("{\"caption_position\":\"bottom\"}", false)]
    [InlineData(" ", false)]
    public async Task AddImagePutsTheCaptionAboveOnlyWhenTheOptionSaysTop(string option, bool captionFirst)
    {
        App.Settings = await Setting.LoadSettings(stub.Url);
        var layout = new StackLayout();

        LoadViews.AddImage(new Content { Image = "images/chart-1.png", Caption = "chart", Option = option }, layout);

        // The layout's first child is a StackLayout holding only the image and its caption, in
        // display order.
        var shown = ((StackLayout)layout.Children[0]).Children;
        Assert.IsType<Label>(shown[captionFirst ? 0 : 1]);
        Assert.IsType<Image>(shown[captionFirst ? 1 : 0]);
    }

    [Fact]
    public void PageAndHeadingColoursComeFromTheSettings()
    {
        using var phone = new Phone();
        phone.Send("pick English");
        phone.Send("tap Introduction");

        // After the tap, Shell.Current.CurrentPage is the page that Phone made for the new route.
        var page = Shell.Current.CurrentPage;
        Assert.Equal(Color.FromArgb("#FFFFF0"), page.BackgroundColor);
        Assert.Equal(Color.FromArgb("#002E63"), page.FindByName<Label>("titleLabel").BackgroundColor);
        Assert.Equal(Color.FromArgb("#FFD700"), page.FindByName<Label>("titleLabel").TextColor);
        Assert.Equal(Color.FromArgb("#7C0A02"), page.FindByName<StackLayout>("footerStackLayout").BackgroundColor);
        Assert.Equal(Color.FromArgb("#7C0A02"), page.FindByName<Button>("nextButton").BackgroundColor);
        Assert.Equal(Color.FromArgb("#F5F5F5"), page.FindByName<Button>("nextButton").TextColor);
    }
}
