/*
 * Drives the main-menu side of the app for a newly signed-up user: the first address chosen with
 * the street, house and flat pickers, street search, a second address, opening an account,
 * deleting addresses, user details and sign-out, support messages, and the winter snow. Each test
 * starts from SignedInNewUser, so the user has no flats and the app opens on the first-address
 * page. Most tests then link flat 1 through AddFirstFlat. Results are checked on the screen text
 * and, where it matters, on the portal, through PortalFixture.Rest or the portal's list of
 * received messages.
 */
using System.Net.Http.Json;
using selmeRex.Core.Particle.Controls;

namespace selmeRex.Tests;

/// <summary>
/// Adding addresses, the main menu, deleting, the app menu and technical support.
/// </summary>
[Collection("portal")]
public class AddressAndMenuTests
{
    /// <summary>
    /// The fixture signs the user up with secret1, so the app signs in with the same password.
    /// </summary>
    static async Task<Phone> SignedInNewUser()
    {
        var login = await PortalFixture.NewUser(PortalFixture.Rest());
        var phone = new Phone();
        phone.SignIn(login, "secret1");
        return phone;
    }

    /// <summary>
    /// Returns the screen shown after the add button is tapped. The default flat and password are
    /// the pair the portal links.
    /// </summary>
    static string AddFirstFlat(Phone phone, string flat = "кв. 1", string password = "1111")
    {
        phone.PickFlat("Ленина ул.", "д. 10", flat);
        return phone.Do($"type passwordEntry {password}", "tap \"ДОБАВИТЬ АДРЕС\"");
    }

    [Fact]
    public async Task FirstAddressIsChosenByPickersAndOpensTheMainMenu()
    {
        using var phone = await SignedInNewUser();
        Assert.Contains("== FirstTimeAddAddressPage", phone.Screen);

        // With nothing picked, adding only shows a popup, and the popup must be closed before the
        // next tap.
        Assert.Contains("Пожалуйста, введите все необходимые данные!", phone.Do("tap \"ДОБАВИТЬ АДРЕС\""));
        phone.Do("tap Закрыть");
        phone.PickFlat("Ленина ул.", "д. 10", "кв. 1");
        Assert.Contains("[Label lblDropDown] кв. 1", phone.Screen);
        // The flat is now picked, but the password is still empty.
        Assert.Contains("Пожалуйста, введите пароль!", phone.Do("tap \"ДОБАВИТЬ АДРЕС\""));
        // a sign that would end the address's query is sent as part of the password
        Assert.Contains("Неверный пароль!", phone.Do("tap Закрыть", "type passwordEntry 1111#", "tap \"ДОБАВИТЬ АДРЕС\""));
        // With the network off the app shows the slow-connection message instead of sending. The
        // network is turned back on before the real attempt.
        Assert.Contains("Медленное подключение к Интернету", phone.Do("tap Закрыть", "net off", "type passwordEntry 1111", "tap \"ДОБАВИТЬ АДРЕС\""));
        phone.Do("net on");

        var menu = phone.Do("tap Закрыть", "type passwordEntry 1111", "tap \"ДОБАВИТЬ АДРЕС\"");
        Assert.Contains("== MainMenuPage", menu);
        Assert.Contains("Л/с №10000101", menu);
    }

    [Fact]
    public async Task StreetPickerNarrowsByPrefixAndResetShowsAll()
    {
        using var phone = await SignedInNewUser();

        // The portal has two streets, and the picker lists both.
        Assert.Contains("2 items", phone.Do("tap Улица"));
        // A lower-case prefix still matches the capitalised street name.
        var narrowed = phone.Do("type searchEntry гаг");
        Assert.Contains("Гагарина ул.", narrowed);
        Assert.DoesNotContain("Ленина ул.", narrowed);
        Assert.Contains("2 items", phone.Do("tap resetSearchButtonBorder"));
    }

