/*
 * Checks paying from an account's payment tab and paying without registration. Debts are grouped
 * by period with the managing company and by contract for direct contracts. Ticking groups fills
 * the sum, and Далее opens the prepay page only within the allowed total. The host prints the link
 * it opens on a BROWSER line, and the tests fetch that link to see what sum and method the portal
 * got. Sums show in ru-RU unless SELMEREX_CULTURE says otherwise.
 */
using System.Globalization;
using selmeRex.Maui.AppSource.Converters;

namespace selmeRex.Tests;

/// <summary>
/// Paying chosen debts through the prepay page, and paying without registration.
/// </summary>
[Collection("portal")]
public class PaymentTests
{
    static async Task<Phone> PaymentTab()
    {
        var login = await PortalFixture.NewUserWithFlats(("101", "1111"));
        var phone = new Phone();
        phone.SignIn(login, "secret1");
        // The wait lets the debts load before the screen is read.
        phone.Do("tap \"Ленина ул., д. 10, кв. 1\"", "tap Оплата", "wait 1000");
        return phone;
    }

    [Fact]
    public async Task DebtsAreGroupedByPeriodAndByContractAndTickingFillsTheSum()
    {
        using var phone = await PaymentTab();

        var groups = phone.Screen;
        Assert.Contains("[Item 1] МАРТ 2024 | УК: ООО «УК Уютный дом»", groups);
        Assert.Contains("[Item 3] ООО «ГОРТЕПЛО» | Договор: ТС-1024", groups);
        Assert.Contains("[Item 4] ООО «ЧИСТЫЙ ГОРОД» | Договор: ТКО-5531", groups);

        // Ticking items 1 and 3 fills in the sum of their debts, 3403,08. Unticking item 3 leaves
        // 1572,53, so item 3's share is 1830,55.
        Assert.Contains("[Entry PayDebtSumEntry] 3403,08", phone.Do("tap \"item 1\"", "tap \"item 3\""));
        Assert.Contains("[Entry PayDebtSumEntry] 1572,53", phone.Do("tap \"item 3\""));
    }

    [Fact]
    public async Task NextNeedsATickAndATotalFrom10To15000()
    {
        using var phone = await PaymentTab();

        // Without a tick, Далее opens nothing.
        Assert.DoesNotContain("== modal", phone.Do("tap Далее"));
        phone.Do("tap \"item 1\"");
        // Text, 9 and 15001 are all refused, and 10 is accepted.
        Assert.DoesNotContain("== modal", phone.Do("type PayDebtSumEntry abc", "tap Далее"));
        Assert.DoesNotContain("== modal", phone.Do("type PayDebtSumEntry 9", "tap Далее"));
        Assert.DoesNotContain("== modal", phone.Do("type PayDebtSumEntry 15001", "tap Далее"));
        Assert.Contains("== modal PrepayPage", phone.Do("type PayDebtSumEntry 10", "tap Далее"));
    }

    [Fact]
    public async Task PrepayShowsTheDistributionCommissionAndOpensThePaymentLink()
    {
        using var phone = await PaymentTab();

        // The prepay groups split the 3403,08 total into 1572,53 for the period and 1830,55 for
        // direct contracts.
        var prepay = phone.Do("tap \"item 1\"", "tap \"item 3\"", "tap Далее");
        var ru = new System.Globalization.CultureInfo("ru-RU");
        // Amounts are formatted as ru-RU currency to match the page's symbol and separators.
        Assert.Contains($"[Group] Март 2024 | {1572.53m.ToString("c2", ru)}", prepay);
        Assert.Contains($"[Group] Услуги по прямым договорам | {1830.55m.ToString("c2", ru)}", prepay);

        Assert.Contains("Комиссия за оплату через СБП", phone.Do("tap СБП"));
        Assert.Contains("Комиссия за оплату банковской картой", phone.Do("tap \"Банковской картой\""));

        var paid = phone.Do("tap Далее");
        // The host prints the opened link on a line starting with BROWSER:, and there must be
        // exactly one such line.
        var link = paid.Split('\n').Single(line => line.StartsWith("BROWSER: "))["BROWSER: ".Length..];
        using var http = new HttpClient();
        // The payment page got the total with a dot.
        Assert.Contains("3403.08", await http.GetStringAsync(link));

        Assert.Contains("== MainMenuPage", phone.Do("back", "tap menuButtonBorder"));
    }

