/*
 * Shows one title's report in the chosen language, with its colours taken from App.Settings.
 * Navigating to a route such as content_{id}_lang_{lang} sets Lang and then TitleID. The TitleID
 * setter starts LoadData, which rebuilds the title list and fetches the title and its contents.
 * Assigning Title and Contents through their setters then draws the header, the previous/next
 * buttons and the content blocks. Lang must be set before TitleID, because LoadData reads it.
 */
using _2020Election.Codes;
using _2020Election.Models;

namespace _2020Election;

public partial class ContentsPage : ContentPage
{
    string title_id;
    string lang;

    Title title;
    Dictionary<string, Content> contents;
    int footnote_index;

	public string TitleID
	{
		get => title_id;
		set
		{
			title_id = value;
			App.TitleId = value;
			LoadData();
		}
	}

	public string Lang
	{
		get => lang;
		set
		{
			lang = value;
		}
	}

	internal Title Title
	{
		get => title; 
		set 
		{ 
			title = value;

			LoadTitleData();
		}
	}

	internal Dictionary<string, Content> Contents 
	{ 
		get => contents;
		set
		{
			contents = value;

			LoadContentsData();
		}
	}

	public int FootnoteIndex 
	{ 
		get => footnote_index;
		set 
		{ 
			footnote_index = value; 
		}
	}

    public ContentsPage()
	{
		InitializeComponent();

		BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["body-bg-color"].Value);
		footerStackLayout.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["footer-bg-color"].Value);
		titleLabel.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["title-bg-color"].Value);
		titleLabel.TextColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["title-font-color"].Value);
    }

	protected override async void OnNavigatedTo(NavigatedToEventArgs args)
	{
		// Example: "//content_12_lang_en" splits into ["//content", "12", "lang", "en"], giving id
		// "12" and language "en". Any other number of parts leaves the page unchanged.
		string[] loc = Shell.Current.CurrentState.Location.OriginalString.Split('_');

		if(loc.Length == 4)
		{
			Lang = loc[3];
			TitleID = loc[1];
		}
    }

    private async Task LoadData()
    {
		titleStackLayout.Children.Clear();
		// int.Parse throws if the id segment is not numeric.
		LoadViews.LoadTitles(App.Titles, int.Parse(App.TitleId), Lang, titleStackLayout);

		// Assigning through the property runs LoadTitleData, so a null result shows the language's
		// fallback text.
		Title = await Title.LoadTitle(App.api_url, TitleID, lang);
		// LoadContents lets a network error through, and nothing awaits this task, so the user is
		// told here.
		try
		{
			Contents = await Models.Content.LoadContents(App.api_url, TitleID, lang);
		}
		catch (HttpRequestException)
		{
			await DisplayAlert("Error", "The report could not be loaded.", "OK");
		}
	}
    private async Task LoadTitleData()
	{
		if(Title == null)
		{
			// Without a title, the buttons keep whatever visibility they had before.
			titleLabel.Text = App.Languages[Lang].Content;
		}
		else
		{
			titleLabel.Text = Title.Description;

			previousButton.IsVisible = true;
			// The buttons are disabled rather than hidden when no neighbouring title exists. A
			// tooltip is set only when the button is enabled, because the neighbour's Description
			// would otherwise be read from null.
			previousButton.IsEnabled = Title.PreviousTitle != null;
			previousButton.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["footer-bg-color"].Value);
			previousButton.TextColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["footer-font-color"].Value);
			if(previousButton.IsEnabled)
			{
				ToolTipProperties.SetText(previousButton, Title.PreviousTitle.Description);
			}

			nextButton.IsVisible = true;
			nextButton.IsEnabled = Title.NextTitle != null;
			nextButton.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["footer-bg-color"].Value);
			nextButton.TextColor = Microsoft.Maui.Graphics.Color.FromArgb(App.Settings["footer-font-color"].Value);
			if(nextButton.IsEnabled)
			{
				ToolTipProperties.SetText(nextButton, Title.NextTitle.Description);
			}
		}
	}

	private async Task LoadContentsData()
    {
		contentStackLayout.Children.Clear();
		// The footnote counter restarts at 1 for each render.
		FootnoteIndex = 1;

        if (Contents != null)
        {			
            // Blocks appear in the dictionary's enumeration order, and unknown types are skipped.
            // Ordered lists and tables render here only at top level (Parent_Id null or "0"). The
            // list builders receive the whole Contents map.
            foreach (Content content in Contents.Values)
            {
                if (content.Type == "p")
                {
					LoadViews.AddParagraph(this, content, contentStackLayout);
				}
				else if (content.Type == "img")
                {
					LoadViews.AddImage(content, contentStackLayout);
				}
				else if (content.Type == "ul")
				{
					LoadViews.AddUnorderedList(this, content, Contents, contentStackLayout);
				}
				else if (content.Type == "ol" && (content.Parent_Id == null || content.Parent_Id == "0"))
				{
					LoadViews.AddOrderedList(this, content, Contents, contentStackLayout);
				}
				else if (content.Type == "table" && (content.Parent_Id == null || content.Parent_Id == "0"))
                {
					LoadViews.AddDataTable(content, contentStackLayout);
				}
			}
        }
	}

	/// <summary>
	/// This only fires while the button is enabled, so PreviousTitle is non-null. The route it
	/// builds matches the four-part pattern that OnNavigatedTo parses.
	/// </summary>
	public async void OnPreviousButtonClicked(object sender, EventArgs args)
	{
		// go to previous title
		await Shell.Current.GoToAsync("//content_" + Title.PreviousTitle.Id.ToString() + "_lang_" + lang);
	}

	public async void OnNextButtonClicked(object sender, EventArgs args)
	{
		// go to next title
		await Shell.Current.GoToAsync("//content_" + Title.NextTitle.Id.ToString() + "_lang_" + lang);
    }
}
