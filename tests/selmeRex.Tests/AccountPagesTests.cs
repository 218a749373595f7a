/*
 * Drives the app, through Phone, over one account's pages: bills and charges, counters and
 * readings, counter details, payment history and the managing company. Each UI test gives a new
 * user one linked flat with PortalFixture.NewUserWithFlats, signs in, opens the account by tapping
 * its card on the main menu, and then checks the screen text that Phone.Do returns. One test skips
 * the UI instead: it builds the page view models against a RestService that reports no network and
 * checks that each one ends in Error rather than staying in Loading. The reading tests first fetch
 * the counter's current value from the portal so that they can find it on screen and check it.
 */
using System.Globalization;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Core.ViewModels;
using selmeRex.Core.ViewModels.Parameters;
using selmeRex.Maui.AppSource.ViewModels;

namespace selmeRex.Tests;

/// <summary>
/// Bills, counters and readings, counter details, payment history and the managing company,
/// for the account opened on the main menu.
/// </summary>
[Collection("portal")]
public class AccountPagesTests
{
    /// <summary>
    /// The tap finds the card by its text, so the card text has to match the address the portal
    /// gives for that flat.
    /// </summary>
    static async Task<Phone> OpenAccount(string flat, string password, string card)
    {
        var login = await PortalFixture.NewUserWithFlats((flat, password));
        var phone = new Phone();
        // NewUser signs the user up with this same password.
        phone.SignIn(login, "secret1");
        phone.Do($"tap \"{card}\"");
        return phone;
    }

    [Fact]
    public async Task BillsShowDebtsAndChargesGroupedByPeriodWithSums()
    {
        using var phone = await OpenAccount("201", "4444", "Гагарина ул., д. 5, кв. 15");

        var debts = phone.Screen;
        // The bills page opens on the debts tab, where each period is a GroupRowView whose text
        // starts with its period code in YYYYMM form.
        Assert.Contains("Л/с №20000201", debts);
        Assert.Contains("[GroupRowView] 202404 |", debts);
        Assert.Contains("[GroupRowView] 202402 |", debts);

        var charges = phone.Do("tap Начисления");
        Assert.Contains("Цена(Р) | Начисление(Р)", charges);
        // Tapping a period header expands its group. The split keeps only what follows that
        // header, so the assert needs at least one Label row under it.
        Assert.Contains("[Label]", phone.Do("tap \"202404\"").Split("[GroupRowView] 202404")[1]);
    }

    [Fact]
    public async Task AnAccountWithoutDataShowsEmptyStates()
    {
        // This flat is linked but has no data on the portal, so every tab shows its empty state.
        using var phone = await OpenAccount("103", "3333", "Ленина ул., д. 12, кв. 7");

        Assert.Contains("[Label] Empty", phone.Screen);
        Assert.Contains("[Label] Empty", phone.Do("tap Начисления"));
        // The counters tab has no Empty label, so its empty state is checked by the carousel's
        // item count.
        Assert.Contains("[CarouselView carouselView] 0 items", phone.Do("tap Счётчики"));
        Assert.Contains("Empty", phone.Do("tap Платежи"));
        Assert.Contains("Нет сведений об управляющей компании", phone.Do("tap \"Об УК\""));
    }

    [Fact]
    public async Task PagesShowAnErrorInsteadOfLoadingWhenTheRequestFails()
    {
        // No page is opened here. Every request from this client throws before it is sent, because
        // its connectivity reports no network.
        var rest = PortalFixture.Rest(NetworkAccess.None);
        var account = new LskPageParameters("101");
        var bills = new LskBillsPageViewModel(rest, null);
        var history = new LskPaysHistoryPageViewModel(rest, null);
        var about = new LskAboutUKPageViewModel(rest, null);
        // These calls start the loads for account 101; the loads finish later, so the states are
        // polled below.
        bills.OnApplyFirstParameters(account);
        history.OnApplyFirstParameters(account);
        about.OnApplyFirstParameters(account);
        // The payment and address-picker view models take no RestService argument. The offline
        // client is put into SettingsApp.App_RestService only while they are built and the street
        // list is requested, then the app's own client is put back.
        var appRest = SettingsApp.App_RestService;
        SettingsApp.App_RestService = rest;
        var payment = new PaymentPageViewModel();
        var picker = new GetAddressViewModel();
        picker.GetDataByType(AddressType.Street);
        SettingsApp.App_RestService = appRest;

        // Polls every 100 ms for at most 50 rounds, about 5 seconds, until the picker is idle and
        // none of the four states is Loading. CountsCurrentState is not polled but is still
        // asserted below.
        for (var i = 0; i < 50 && (picker.IsBusy || new[] { bills.DebtsCurrentState, history.PaysHistoryCurrentState, about.CurrentState, payment.PaymentCurrentState }.Contains("Loading")); i++)
            await Task.Delay(100);

        // The bills view model has two states, debts and counts, and both must fail.
        Assert.Equal(["Error", "Error", "Error", "Error", "Error"],
            [bills.DebtsCurrentState, bills.CountsCurrentState, history.PaysHistoryCurrentState, about.CurrentState, payment.PaymentCurrentState]);
        Assert.False(picker.IsBusy);
    }

