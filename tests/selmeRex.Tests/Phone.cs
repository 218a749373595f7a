using System.Reflection;
using selmeRex.Core.Services;
using selmeRex.Stubs.Host;

namespace selmeRex.Tests;

/// <summary>
/// Starts the app as MauiProgram builds it in the host stand-in, against the portal stand-in of the
/// test run, and drives it by the host's commands.
/// </summary>
public sealed class Phone : IDisposable
{
    public PhoneHost Host { get; }
    public string SettingsFile { get; }
    public string Screen { get; private set; }

    public Phone(string settingsFile = null, NetworkAccess access = NetworkAccess.Internet, string apiUrl = null)
    {
        // A new process would start without the REST client's cached token.
        typeof(RestService).GetField("_accessToken", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        SettingsFile = settingsFile ?? Path.Combine(Path.GetTempPath(), $"selmeRex-phone-{Guid.NewGuid():N}.json");
        Environment.SetEnvironmentVariable("MAUI_SETTINGS_FILE", SettingsFile);
        Environment.SetEnvironmentVariable("SELMEREX_API_URL", apiUrl ?? PortalFixture.Url);
        Host = new PhoneHost(new PhoneHostOptions { NetworkAccess = access });
        Host.Start();
        Screen = Host.Screen();
    }

    /// <summary>Runs the commands one by one; returns the last screen.</summary>
    public string Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Screen = Host.Run(command);
            if (Screen.StartsWith("ERROR: no "))
            {
                // the app may still be switching screens after a delay of its own
                Host.Run("wait 1500");
                Screen = Host.Run(command);
            }
            Assert.False(Screen.Contains("EXCEPTION:") || Screen.StartsWith("ERROR:"), $"{command}\n{Screen}");
        }
        return Screen;
    }

    public string SignIn(string login, string password, bool remember = false)
    {
        Do($"type signInUsernameEntry {login}", $"type signInPasswordEntry {password}");
        if (remember)
            Do("tap rememberCheckBox");
        return Do("tap signInButton");
    }

    /// <summary>Picks street, house and flat in the address pickers of the add-address page.</summary>
    public string PickFlat(string street, string house, string flat) =>
        Do("tap Улица", $"tap \"{street}\"", "tap Дом", $"tap \"{house}\"", "tap Квартира", $"tap \"{flat}\"");

    public void Dispose()
    {
        Host.WaitSettled();
        Host.Dispose();
    }
}
