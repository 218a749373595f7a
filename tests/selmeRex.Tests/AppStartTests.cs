namespace selmeRex.Tests;

/// <summary>
/// J1: the first screen App picks.
/// </summary>
[Collection("portal")]
public class AppStartTests
{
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
        string settings;
        using (var phone = new Phone())
        {
            phone.SignIn("79001112233", "qwerty1", remember: true);
            settings = phone.SettingsFile;
        }

        using var restarted = new Phone(settings);

        Assert.Contains("== MainMenuPage", restarted.Screen);
        Assert.Contains("Л/с №10000101", restarted.Screen);
    }

    [Fact]
    public void RememberedSignInWithoutAFlatStartsOnTheFirstAddressPage()
    {
        string settings;
        using (var phone = new Phone())
        {
            phone.SignIn("79004445566", "123456", remember: true);
            settings = phone.SettingsFile;
        }

        using var restarted = new Phone(settings);

        Assert.True(restarted.Screen.Contains("== FirstTimeAddAddressPage"), restarted.Screen);
    }

    [Fact]
    public void NoInternetAndPortalDownShowTheErrorPage()
    {
        string settings;
        using (var phone = new Phone())
        {
            phone.SignIn("79001112233", "qwerty1", remember: true);
            settings = phone.SettingsFile;
        }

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
