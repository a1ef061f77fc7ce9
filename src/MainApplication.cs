/*
 * Android application entry point, which leaves app construction to MauiProgram.CreateMauiApp
 * through the handle constructor that the Android runtime calls.
 */
using Android.App;
using Android.Runtime;

namespace _2020Election
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
