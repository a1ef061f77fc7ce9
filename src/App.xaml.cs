namespace _2020Election
{
    public partial class App : Application
    {
        /// <summary>
        /// App-wide state shared by the shell and pages; it holds only what the last language
        /// change loaded.
        /// </summary>
        internal static Dictionary<string, Models.Setting> Settings { get; set; }
        internal static Dictionary<string, Models.Language> Languages { get; set; }
        internal static string api_url { get; private set; }
        internal static List<Models.Title> Titles { get; set; }
        internal static string TitleId { get; set; }

        public App()
		{
			InitializeComponent();

            // Base address passed to Title.LoadTitles on every language change; the API_URL
            // setting points it at another service, such as one on this machine.
            api_url = Environment.GetEnvironmentVariable("API_URL") ?? "https://api.example:8443/";

            MainPage = new AppShell();
        }
    }
}
