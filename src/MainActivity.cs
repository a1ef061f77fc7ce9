/*
 * Android launcher activity that hosts the MAUI app; it handles the listed configuration changes
 * itself, and single-top launch reuses a running instance.
 */
using Android.App;
using Android.Content.PM;

namespace _2020Election
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
