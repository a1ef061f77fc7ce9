/*
 * Rebuilds the flyout menu whenever the user picks a language: it fetches that language's titles
 * from the API, replaces every flyout entry with one page per title, then navigates to
 * App.TitleId's page. Each route joins title id and language code, so every language has its own
 * routes.
 */
using _2020Election.Models;

namespace _2020Election
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }

        private async void OnLanguagePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = false;
            Language selectedLanguage = (sender as Picker).SelectedItem as Language;
            // A null result leaves the existing menu entries untouched, and so does a network
            // error, of which the user is told.
            try
            {
                App.Titles = await Models.Title.LoadTitles(App.api_url, selectedLanguage.Code);
            }
            catch (HttpRequestException)
            {
                await DisplayAlert("Error", "The report could not be loaded.", "OK");
                return;
            }
            if (App.Titles != null)
            {
                // Clearing first drops the entries whose routes carry the previous language code.
                flyout_item.Items.Clear();
                // A hidden entry registers the id-0 route, e.g. content_0_lang_en for code en,
                // without a menu line.
                ShellContent langHeader = new()
                {
                    ContentTemplate = new DataTemplate(typeof(ContentsPage)),
                    Route = $"content_0_lang_{selectedLanguage.Code}",
                    FlyoutItemIsVisible = false
                };
                flyout_item.Items.Add(langHeader);
                foreach (Title title in App.Titles)
                {
                    ShellContent shellContent = new()
                    {
                        ContentTemplate = new DataTemplate(typeof(ContentsPage)),
                        Route = $"content_{title.Id}_lang_{selectedLanguage.Code}",
                        Title = title.Description
                    };
                    flyout_item.Items.Add(shellContent);
                    // Child titles stay routable, but only top-level ones (ParentId 0) appear in
                    // the menu.
                    if (title.ParentId != 0)
                    {
                        shellContent.FlyoutItemIsVisible = false;
                    }
                }
                // The leading // makes this an absolute route, so it resets the navigation stack.
                await Shell.Current.GoToAsync($"//content_{App.TitleId}_lang_{selectedLanguage.Code}");
            }
        }
    }
}
