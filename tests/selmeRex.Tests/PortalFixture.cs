using System.Globalization;
using Microsoft.AspNetCore.Builder;
using selmeRex.Core.Helpers;
using selmeRex.Core.Services;
using selmeRex.Core.SettingsStorage;
using selmeRex.Stubs.Portal;

namespace selmeRex.Tests;

/// <summary>
/// Starts the portal stand-in on a free port of 127.0.0.1, points Constants.ApiServiceURL at it and
/// keeps the app's settings in a file of the test run.
/// </summary>
public sealed class PortalFixture : IAsyncLifetime
{
    WebApplication portal;

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("MAUI_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), $"selmeRex-tests-{Guid.NewGuid():N}.json"));
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        portal = PortalApp.Create(["--urls", "http://127.0.0.1:0"]);
        await portal.StartAsync();
        Constants.ApiServiceURL = Url = portal.Urls.First() + "/portal5/";
        SettingsApp.LoadSettings();
    }

    /// <summary>
    /// The portal stand-in's address for the REST client.
    /// </summary>
    public static string Url { get; private set; }

    public async Task DisposeAsync() => await portal.StopAsync();

    /// <summary>
    /// A RestService as the app builds it, with the connectivity the phone reports.
    /// </summary>
    public static RestService Rest(NetworkAccess access = NetworkAccess.Internet)
    {
        Constants.ApiServiceURL = Url;
        return new(new TestConnectivity { NetworkAccess = access });
    }

    /// <summary>
    /// A new user with the flats linked (flat id, password); returns the login (password "secret1").
    /// </summary>
    public static async Task<string> NewUserWithFlats(params (string Flat, string Password)[] flats)
    {
        var rest = Rest();
        var login = await NewUser(rest);
        foreach (var (flat, password) in flats)
        {
            SettingsApp.Address_FlatId = flat;
            await rest.AddAddress(password);
        }
        return login;
    }

    /// <summary>
    /// Signs a new user up and in and keeps the auth id as the app does.
    /// </summary>
    public static async Task<string> NewUser(RestService rest)
    {
        var login = "7" + Random.Shared.NextInt64(1_000_000_000, 9_999_999_999);
        await rest.SignUp(login, "secret1");
        SettingsApp.Auth_AuthId = (await rest.SignIn(login, "secret1")).Key;
        return login;
    }
}

[CollectionDefinition("portal")]
public class PortalCollection : ICollectionFixture<PortalFixture>
{
}

public class TestConnectivity : IConnectivity
{
    public NetworkAccess NetworkAccess { get; set; }

    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}
