/// <summary>
/// Класс содержит в себе константы, имеющие фиксированные значения.
/// </summary>
namespace selmeRex.Core.Helpers
{
    /// <summary>
    /// Fixed settings for the service: a base address, a payment key and, in the nested
    /// RestServices class, request address templates for each API operation. The query parameter t
    /// names the operation, while k and v carry the caller's values. The numbered placeholders are
    /// filled with string.Format. Their order differs between templates, so arguments must follow
    /// the template being used. ApiServiceURL and IdForPaymentWORegToken are writable static
    /// fields, not constants, so other code can change them at run time.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Адрес подключения к сервису.
        /// </summary>
        public static string ApiServiceURL = "https://www.utility-portal.example/portal5/";

        /// <summary>
        /// Ключ информации об оплате без регистрации.
        /// </summary>
        public static string IdForPaymentWORegToken = "YOUR_PAYMENT_TOKEN";

        /// <summary>
        /// Ссылки для работы с Api.
        /// </summary>
        public static class RestServices
        {
            // Логин и пароль передаются не в адресе, а в теле POST-запроса (операции mobauth и mobcreate).
            public const string SignInUrl = "https://www.utility-portal.example/portal5/app_hint.php";
            /// <summary>
            /// This is the same address as SignInUrl; the two requests differ only by the operation
            /// sent in the body.
            /// </summary>
            public const string SignUpUrl = "https://www.utility-portal.example/portal5/app_hint.php";

            /// <summary>
            /// The token template takes a single argument for v. The street template below takes a
            /// single argument for k.
            /// </summary>
            public const string GetTokenUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=token&v={0}";
            public const string GetStreetUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=street&k={0}";
            /// <summary>
            /// Here {0} fills v and {1} fills k. Several templates further down put k first, so
            /// arguments must be ordered per template.
            /// </summary>
            public const string GetHouseUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=house&v={0}&k={1}";
            public const string GetFlatUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=flat&v={0}&k={1}";

            /// <summary>
            /// The third argument goes into pass. string.Format inserts values as given, so a value
            /// containing &amp; or = changes the query unless it is escaped first.
            /// </summary>
            public const string AddAddressUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=mobadd&v={0}&k={1}&pass={2}";
            public const string DeleteAddressUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=mobdel&v={0}&k={1}";
            public const string GetAddressesListUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=moblist&k={0}";

            /// <summary>
            /// These five templates share one shape: {0} is v and {1} is k.
            /// </summary>
            public const string GetPaysHistoryUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=pays&v={0}&k={1}";
            public const string GetDebtUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=debt&v={0}&k={1}";
            public const string GetPayDebtUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=paydebt&v={0}&k={1}";
            public const string GetCountUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=count&v={0}&k={1}";
            public const string GetServicesUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=services&v={0}&k={1}";

            /// <summary>
            /// The order is reversed here: {0} is k and {1} is v.
            /// </summary>
            public const string GetCountersUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=counters&k={0}&v={1}";
            /// <summary>
            /// The six arguments are, in order, k, v, volume, num, crc and counterid.
            /// </summary>
            public const string SetCountersUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=setcounter&k={0}&v={1}&volume={2}&num={3}&crc={4}&counterid={5}";
            
            /// <summary>
            /// The three prepay templates differ only in whether period and ext are present. Later
            /// indexes shift to match: without period, ext is {2} and sum is {3}.
            /// </summary>
            public const string SetPrepayWithAllUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=prepay&k={0}&v={1}&period={2}&ext={3}&sum={4}";
            public const string SetPrepayWithoutPeriodUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=prepay&k={0}&v={1}&ext={2}&sum={3}";
            public const string SetPrepayWithoutExtUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=prepay&k={0}&v={1}&period={2}&sum={3}";

            /// <summary>
            /// This template follows the prepay layout and adds optype and email at the end. With
            /// all fields present, email is {6}; if period or ext is left out, email becomes {5}.
            /// </summary>
            public const string SetMKPayWithAllUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=mkpay&k={0}&v={1}&period={2}&ext={3}&sum={4}&optype={5}&email={6}";
            public const string SetMKPayWithoutPeriodUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=mkpay&k={0}&v={1}&ext={2}&sum={3}&optype={4}&email={5}";
            public const string SetMKPayWithoutExtUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=mkpay&k={0}&v={1}&period={2}&sum={3}&optype={4}&email={5}";

            /// <summary>
            /// This template uses a different script than most of the others, as do the message
            /// templates below. It takes k, v, sum and optype.
            /// </summary>
            public const string GetVpayUrl = "https://www.utility-portal.example/portal5/app_hint_test.php?t=vpay&k={0}&v={1}&sum={2}&optype={3}";

            /// <summary>
            /// {0} is k and {1} is v.
            /// </summary>
            public const string GetStatusOfPaymentUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=chksbppay&k={0}&v={1}";

            public const string GetUKInfoURL = "https://www.utility-portal.example/portal5/app_hint.php?t=info&k={0}&v={1}";

            /// <summary>
            /// {0} is v and {1} is k; p is fixed as name here and as mail in the next template.
            /// </summary>
            public const string SetUserNameUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=setuinfo&v={0}&k={1}&p=name";
            public const string SetUserEmailUrl = "https://www.utility-portal.example/portal5/app_hint.php?t=setuinfo&v={0}&k={1}&p=mail";

            /// <summary>
            /// The four message variants cover every combination of name and email being present.
            /// The text is always the last placeholder.
            /// </summary>
            public const string SetMessageWithAllDatas = "https://www.utility-portal.example/portal5/app_hint_test.php?t=message&k={0}&v={1}&name={2}&email={3}&text={4}";
            public const string SetMessageWithoutEmail = "https://www.utility-portal.example/portal5/app_hint_test.php?t=message&k={0}&v={1}&name={2}&text={3}";
            public const string SetMessageWithoutName = "https://www.utility-portal.example/portal5/app_hint_test.php?t=message&k={0}&v={1}&email={2}&text={3}";
            public const string SetMessageWithoutDatas = "https://www.utility-portal.example/portal5/app_hint_test.php?t=message&k={0}&v={1}&text={2}";

        }
    }
}
