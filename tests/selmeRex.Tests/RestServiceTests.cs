/*
 * Calls RestService directly against the portal: sign-up and sign-in answers, the cached access
 * token, linking and deleting a flat, an account's data, readings, prepay distribution, commission
 * and payment links, payment without registration, user details, support messages, the offline
 * check and period names. Most tests start from SignedInWithFlat, which makes a new user, clears
 * the token and links flat 101. RestService reads the user and flat from SettingsApp, so tests set
 * those settings before calling it. The token is a private static field, reached by reflection.
 */
using System.Reflection;
using selmeRex.Core.Exceptions;
using selmeRex.Core.Models;
using selmeRex.Core.Services;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Tests;

/// <summary>
/// The REST client against the portal stand-in, tried as a new user would.
/// </summary>
[Collection("portal")]
public class RestServiceTests
{
    /// <summary>
    /// The token is cleared after NewUser so the next call fetches one for this user rather than
    /// reusing an earlier test's.
    /// </summary>
    static async Task<RestService> SignedInWithFlat(string flatId = "101", string password = "1111")
    {
        var rest = PortalFixture.Rest();
        await PortalFixture.NewUser(rest);
        ResetToken();
        SettingsApp.Address_FlatId = flatId;
        // error_code 0 means the flat was linked. A wrong password gives 1, as
        // LinksAFlatChosenByStreetHouseAndFlat shows.
        Assert.Equal("0", (await rest.AddAddress(password)).error_code);
        return rest;
    }

    static void ResetToken() => typeof(RestService).GetField("_accessToken", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);

    [Fact]
    public async Task SignUpTwiceAnswersExistsAndSignInChecksThePassword()
    {
        var rest = PortalFixture.Rest();
        var login = await PortalFixture.NewUser(rest);

        // The portal answers -1 both to a second sign-up and to a wrong password.
        Assert.Equal("-1", (await rest.SignUp(login, "secret1")).Code);
        Assert.Equal("-1", (await rest.SignIn(login, "wrong12")).Code);
        Assert.False(string.IsNullOrEmpty((await rest.SignIn(login, "secret1")).Key));
    }

    [Fact]
    public async Task TokenIsReusedUntilItExpires()
    {
        var rest = PortalFixture.Rest();
        await PortalFixture.NewUser(rest);
        ResetToken();

        var first = await rest.GetAccessToken();
        // Getting the same object back shows that the cached token is reused.
        Assert.Same(first, await rest.GetAccessToken());

        var field = typeof(RestService).GetField("_accessToken", BindingFlags.NonPublic | BindingFlags.Static)!;
        // Replacing the cached token with one that has the same text and 300 makes the next call
        // return a different token.
        field.SetValue(null, new AccessTokenModel(first.Token, 300));
        Assert.NotEqual(first.Token, (await rest.GetAccessToken()).Token);
    }

    [Fact]
    public async Task LinksAFlatChosenByStreetHouseAndFlat()
    {
        var rest = PortalFixture.Rest();
        await PortalFixture.NewUser(rest);
        ResetToken();

        // Each address level is requested after the level above it has been stored in SettingsApp.
        var street = (await rest.GetAddress(AddressType.Street)).First(a => a.name == "Ленина ул.");
        SettingsApp.Address_StreetId = street.id.ToString();
        var house = (await rest.GetAddress(AddressType.House)).First();
        SettingsApp.Address_HouseId = house.id.ToString();
        var flat = (await rest.GetAddress(AddressType.Flat)).First();
        SettingsApp.Address_FlatId = flat.id.ToString();

        Assert.Equal("1", (await rest.AddAddress("bad")).error_code);
        Assert.Equal("0", (await rest.AddAddress("1111")).error_code);
        var account = Assert.Single(await rest.GetAddressesList());
        // V holds the linked flat's id, and deleting takes that id.
        Assert.Equal(flat.id.ToString(), account.V);

        Assert.Equal("0", (await rest.DeleteAddress(account.V)).error_code);
        Assert.Empty(await rest.GetAddressesList());
    }

    [Fact]
    public async Task ReadsTheAccountsData()
    {
        var rest = await SignedInWithFlat();

        Assert.NotEmpty(await rest.GetDebts("101"));
        Assert.NotEmpty(await rest.GetCounts("101"));
        Assert.NotEmpty(await rest.GetPaysHistory("101"));
        Assert.Contains(await rest.GetUKInfo("101"), info => info.Label == "Обслуживающая организация");
        // Debts on direct contracts carry the period 999999.
        Assert.Contains(await rest.GetPayDebt("101"), debt => debt.Period == "999999");
    }

    [Fact]
    public async Task SendsAReadingWithADotDecimalAndItsCrc()
    {
        var rest = await SignedInWithFlat();
        var counter = (await rest.GetCounters("101")).First();

        // A wrong Crc is refused with 1. With the counter's own Crc, a reading written with a
        // comma is accepted.
        Assert.Equal("1", (await rest.SetCounters("1,5", 1, "bad", counter.Counter_id)).error_code);
        Assert.Equal("0", (await rest.SetCounters("1,5", 1, counter.Crc, counter.Counter_id)).error_code);
        var after = (await rest.GetCounters("101")).First(c => c.Counter_id == counter.Counter_id);
        // The stored value grew by 1.5, checked to 3 decimals.
        Assert.Equal(counter.Counter + 1.5, after.Counter, 3);
    }