    [Fact]
    public async Task PayWithoutRegistrationShowsTheAccountCommissionAndOpensTheLink()
    {
        // The user has no flats, so sign-in lands on the page that offers paying without a
        // password.
        var login = await PortalFixture.NewUserWithFlats();
        using var phone = new Phone();
        phone.SignIn(login, "secret1");
        phone.Do("tap \"ОПЛАТИТЬ БЕЗ ПАРОЛЯ\"");
        phone.PickFlat("Ленина ул.", "д. 10", "кв. 1");
        Assert.Contains("лицевой счет 10000101", phone.Screen);

        // An empty sum is refused.
        Assert.Contains("Пожалуйста, введите сумму для оплаты!", phone.Do("clear sumEntry", "tap cardRadioButton", "tap paymentBorder"));
        // Paying 750,50 by card adds a commission, giving 764,01. Switching to SBP and back to
        // card shows the card total again.
        var card = phone.Do("tap Закрыть", "type sumEntry 750,50", "tap sbpRadioButton", "tap cardRadioButton");
        Assert.Contains($"СУММА К ОПЛАТЕ: {764.01m.ToString("c2", new System.Globalization.CultureInfo("ru-RU"))}", card);
        Assert.Contains("Комиссия за оплату банковской картой", card);

        var link = phone.Do("tap paymentBorder").Split('\n').Single(line => line.StartsWith("BROWSER: "))["BROWSER: ".Length..];
        using var http = new HttpClient();
        var payment = await http.GetStringAsync(link);
        // The payment page holds the typed sum without the commission, written with a dot.
        Assert.Contains("Сумма: 750.50 руб.", payment);
        Assert.Contains("банковской картой", payment);

        // a sum typed after the method was chosen is the one paid
        link = phone.Do("type sumEntry 300", "tap paymentBorder").Split('\n').Single(line => line.StartsWith("BROWSER: "))["BROWSER: ".Length..];
        // Paying 300 opens a page showing 300.00.
        Assert.Contains("Сумма: 300.00 руб.", await http.GetStringAsync(link));
    }

    [Fact]
    public async Task PayWithoutRegistrationReadsTheAmountInAPhoneWithADecimalDot()
    {
        var login = await PortalFixture.NewUserWithFlats();
        // Sets the app's culture for this phone to en-US.
        Environment.SetEnvironmentVariable("SELMEREX_CULTURE", "en-US");
        try
        {
            using var phone = new Phone();
            phone.SignIn(login, "secret1");
            phone.Do("tap \"ОПЛАТИТЬ БЕЗ ПАРОЛЯ\"");
            phone.PickFlat("Ленина ул.", "д. 10", "кв. 1");

            // 750.50 typed with a dot gives the same card total as 750,50 does in ru-RU.
            Assert.Contains("764.01", phone.Do("type sumEntry 750.50", "tap cardRadioButton"));
        }
        finally
        {
            // Clears the variable and restores the ru-RU defaults that the fixture set, so the
            // other tests in the collection see the same culture.
            Environment.SetEnvironmentVariable("SELMEREX_CULTURE", null);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("ru-RU");
        }
    }

    [Fact]
    public void PaymentGroupConvertersTakeAMissingValue()
    {
        var culture = CultureInfo.CurrentCulture;

        // Each converter gets null: three of them return an empty string and PeriodCodeConverter
        // returns null.
        Assert.Equal("", new PeriodToDogovorConverter().Convert(null, typeof(string), null, culture));
        Assert.Equal("", new PeriodToUkConverter().Convert(null, typeof(string), null, culture));
        Assert.Equal("", new ExternalPeriodCodeToStringConverter().Convert(null, typeof(string), null, culture));
        Assert.Null(new PeriodCodeConverter().Convert(null, typeof(string), null, culture));
    }
}
