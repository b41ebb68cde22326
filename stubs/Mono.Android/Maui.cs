// Stands in for MAUI's Android platform classes in namespace Microsoft.Maui: MauiAppCompatActivity (base of
// MainActivity) and MauiApplication (base of MainApplication, the Android start).
using Android.Runtime;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    // On a device its OnCreate creates the platform window; here the host makes the Window before OnCreate.
    public class MauiAppCompatActivity : global::Android.App.Activity
    {
    }

    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        private IApplication application;

        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            IPlatformApplication.Current = this;
        }

        public IServiceProvider Services { get; protected set; }

        // Resolved on first use rather than in OnCreate, so the host can point the app at its server
        // between the two.
        public IApplication Application => application ??= (IApplication)Services.GetService(typeof(IApplication));

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            base.OnCreate();
        }
    }
}