    [Fact]
    public async Task SecondAddressFromTheMenuClosesThePageAndShowsBothAccounts()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);

        // This opens the add-address page over the main menu.
        phone.Do("tap addButtonBorder");
        phone.PickFlat("Ленина ул.", "д. 10", "кв. 2");
        var menu = phone.Do("type passwordEntry 2222", "tap \"ДОБАВИТЬ АДРЕС\"");

        // No modal in the screen text means the page closed itself after adding the address.
        Assert.DoesNotContain("== modal", menu);
        Assert.Contains("Л/с №10000101", menu);
        Assert.Contains("Л/с №10000102", menu);
    }

    [Fact]
    public async Task OpeningACardShowsThatAccountsPages()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);

        var bills = phone.Do("tap \"Ленина ул., д. 10, кв. 1\"");

        Assert.Contains("== LskBillsPage", bills);
        Assert.Contains("Л/с №10000101", bills);
        // Opening a card also stores that flat's id in settings.
        Assert.Equal("101", selmeRex.Core.SettingsStorage.SettingsApp.Address_FlatId);
    }

    [Fact]
    public async Task DeletingAddressesAsksFirstAndTheLastLeadsToTheFirstAddressPage()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);
        phone.Do("tap addButtonBorder");
        phone.PickFlat("Ленина ул.", "д. 10", "кв. 2");
        phone.Do("type passwordEntry 2222", "tap \"ДОБАВИТЬ АДРЕС\"");

        // Delete asks for confirmation first, and Отмена keeps the address.
        Assert.Contains("Подтвердите удаление адреса", phone.Do("tap deleteButtonBorder"));
        Assert.Contains("Л/с №10000101", phone.Do("tap Отмена"));
        // Confirming removes the first card, here account 10000101.
        var left = phone.Do("tap deleteButtonBorder", "tap Ок");
        Assert.DoesNotContain("Л/с №10000101", left);
        Assert.Contains("Л/с №10000102", left);

        // Deleting the last address leads back to the first-address page, and the portal's list is
        // empty as well.
        Assert.Contains("== FirstTimeAddAddressPage", phone.Do("tap deleteButtonBorder", "tap Ок"));
        Assert.Empty(await PortalFixture.Rest().GetAddressesList());
    }

    [Fact]
    public async Task UserDetailsAreChangedOnThePortalAndLogOutAsksToSignInAgain()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);

        var menu = phone.Do("tap menuButtonBorder", "tap userInformationButton", "type userNameEntry Пётр",
            "type userEmailEntry petr@example.com", "tap Ок");
        Assert.Contains("[Label userNameLabel] Пётр", menu);
        Assert.Contains("[Label userEmailLabel] petr@example.com", menu);
        // The new name is read back from the portal through the account list.
        Assert.Equal("Пётр", Assert.Single(await PortalFixture.Rest().GetAddressesList()).UserName);
        // Offline, the change is refused with the slow-connection message.
        Assert.Contains("Медленное подключение к Интернету", phone.Do("net off", "tap userInformationButton", "type userNameEntry Иван", "tap Ок"));
        // Closes the message, cancels the form and turns the network back on.
        phone.Do("tap Закрыть", "tap Отменить", "net on");

        Assert.Contains("== AuthPage", phone.Do("tap exitButton"));
        // A new Phone on the same settings file acts as a restart, and it must open on sign-in.
        using var restarted = new Phone(phone.SettingsFile);
        Assert.Contains("== AuthPage", restarted.Screen);
    }

    [Fact]
    public async Task SupportMessagesReachThePortalWithAndWithoutNameAndEmail()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);
        // The #, & and + signs must reach the portal unchanged. Six random hex digits make this
        // run's messages unique among all the messages the portal has collected.
        var text = "Сообщение #2 & вопрос + " + Guid.NewGuid().ToString("N")[..6];

        phone.Do("tap menuButtonBorder", "tap technicalSupportButton");
        Assert.Contains("Введите текст сообщения!", phone.Do("tap sendButton"));
        Assert.Contains("Сообщение отправлено", phone.Do("tap Закрыть", $"type messageEditor {text}-1", "type nameEntry Пётр",
            "type emailEntry petr@example.com", "tap sendButton"));
        // The second message is sent with the name and email cleared.
        phone.Do("tap Закрыть", $"type messageEditor {text}-2", "clear nameEntry", "clear emailEntry", "tap sendButton");

        using var http = new HttpClient();
        // The portal returns every message it has received as JSON, and each message is read as a
        // dictionary.
        var messages = await http.GetFromJsonAsync<List<Dictionary<string, object>>>(PortalFixture.Url + "_messages");
        Assert.Contains(messages, m => $"{m["text"]}" == $"{text}-1" && $"{m["name"]}" == "Пётр" && $"{m["email"]}" == "petr@example.com");
        // Interpolating a null gives an empty string, so IsNullOrEmpty accepts a name that arrives
        // either null or empty.
        Assert.Contains(messages, m => $"{m["text"]}" == $"{text}-2" && string.IsNullOrEmpty($"{m["name"]}"));
    }

    [Fact]
    public async Task SnowRunsOnTheMainMenuInWinterOnly()
    {
        using var phone = await SignedInNewUser();
        AddFirstFlat(phone);
        // Gives the particle control time to start.
        phone.Do("wait 1500");

        // The visual tree is walked on the UI thread, and the page must hold exactly one
        // ParticleControl.
        var particles = phone.Host.Ui.Invoke(() => Descendants(phone.Host.Window.Page).OfType<ParticleControl>().Single().Particles.Count);

        // By the test machine's clock, particles must exist in December, January and February and
        // be absent in every other month.
        Assert.Equal(DateTime.Now.Month is 12 or 1 or 2, particles > 0);
    }

    /// <summary>
    /// Yields the element and then, depth first, each of its visual children that is an Element.
    /// </summary>
    static IEnumerable<Element> Descendants(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Descendants));
}
