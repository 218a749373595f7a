/*
 * Calls the server's query-string API. Each public method builds a relative URL on app_hint.php or
 * app_hint_test.php, with t naming the operation, and the base class checks connectivity, sends
 * the request and deserializes the JSON reply. Most calls first await GetAccessToken, which keeps
 * one static token per process and fetches a new one when it is null, near expiry, or issued for
 * another auth id. A second static token serves the payment-without-registration calls. Flat,
 * street and house ids mostly come from SettingsApp rather than arguments.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using selmeRex.Core.Helpers;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.Services.Base;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Core.Services
{
    public class RestService : RestServiceBase, IRestService
    {
        /// <summary>
        /// Static, so every RestService instance in the process shares this one cached token.
        /// </summary>
        private static AccessTokenModel _accessToken;
        /// <summary>
        /// The auth id the cached token was issued for; another signed-in user needs a token of their own.
        /// </summary>
        private static string _accessTokenAuthId;
        /// <summary>
        /// Kept separately from the user token and never checked against an auth id, because it is
        /// fetched for a fixed id.
        /// </summary>
        private static AccessTokenModel _accessTokenForPaymentWOReg;
        /// <summary>
        /// Holds the last comma-joined period list. It is overwritten by SetPrepay and SetMkPay
        /// whenever their periods are non-empty.
        /// </summary>
        private string periodString;
        /// <summary>
        /// Holds the last comma-joined ext list. It is overwritten like periodString whenever exts
        /// is non-empty.
        /// </summary>
        private string extsString;

        public RestService(IConnectivity connectivity) : base(connectivity)
        {
            // Must run before any request. The base class creates its HttpClient only in
            // SetBaseURL, and every relative resource is resolved against this address.
            SetBaseURL(Constants.ApiServiceURL);
        }

        public async Task<SignResultModel> SignUp(string login, string password)
        {
            // SignUp and SignIn send the same model and differ only in Method, mobcreate here and
            // mobauth below. No token is needed.
            var data = new SignUpModel { Method = "mobcreate", Login = login, Pass = password };
            var response = await PostAsync("app_hint.php", data);            
            var result = await response.Content.ReadAsStringAsync();
            // The base PostAsync has already thrown on a non-success status or on missing
            // internet, so only a successful body is parsed here.
            return JsonConvert.DeserializeObject<SignResultModel>(result);
        }

        public async Task<SignResultModel> SignIn(string login, string password)
        {
            var data = new SignUpModel { Method = "mobauth", Login = login, Pass = password };
            var response = await PostAsync("app_hint.php", data);     
            var result = await response.Content.ReadAsStringAsync();  
            return JsonConvert.DeserializeObject<SignResultModel>(result);
        }

        #region token

        // Method used to obtain and refresh the access token
        public async Task<AccessTokenModel> GetAccessToken()
        {            
            // Check if the access token is still valid according to our definition of valid
            // and was issued for the user signed in now
            if (_accessToken is not { Expired: false } || _accessTokenAuthId != SettingsApp.Auth_AuthId)
            {
                // Get a fresh access token
                _accessTokenAuthId = SettingsApp.Auth_AuthId;
                // FetchToken reads the auth id itself, so the id stored just above matches the one
                // this token is requested for.
                _accessToken = await FetchToken().ConfigureAwait(false);
            }
            // While the token is valid and the user is unchanged, the cached instance is returned
            // and no request is made.
            return _accessToken;
        }

        /// <summary>
        /// Always makes a request and stores nothing. Only GetAccessToken caches the result.
        /// </summary>
        public async Task<AccessTokenModel> FetchToken()
        {   
            // Uses the auth id current at the moment of the call.
            var accessTokenUrl = $"app_hint.php?t=token&v={SettingsApp.Auth_AuthId}";

            // Return the results for the call to GetAsync - rest client is capable of deserializing this object
            return await GetAsync<AccessTokenModel>(accessTokenUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same caching rule as GetAccessToken, but only expiry triggers a refetch.
        /// </summary>
        public async Task<AccessTokenModel> GetAccessTokenForPaymentWOReg()
        {            
            // Check if the access token is still valid according to our definition of valid
            if (_accessTokenForPaymentWOReg is not { Expired: false })
            {
                // Get a fresh access token
                _accessTokenForPaymentWOReg = await FetchTokenForPaymentWOReg().ConfigureAwait(false);
            }
            return _accessTokenForPaymentWOReg;
        }

        public async Task<AccessTokenModel> FetchTokenForPaymentWOReg()
        {   
            // The id is a constant, so every caller gets a token for the same id from the test
            // endpoint.
            var accessTokenOAuthUrl = $"app_hint_test.php?t=token&v={Constants.IdForPaymentWORegToken}";

            // Return the results for the call to GetAsync - rest client is capable of deserializing this object
            return await GetAsync<AccessTokenModel>(accessTokenOAuthUrl).ConfigureAwait(false);
        }
        #endregion

        public async Task<ObservableCollection<AddressModel>> GetAddress(AddressType addressType)
        {
            // The street list is the default and needs only the token. The other AddressType
            // values shown replace this URL below.
            var addressUrl = $"app_hint.php?t=street&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            switch (addressType)
            {
                // Lists houses for the street id stored in settings, so that id must be saved
                // before this call.
                case AddressType.House:
                    addressUrl = $"app_hint.php?t=house&v={SettingsApp.Address_StreetId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
                    break;
                // Lists flats for the stored house id. The chain is street, then house, then flat.
                case AddressType.Flat:
                    addressUrl = $"app_hint.php?t=flat&v={SettingsApp.Address_HouseId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
                    break;
            }
            // Throws InternetConnectionException when offline and HttpRequestException on a
            // non-success status instead of returning null.
            return await GetAsync<ObservableCollection<AddressModel>>(addressUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Links the flat whose id is in Address_FlatId; the password goes in the query string,
        /// escaped.
        /// </summary>
        public async Task<ApiResultModel> AddAddress(string password)
        {
            // The flat comes from Address_FlatId, not from an argument, so the flat stored last is
            // the one sent.
            var addressUrl = $"app_hint.php?t=mobadd&v={SettingsApp.Address_FlatId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}&pass={Uri.EscapeDataString(password)}";
            return await GetAsync<ApiResultModel>(addressUrl).ConfigureAwait(false);
        }

        public async Task<ApiResultModel> DeleteAddress(string flatId)
        {
            // Unlike AddAddress, the flat id is passed in by the caller.
            var addressUrl = $"app_hint.php?t=mobdel&v={flatId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ApiResultModel>(addressUrl).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<AccountAddressModel>> GetAddressesList()
        {
            // Needs no id, only the token, to list the addresses tied to it.
            var accountUrl = $"app_hint.php?t=moblist&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ObservableCollection<AccountAddressModel>>(accountUrl).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<DebtModel>> GetDebts(string lskId)
        {
            // The debts, counts, counters, pays, info and paydebt calls all take the same account
            // id in v.
            var accountUrl = $"app_hint.php?t=debt&v={lskId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ObservableCollection<DebtModel>>(accountUrl).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<CountModel>> GetCounts(string lskId)
        {
            var accountUrl = $"app_hint.php?t=count&v={lskId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ObservableCollection<CountModel>>(accountUrl).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<CounterModel>> GetCounters(string lskId)
        {
            // Here k comes before v in the query. The other parameters match the sibling calls.
            var accountUrl = $"app_hint.php?t=counters&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={lskId}";
            return await GetAsync<ObservableCollection<CounterModel>>(accountUrl).ConfigureAwait(false);
        }

        public async Task<ApiResultModel> SetCounters(
            string volume,
            int num,
            string crc,
            string counterId)
        {
            // A decimal comma in volume becomes a dot, so "12,5" is sent as "12.5". A null volume
            // throws before any request. The flat comes from settings.
            var url = $"app_hint.php?t=setcounter&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&volume={volume.Replace(",",".")}&num={num}&crc={crc}&counterid={counterId}";
            return await GetAsync<ApiResultModel>(url).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<PayDebtModel>> SetPrepay(string sum,string [] periods = null,string [] exts = null)
        {
            // Null arrays are replaced so the Length checks below never see null.
            periods ??= [];
            exts ??= [];
            // Used when both lists are empty. The three branches below are mutually exclusive, so
            // at most one replaces this URL.
            var url = $"app_hint.php?t=prepay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&sum={sum}";
            // Aggregate throws on an empty array, so every join is guarded by a Length check. Only
            // non-empty lists are sent, comma-joined, e.g. {"a","b"} becomes "a,b"; a missing list
            // counts as empty.
            if (periods.Length == 0 && exts.Length != 0)
            {
                // Only exts is non-empty, for example {"e1","e2"}, which adds &ext=e1,e2.
                extsString = exts.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=prepay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&ext={extsString}&sum={sum}";
            }
            if (periods.Length != 0 && exts.Length == 0)
            {
                // Only periods is non-empty, so only a period parameter is added.
                periodString = periods.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=prepay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&period={periodString}&sum={sum}";
            }
            // Both lists are sent, period first, then ext, then sum.
            if (periods.Length != 0 && exts.Length != 0)
            {
                periodString = periods.Aggregate((current, next) => current + "," + next);
                extsString = exts.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=prepay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&period={periodString}&ext={extsString}&sum={sum}";
            }
            return await GetAsync<ObservableCollection<PayDebtModel>>(url).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<PayDebtModel>> SetPrepayForPaymentWOReg(string sum)
        {
            // Uses the payment-without-registration token and flat id, so no signed-in user's
            // token is involved.
            var url = $"app_hint_test.php?t=prepay&k={(await GetAccessTokenForPaymentWOReg().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatIdForPaymentWOReg}&sum={sum}";
            return await GetAsync<ObservableCollection<PayDebtModel>>(url).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<PayHistoryModel>> GetPaysHistory(string lskId)
        {
            var paysUrl = $"app_hint.php?t=pays&v={lskId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ObservableCollection<PayHistoryModel>>(paysUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a mkpay request the same way SetPrepay builds prepay, with optype and the escaped
        /// email added, and returns the payment link model from the reply.
        /// </summary>
        public async Task<PaymentLinkModel> SetMkPay(decimal? sum, string paymentType, string[] periods = null, string[] exts = null)
        {
            periods ??= [];
            exts ??= [];
            // A missing email becomes an empty string, so &email= is still sent, just empty.
            var email = Uri.EscapeDataString(SettingsApp.User_Email ?? "");
            // sum.ToString() follows the current culture, so a comma separator is turned into a
            // dot. For example, 1500,75 is sent as 1500.75. A null sum gives an empty string and
            // so an empty sum value.
            var url = $"app_hint.php?t=mkpay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&sum={sum.ToString().Replace(",", ".")}&optype={paymentType}&email={email}";
            // The branches below mirror SetPrepay's guards, so each list is joined only when it is
            // non-empty.
            if (periods.Length == 0 && exts.Length != 0)
            {
                extsString = exts.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=mkpay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&ext={extsString}&sum={sum.ToString().Replace(",", ".")}&optype={paymentType}&email={email}";
            }
            if (periods.Length != 0 && exts.Length == 0)
            {
                periodString = periods.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=mkpay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&period={periodString}&sum={sum.ToString().Replace(",",".")}&optype={paymentType}&email={email}";
            }
            if (periods.Length != 0 && exts.Length != 0)
            {
                periodString = periods.Aggregate((current, next) => current + "," + next);
                extsString = exts.Aggregate((current, next) => current + "," + next);
                url = $"app_hint.php?t=mkpay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&period={periodString}&ext={extsString}&sum={sum.ToString().Replace(",",".")}&optype={paymentType}&email={email}";
            }
            // The reply is parsed as a single object, not a list as in SetPrepay.
            return await GetAsync<PaymentLinkModel>(url).ConfigureAwait(false);
        }

        public async Task<PaymentLinkModel> SetMkPayForPaymentWOReg(decimal? sum, string paymentType)
        {
            // Sends no email and no period or ext lists. It uses the separate token and flat id on
            // app_hint.php.
            var url = $"app_hint.php?t=mkpay&k={(await GetAccessTokenForPaymentWOReg().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatIdForPaymentWOReg}&sum={sum.ToString().Replace(",", ".")}&optype={paymentType}";
            return await GetAsync<PaymentLinkModel>(url).ConfigureAwait(false);
        }

        public async Task<VpayModel> GetVpay(string summ, string optype)
        {
            // Goes to app_hint_test.php with the user token. The amount is sent exactly as passed,
            // with no comma replacement.
            var url = $"app_hint_test.php?t=vpay&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&sum={summ}&optype={optype}";
            return await GetAsync<VpayModel>(url).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<AboutUKModel>> GetUKInfo(string lskId)
        {
            // The reply is a list of label and value pairs.
            var url = $"app_hint.php?t=info&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={lskId}";
            return await GetAsync<ObservableCollection<AboutUKModel>>(url).ConfigureAwait(false);
        }

        public async Task<ObservableCollection<PayDebtModel>> GetPayDebt(string lskId)
        {
            var url = $"app_hint.php?t=paydebt&v={lskId}&k={(await GetAccessToken().ConfigureAwait(false)).Token}";
            return await GetAsync<ObservableCollection<PayDebtModel>>(url).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the name as JSON in a POST body rather than in the query string, tagged with
        /// UserInfoType "name".
        /// </summary>
        public async Task<ApiResultModel> SetUserName(string userName)
        {
            var userModel = new UserModel
            {
                Method = "setuinfo",
                UserInfo = userName,
                Token = (await GetAccessToken().ConfigureAwait(false)).Token,
                UserInfoType = "name"
            };

            // The token travels inside the JSON body, not as a k parameter.
            var httpContent = new StringContent(
            JsonConvert.SerializeObject(userModel),
            Encoding.UTF8,
            "application/json");

            // Uses an absolute URL because this client has no BaseAddress set.
            string url = Constants.ApiServiceURL + "app_hint.php";
            // This is a fresh client rather than the base one, so the base connectivity check and
            // EnsureSuccessStatusCode do not apply here.
            using var httpClient = new HttpClient();
            // A network failure still throws here. Only an HTTP status is turned into a return
            // value below.
            using var response = await httpClient.PostAsync(url, httpContent)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Only 200 counts as success, so even another 2xx status falls through to null.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var apiResult = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ApiResultModel>(apiResult);
            }

            // Callers must handle null. It stands for any non-200 status, for example 404 or 500.
            return null;
        }

        /// <summary>
        /// Same flow as SetUserName, except UserInfoType is "mail".
        /// </summary>
        public async Task<ApiResultModel> SetUserEmail(string userEmail)
        {
            var userModel = new UserModel
            {
                Method = "setuinfo",
                UserInfo = userEmail,
                Token = (await GetAccessToken().ConfigureAwait(false)).Token,
                UserInfoType = "mail"
            };

            var httpContent = new StringContent(
            JsonConvert.SerializeObject(userModel),
            Encoding.UTF8,
            "application/json");

            string url = Constants.ApiServiceURL + "app_hint.php";
            using var httpClient = new HttpClient();
            using var response = await httpClient.PostAsync(url, httpContent)
                .ConfigureAwait(continueOnCapturedContext: false);

            // As in SetUserName, any status other than 200 returns null instead of throwing.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var apiResult = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ApiResultModel>(apiResult);
            }

            return null;
        }

        public async Task<ApiResultModel> SetMessage(string message,string userName = null,string userEmail = null)
        {
            // The text, name and email go in the query string, so they are escaped.
            message = Uri.EscapeDataString(message ?? "");
            // A null name stays null so the branches below can omit it. An empty name counts as
            // present and is sent empty.
            if (userName != null) userName = Uri.EscapeDataString(userName);
            if (userEmail != null) userEmail = Uri.EscapeDataString(userEmail);
            // This matches the both-present branch. The four branches cover every null
            // combination, so one of them always replaces it.
            var url = $"app_hint_test.php?t=message&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&name={userName}&email={userEmail}&text={message}";
            // Both name and email are sent.
            if (userName != null && userEmail != null)
            {
                url = $"app_hint_test.php?t=message&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&name={userName}&email={userEmail}&text={message}";
            }
            if (userName != null && userEmail == null)
            {
                // Only the name is sent. The missing email is left out of the query rather than
                // sent empty.
                url = $"app_hint_test.php?t=message&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&name={userName}&text={message}";
            }
            if (userName == null && userEmail != null)
            {
                url = $"app_hint_test.php?t=message&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&email={userEmail}&text={message}";
            }
            if (userName == null && userEmail == null)
            {
                url = $"app_hint_test.php?t=message&k={(await GetAccessToken().ConfigureAwait(false)).Token}&v={SettingsApp.Address_FlatId}&text={message}";
            }
            // The message goes to app_hint_test.php with the user token and the flat from
            // settings.
            return await GetAsync<ApiResultModel>(url).ConfigureAwait(false);
        }
    }
}