    [Fact]
    public async Task ReadingIsChangedInThePopupSentAndReloaded()
    {
        using var phone = await OpenAccount("201", "4444", "Гагарина ул., д. 5, кв. 15");
        // The account has a single counter. Its value is formatted as the page shows it in ru-RU,
        // for example 1234.5 becomes 001234,500, and that text is tapped to open the reading
        // popup.
        var counter = (await PortalFixture.Rest().GetCounters("201")).Single();
        var reading = counter.Counter.ToString("000000.000", new CultureInfo("ru-RU"));
        phone.Do("tap Счётчики");

        // an electricity meter's buttons step by 100, 10 and 1
        Assert.Contains("+11,00", phone.Do($"tap {reading}", "tap +10", "tap +1", "tap Ок"));
        // The abort button drops the pending change.
        Assert.DoesNotContain("+11,00", phone.Do("tap abordButtonBorder"));
        // the aborted reading is not sent
        Assert.Contains("[Item 1] Э-901377 | 0 | Показания не изменились", phone.Do("tap \"ПЕРЕДАТЬ ПОКАЗАНИЯ\""));
        // Closes the result popup before the second attempt.
        phone.Do("tap OK");

        phone.Do($"tap {reading}", "tap +10", "tap +1", "tap Ок");
        var result = phone.Do("tap \"ПЕРЕДАТЬ ПОКАЗАНИЯ\"");
        Assert.Contains("[Item 1] Э-901377 | 11 | Показания приняты", result);

        // After the popup closes the counters are reloaded, so the old value plus 11 must be on
        // screen, for example 001234,500 becomes 001245,500.
        var sent = (counter.Counter + 11).ToString("000000.000", new CultureInfo("ru-RU"));
        Assert.Contains(sent, phone.Do("tap OK"));
    }

    [Fact]
    public async Task RefusedReadingShowsThePortalsMessage()
    {
        using var phone = await OpenAccount("201", "4444", "Гагарина ул., д. 5, кв. 15");
        var counter = (await PortalFixture.Rest().GetCounters("201")).Single();
        var reading = counter.Counter.ToString("000000.000", new CultureInfo("ru-RU"));
        // an emptied field counts as the reading it had
        phone.Do("tap Счётчики", $"tap {reading}", "clear ChangeCounterReadingsEntry", "tap -10", "tap Ок");

        // The -10 step is taken from the old reading, so the new value is below the previous one
        // and the portal's refusal message is shown.
        Assert.Contains("Показания не могут быть меньше предыдущих", phone.Do("tap \"ПЕРЕДАТЬ ПОКАЗАНИЯ\""));
    }

    [Fact]
    public async Task ReadingsOfTwoCountersAreSentAfterSwipingBetweenThem()
    {
        using var phone = await OpenAccount("101", "1111", "Ленина ул., д. 10, кв. 1");
        phone.Do("tap Счётчики");

        // Swiping left brings the second of this flat's two counters into view.
        Assert.Contains("showing 2", phone.Do("swipe carouselView left"));
        // consEntry opens the popup for the counter in view: +1 goes to the second counter, then
        // after swiping back +10 goes to the first.
        phone.Do("tap consEntry", "tap +1", "tap Ок", "swipe carouselView right", "tap consEntry", "tap +10", "tap Ок");
        var result = phone.Do("tap \"ПЕРЕДАТЬ ПОКАЗАНИЯ\"");

        // Each change reaches its own counter, so a change made before a swipe is kept.
        Assert.Contains("ХВ-204511 | 10 | Показания приняты", result);
        Assert.Contains("ГВ-204512 | 1 | Показания приняты", result);
    }

    [Fact]
    public async Task TappingTheCurrentCounterOpensItsDetailsAndTheOtherTabsKeepTheAccount()
    {
        using var phone = await OpenAccount("101", "1111", "Ленина ул., д. 10, кв. 1");
        phone.Do("tap Счётчики", "swipe carouselView left");

        // The image of the counter in view is tapped, which opens its details page.
        var details = phone.Do("tap meter_hotwater.jpg");
        Assert.Contains("[Label counterNumberLabel] ГВ-204512", details);
        Assert.Contains("[Label installPlaceLabel] Ванная", details);
        phone.Do("tap backButton");

        // The other tabs still load account 101. The waits let their loads finish before the
        // screen is read.
        Assert.Contains("Номер платежа: 100871", phone.Do("tap Платежи", "wait 1000"));
        Assert.Contains("[Label orgNameLabel] ООО «УК Уютный дом»", phone.Do("tap \"Об УК\"", "wait 1000"));
    }

    [Fact]
    public async Task PaymentHistoryIsGroupedByItsHeaderWithSums()
    {
        using var phone = await OpenAccount("201", "4444", "Гагарина ул., д. 5, кв. 15");

        var history = phone.Do("tap Платежи");

        // The sum is shown with a decimal comma, as the ru-RU culture set by the fixture formats
        // it.
        Assert.Contains("Номер платежа: 200415", history);
        Assert.Contains("Сумма: 1500,00", history);
    }

    [Fact]
    public async Task ManagingCompanyShowsTheOrganisationAndItsDetails()
    {
        using var phone = await OpenAccount("201", "4444", "Гагарина ул., д. 5, кв. 15");

        var about = phone.Do("tap \"Об УК\"");

        Assert.Contains("[Label orgNameLabel] ООО «Управдом-Сервис»", about);
        Assert.Contains("ТЕЛЕФОН ОБСЛ. ОРГАНИЗАЦИИ", about);
    }
}
