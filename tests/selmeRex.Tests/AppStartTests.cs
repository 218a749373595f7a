/*
 * Checks which page the app opens on at start by restarting it with the settings file of an
 * earlier run. Sign-in is expected for a new install, the main menu for a remembered user with a
 * linked flat, and the first-address page for one without. No network gives the error page with
 * the slow-connection message, and a portal that does not answer gives the error page with its
 * general message.
 */
namespace selmeRex.Tests;

/// <summary>
/// The first screen App picks.
/// </summary>
[Collection("portal")]
public class AppStartTests
{
    /// <summary>
    /// Signs in with "remember" on; returns the settings file the next start reads.
    /// </summary>
    static string RememberedSignIn(string login, string password)
    {
        // Disposing waits for the app to settle before the settings file is handed on.
        using var phone = new Phone();
        phone.SignIn(login, password, remember: true);
        return phone.SettingsFile;
    }

    [Fact]
    public void NewInstallShowsSignIn()
    {
        using var phone = new Phone();

        Assert.Contains("== AuthPage", phone.Screen);
        Assert.Contains("signInUsernameEntry", phone.Screen);
    }

    [Fact]
    public void RememberedSignInWithAFlatStartsOnTheMainMenu()
    {
        // This portal user already has a linked flat.
        var settings = RememberedSignIn("79001112233", "qwerty1");

        using var restarted = new Phone(settings);

        Assert.Contains("== MainMenuPage", restarted.Screen);
        Assert.Contains("Л/с №10000101", restarted.Screen);
    }

    [Fact]
    public void AFlatPickedButNotLinkedStillStartsOnTheMainMenu()
    {
        string settings;
        using (var phone = new Phone())
        {
            phone.SignIn("79001112233", "qwerty1", remember: true);
            // A flat is picked but the page is closed without adding it, so the restart still
            // shows only the one linked account.
            phone.Do("tap addButtonBorder");
            phone.PickFlat("Гагарина ул.", "д. 5", "кв. 15");
            phone.Do("tap closeButtonBorder");
            settings = phone.SettingsFile;
        }

        using var restarted = new Phone(settings);

        Assert.Contains("== MainMenuPage", restarted.Screen);
        Assert.Contains("Л/с №10000101", restarted.Screen);
    }

    [Fact]
    public void RememberedSignInWithoutAFlatStartsOnTheFirstAddressPage()
    {
        // This portal user has no linked flat.
        var settings = RememberedSignIn("79004445566", "123456");

        using var restarted = new Phone(settings);

        Assert.Contains("== FirstTimeAddAddressPage", restarted.Screen);
    }

    [Fact]
    public void NoInternetAndPortalDownShowTheErrorPage()
    {
        var settings = RememberedSignIn("79001112233", "qwerty1");

        using (var offline = new Phone(settings, NetworkAccess.None))
        {
            Assert.Contains("== ExceptionPage", offline.Screen);
            Assert.Contains("Медленное подключение к Интернету", offline.Screen);
        }

        using var portalDown = new Phone(settings, apiUrl: "http://127.0.0.1:9/portal5/");
        Assert.Contains("== ExceptionPage", portalDown.Screen);
        Assert.Contains("Что-то пошло не так", portalDown.Screen);
    }
}