    [Fact]
    public async Task PrepaySpreadsTheSumOverTheChosenPeriodsAndContracts()
    {
        var rest = await SignedInWithFlat();
        var debts = await rest.GetPayDebt("101");
        var period = debts.Last(d => d.Period != "999999").Period;
        var contract = debts.First(d => d.Period == "999999");

        // Choosing only this period puts every row in it, and the rows add up to 100 to within 2
        // decimals.
        var byPeriod = await rest.SetPrepay("100", [period], []);
        Assert.All(byPeriod, d => Assert.Equal(period, d.Period));
        Assert.Equal(100, byPeriod.Sum(d => d.Sum), 2);

        // A contract is chosen as Serv and Dogovor joined by an underscore. The large sum reaches
        // both choices.
        var both = await rest.SetPrepay("100000", [period], [contract.Serv + "_" + contract.Dogovor]);
        Assert.Contains(both, d => d.Dogovor == contract.Dogovor);
        Assert.Contains(both, d => d.Period == period);

        // without lists nothing is chosen: the oldest debts come first, whatever the last call chose
        Assert.All(await rest.SetPrepay("100"), d => Assert.NotEqual(period, d.Period));
    }

    [Fact]
    public async Task CommissionAndPaymentLink()
    {
        var rest = await SignedInWithFlat();

        // The commission sum is parsed with the invariant culture, so it is expected with a dot.
        var vpay = await rest.GetVpay("1000", "2");
        Assert.True(decimal.Parse(vpay.Summ, System.Globalization.CultureInfo.InvariantCulture) > 0);

        // The payment link carries the email from SettingsApp, and the + sign must survive,
        // checked after HTML decoding. The email is cleared afterwards.
        SettingsApp.User_Email = "petr+pay@example.com";
        var link = await rest.SetMkPay(150.75m, "1", ["202403"], []);
        Assert.False(string.IsNullOrEmpty(link.payid));
        using var http = new HttpClient();
        var page = await http.GetStringAsync(link.link);
        Assert.Contains(link.payid, page);
        // the sum is sent with a dot whatever the phone's culture
        Assert.Contains("150.75", page);
        Assert.Contains("petr+pay@example.com", System.Net.WebUtility.HtmlDecode(page));
        SettingsApp.User_Email = "";

        // Without lists, the period chosen before does not appear on the page.
        var withoutLists = await http.GetStringAsync((await rest.SetMkPay(10m, "2")).link);
        Assert.DoesNotContain("202403", withoutLists);
    }

    [Fact]
    public async Task ARequestDoesNotHoldTheCallingThreadWhileItWaits()
    {
        var rest = await SignedInWithFlat();

        // The request is not awaited yet, and its task must still be running.
        var debts = rest.GetDebts("101");

        Assert.False(debts.IsCompleted);
        Assert.NotEmpty(await debts);
    }

    [Fact]
    public async Task PaymentWithoutRegistrationNeedsNoSignedInUser()
    {
        var rest = PortalFixture.Rest();
        // The auth id and token are cleared, so this path needs neither; the flat comes from its
        // own setting.
        SettingsApp.Auth_AuthId = "";
        ResetToken();
        SettingsApp.Address_FlatIdForPaymentWOReg = "201";

        // The first row's Flsk is the account number of flat 201.
        Assert.Equal("20000201", (await rest.SetPrepayForPaymentWOReg("10")).First().Flsk);
        Assert.False(string.IsNullOrEmpty((await rest.SetMkPayForPaymentWOReg(100m, "1")).link));
    }

    [Fact]
    public async Task UserNameAndEmailAreSeenAgainInTheAccountList()
    {
        var rest = await SignedInWithFlat();

        Assert.Equal("0", (await rest.SetUserName("Пётр")).error_code);
        Assert.Equal("0", (await rest.SetUserEmail("petr@example.com")).error_code);
        var account = Assert.Single(await rest.GetAddressesList());
        Assert.Equal("Пётр", account.UserName);
        Assert.Equal("petr@example.com", account.UserEmail);
    }

    [Fact]
    public async Task SupportMessageWithAndWithoutNameAndEmail()
    {
        var rest = await SignedInWithFlat();

        Assert.Equal("0", (await rest.SetMessage("Не приходит счёт", "Пётр", "petr@example.com")).error_code);
        Assert.Equal("0", (await rest.SetMessage("Не приходит счёт")).error_code);
    }

    [Fact]
    public async Task NoInternetThrowsBeforeAnyRequest()
    {
        var rest = PortalFixture.Rest(NetworkAccess.None);

        // The connectivity reports no network, so the call throws InternetConnectionException.
        await Assert.ThrowsAsync<InternetConnectionException>(() => rest.SignIn("79001112233", "qwerty1"));
    }

    [Fact]
    public void PeriodServiceNamesMonthsAndExternalContracts()
    {
        var periods = new PeriodService();

        // Period codes are YYYYMM. 202403 becomes a month and year, 999999 becomes the external
        // label, and ConvertBack turns a month name into its two-digit number.
        Assert.Equal("Март 2024", periods.Convert("202403"));
        Assert.Equal("Внешние", periods.Convert("999999"));
        Assert.Equal("03", periods.ConvertBack("Март"));
    }
}
