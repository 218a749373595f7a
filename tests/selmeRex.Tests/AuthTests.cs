/*
 * Drives the sign-in page's forms in a fresh Phone: sign-up and its duplicate check, the field
 * checks on both forms, and a sign-in that opens the main menu showing the first account's name
 * and email. A restart without remember goes back to sign-in. The policy pages are also opened and
 * closed. New random logins are used wherever the portal must not know the login yet.
 */
namespace selmeRex.Tests;

/// <summary>
/// Sign up, sign in and the policy pages, through AuthPage and its view model in the app.
/// </summary>
[Collection("portal")]
public class AuthTests
{
    /// <summary>
    /// Gives an 11-character login: 7 followed by ten digits from 1000000000 to 9999999998, since
    /// NextInt64's upper bound is exclusive.
    /// </summary>
    static string NewLogin() => "7" + Random.Shared.NextInt64(1_000_000_000, 9_999_999_999);

    [Fact]
    public void SignUpRegistersAndTheSameNumberAgainExists()
    {
        using var phone = new Phone();
        var login = NewLogin();

        var screen = phone.Do("tap showSignUpButton", $"type signUpUsernameEntry {login}", "type signUpPasswordEntry abcdef",
            "type signUpConfPasswordEntry abcdef", "tap signUpButton");
        // After registering, the page is back on the sign-in form.
        Assert.Contains("Пользователь зарегистрирован", screen);
        Assert.Contains("signInButton", screen);
        Assert.DoesNotContain("signUpButton", screen);

        // The same login sent again after closing the popup is refused as existing.
        screen = phone.Do("tap Закрыть", "tap showSignUpButton", $"type signUpUsernameEntry {login}", "type signUpPasswordEntry abcdef",
            "type signUpConfPasswordEntry abcdef", "tap signUpButton");
        Assert.Contains("Пользователь с таким логином и паролем уже существует!", screen);
    }

    [Fact]
    public void SignUpFormChecks()
    {
        using var phone = new Phone();
        phone.Do("tap showSignUpButton");

        Assert.Contains("Введите логин и пароль!", phone.Do("tap signUpButton"));
        // Each check is reached by filling just enough for the checks before it to pass; here the
        // seven-character login is too short.
        Assert.Contains("Логин должен состоять минимум из 11 символов",
            phone.Do("tap Закрыть", "type signUpUsernameEntry 7900111", "type signUpPasswordEntry abcdef", "tap signUpButton"));
        Assert.Contains("Пароль должен состоять минимум из 6 символов",
            phone.Do("tap Закрыть", $"type signUpUsernameEntry {NewLogin()}", "type signUpPasswordEntry abc", "tap signUpButton"));
        // The login typed earlier is still there, and now only the confirmation differs.
        Assert.Contains("Введите тот же пароль!",
            phone.Do("tap Закрыть", "type signUpPasswordEntry abcdef", "type signUpConfPasswordEntry abcdeg", "tap signUpButton"));
    }

    [Fact]
    public void SignInFormChecksAndWrongPassword()
    {
        using var phone = new Phone();

        Assert.Contains("Введите логин и пароль!", phone.Do("tap signInButton"));
        Assert.Contains("Логин должен состоять минимум из 11 символов",
            phone.Do("tap Закрыть", "type signInUsernameEntry 7900", "type signInPasswordEntry qwerty1", "tap signInButton"));
        Assert.Contains("Пароль должен состоять минимум из 6 символов",
            phone.Do("tap Закрыть", "type signInUsernameEntry 79001112233", "type signInPasswordEntry qw", "tap signInButton"));
        // The login is now valid, and a password of the right length but wrong value gets the
        // wrong-credentials popup.
        Assert.Contains("Неверный логин или пароль!",
            phone.Do("tap Закрыть", "type signInPasswordEntry wrong12", "tap signInButton"));
        Assert.Contains("== AuthPage", phone.Screen);
    }

    [Fact]
    public void SignInOpensTheMainMenuWithTheNameAndEmailOfTheFirstAccountAndForgetsWithoutRemember()
    {
        string settings;
        using (var phone = new Phone())
        {
            // The portal knows this user, and it has a linked flat.
            Assert.Contains("== MainMenuPage", phone.SignIn("79001112233", "qwerty1"));
            var menu = phone.Do("tap menuButtonBorder");
            Assert.Contains("[Label userNameLabel] Иван Петров", menu);
            Assert.Contains("[Label userEmailLabel] ivan.petrov@example.com", menu);
            settings = phone.SettingsFile;
        }

        // Without remember, a restart on the same settings file opens on sign-in.
        using var restarted = new Phone(settings);
        Assert.Contains("== AuthPage", restarted.Screen);
    }

    [Fact]
    public void PolicyPagesShowTheirAddressAndCloseReturns()
    {
        using var phone = new Phone();

        Assert.Contains("politics.htm", phone.Do("tap privacyPolicyButton"));
        // Closing removes the modal page.
        Assert.DoesNotContain("== modal", phone.Do("tap closeButtonBorder"));
        Assert.Contains("agreement.htm", phone.Do("tap contractOfferButton"));
        Assert.Contains("== AuthPage", phone.Do("tap closeButtonBorder"));
    }
}
