using _2020Election.Controls;
#if ANDROID
using _2020Election.Platforms.Android;
#endif
using Microsoft.Maui.Handlers;

namespace _2020Election
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            // Registers the NamKhone font used by the Burmese text on the title page.
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("NAMKHONE_2016.TTF", "NamKhone");
                });

            // Second builder chain on the same builder, adding the Android handler for justified
            // labels.
            builder
                .UseMauiApp<App>()
                .ConfigureMauiHandlers(handlers =>
            {
#if ANDROID
                handlers.AddHandler(typeof(JustifiedLabel), typeof(JustifiedLabelHandler));
#endif
            });

            return builder.Build();
        }
    }
}
