/*
 * Title page that fetches settings and languages from the API and fills its own language picker
 * and the flyout's picker from them. It also styles the logo, heading border and footer on the
 * application's main page. Choosing a language here copies the choice to the flyout picker, which
 * Load stores in a field.
 */
using _2020Election.Models;
using System.Collections.ObjectModel;

namespace _2020Election
{
    public partial class MainPage : ContentPage
	{
	    /// <summary>
	    /// Set by Load once the data arrives and read by OnLanguageSelected.
	    /// </summary>
	    Picker flyout_language_picker;
		public MainPage()
		{
            // Load is async void, so it returns at its first await that has not finished and
            // InitializeComponent runs next; the picker code after the awaits needs these controls
            // to exist by then.
            Load();
            InitializeComponent();
		}
        private async void Load()
        {
            // Settings must load before the logo, border and footer lines below, which index it by
            // key. If either can't be had, the device being offline or the service failing, the user
            // is told and the title page stays without languages.
            try
            {
                App.Settings = await Setting.LoadSettings(App.api_url);
                App.Languages = await Language.LoadLanguages(App.api_url);
            }
            catch (HttpRequestException) { }
            if (App.Settings == null || App.Languages == null)
            {
                await DisplayAlert("Error", "The report could not be loaded.", "OK");
                return;
            }
            ObservableCollection<Language> languages = new ObservableCollection<Language>();
            ObservableCollection<Language> flyout_languages = new ObservableCollection<Language>();
            // Placeholder at index 0 with a null Code, which OnLanguageSelected skips; the flyout
            // list has no placeholder, so each language sits one index lower there.
            languages.Add(new Language() { Name = "Select Language" });
            foreach (Language language in App.Languages.Values)
            {
                languages.Add(language);
                flyout_languages.Add(language);
            }
            language_picker.ItemsSource = languages;
            language_picker.ItemDisplayBinding = new Binding("Name");
            language_picker.SelectedIndex = 0;

            // These controls are looked up by name on Application.Current.MainPage, not on this
            // page, so that page must define them.
            flyout_language_picker = (Application.Current.MainPage.FindByName("language_picker") as Picker);
            flyout_language_picker.ItemsSource = flyout_languages;
            flyout_language_picker.ItemDisplayBinding = new Binding("Name");

            var logoImage = Application.Current.MainPage.FindByName("logoImage") as Image;
            logoImage.Source = ImageSource.FromUri(new Uri(App.api_url + App.Settings["logo-image"].Value));
            var imageBorder = Application.Current.MainPage.FindByName("imageBorder") as Border;
            imageBorder.BackgroundColor = Color.FromArgb(App.Settings["heading-bg-color"].Value);
            var footer_label = Application.Current.MainPage.FindByName("footer_label") as Label;
            footer_label.BackgroundColor = Color.FromArgb(App.Settings["footer-bg-color"].Value);
            footer_label.TextColor = Color.FromArgb(App.Settings["footer-font-color"].Value);

            App.TitleId = "0";
        }
        public async void OnLanguageSelected(object sender, EventArgs e)
        {
            var selected_language = language_picker.SelectedItem as Language;
            if (selected_language.Code != null)
            {
                // Copied by item reference, which matches because both collections hold the same
                // Language objects.
                flyout_language_picker.SelectedItem = selected_language;
            }
        }
    }
}
