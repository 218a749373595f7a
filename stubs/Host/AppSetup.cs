// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the only app-specific part — where the app's portal
// is (SELMEREX_API_URL, default the local portal stand-in) and how the app is built (MauiProgram.CreateMauiApp).
namespace selmeRex.Stubs.Host;

public static class HostAppSetup
{
    public const string DefaultApiUrl = "http://127.0.0.1:5080/portal5/";

    /// <summary>The portal the app talks to: SELMEREX_API_URL, else the local portal stand-in.</summary>
    public static string ApiUrl
    {
        get
        {
            var url = Environment.GetEnvironmentVariable("SELMEREX_API_URL");
            return string.IsNullOrWhiteSpace(url) ? DefaultApiUrl : url;
        }
    }

    /// <summary>Before the app is built: RestService reads the address in its constructor.</summary>
    public static void BeforeBuild() => selmeRex.Core.Helpers.Constants.ApiServiceURL = ApiUrl;

    public static MauiApp CreateMauiApp() => selmeRex.Maui.MauiProgram.CreateMauiApp();
}
