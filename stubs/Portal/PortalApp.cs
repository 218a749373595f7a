// Stand-in for the utility company's portal API, used by the app and the tests: the web app and its operations.
// GET /portal5/app_hint.php?t=... and /portal5/app_hint_test.php?t=..., POST JSON {"t":...} to the same paths,
// GET /portal5/pay/{payid} (billing stand-in page), GET /portal5/_messages (stored messages, for tests).
// State lives in memory, seeded from seed.json beside the assembly.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace selmeRex.Stubs.Portal;

public static class PortalApp
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>Builds the app (not started). Address from "--urls", else <see cref="DefaultUrl"/>.</summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (!args.Any(a => a.StartsWith("--urls", StringComparison.OrdinalIgnoreCase)))
            builder.WebHost.UseUrls(DefaultUrl);
        builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

        var dir = Path.GetDirectoryName(typeof(PortalApp).Assembly.Location);
        if (string.IsNullOrEmpty(dir)) dir = AppContext.BaseDirectory;
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dir, "seed.json")),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        var portal = new Portal(seed);

        var app = builder.Build();
        foreach (var file in new[] { "app_hint.php", "app_hint_test.php" })
        {
            bool test = file == "app_hint_test.php";
            app.MapGet("/portal5/" + file, (HttpContext c) =>
                portal.Handle(c, test, n => c.Request.Query.TryGetValue(n, out var v) ? v.ToString() : null));
            app.MapPost("/portal5/" + file, async (HttpContext c) =>
            {
                Dictionary<string, JsonElement> body;
                try { body = await JsonSerializer.DeserializeAsync<Dictionary<string, JsonElement>>(c.Request.Body); }
                catch (JsonException) { return Portal.Error(400, "Неверный формат запроса"); }
                return portal.Handle(c, test, n => body != null && body.TryGetValue(n, out var e)
                    ? e.ValueKind switch { JsonValueKind.String => e.GetString(), JsonValueKind.Null => null, _ => e.GetRawText() }
                    : null);
            });
        }
        app.MapGet("/portal5/pay/{payid}", (string payid) => portal.PayPage(payid));
        app.MapGet("/portal5/_messages", () => portal.Messages());
        return app;
    }
}

internal sealed class Portal
{
    static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, // кириллица и "+" без \uXXXX
    };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    readonly Seed s;
    readonly object gate = new();
    readonly Dictionary<string, (string login, DateTime expires)> tokens = new();
    readonly Dictionary<string, Payment> payments = new();
    readonly List<object> messages = new();
    int nextPayId = 500001;

    public Portal(Seed seed) => s = seed;

    public static IResult Ok(object o) => Results.Json(o, Json);
    public static IResult Error(int status, string msg) => Results.Json(new { error_code = "1", error_msg = msg }, Json, statusCode: status);
    static object Result(string code, string msg = "") => new { error_code = code, error_msg = msg };

    IEnumerable<Flat> Flats => s.streets.SelectMany(x => x.houses).SelectMany(h => h.flats);
    Flat FindFlat(string v) => string.IsNullOrEmpty(v) ? null : Flats.FirstOrDefault(f => f.id.ToString(Inv) == v || f.flsk == v);
    Company CompanyOf(Flat f) => s.companies.FirstOrDefault(c => c.id == f.companyId) ?? new Company { name = "" };
    string AddressOf(Flat f)
    {
        var street = s.streets.First(x => x.houses.Any(h => h.flats.Contains(f)));
        var house = street.houses.First(h => h.flats.Contains(f));
        return $"{street.name}, {house.name}, {f.name}";
    }
    static string Period(DateTime d) => d.ToString("yyyyMM", Inv);
    static string Money(decimal d) => d.ToString("0.00", Inv);
    static bool Dec(string v, out decimal d) =>
        decimal.TryParse((v ?? "").Trim().Replace(',', '.'), NumberStyles.Number, Inv, out d);
    static List<string> Split(string v) =>
        (v ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    static string NewId(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    /// <summary>Payable rows: the account's debts (periods, oldest first), then external contracts ("999999").</summary>
    List<PayRow> PayRows(Flat f, string email)
    {
        var c = CompanyOf(f);
        return f.debts.OrderBy(d => d.period, StringComparer.Ordinal)
            .Select(d => new PayRow(f.flsk, d.period, d.serv, d.serv_name, c.id, c.name, "", c.name, d.summ, d.fine, email))
            .Concat(f.ext.Select(e => new PayRow(f.flsk, "999999", e.serv, e.serv_name, e.org, e.org_name, e.dogovor, c.name, e.summ, e.fine, email)))
            .ToList();
    }

    public IResult Handle(HttpContext ctx, bool test, Func<string, string> q)
    {
        lock (gate)
        {
            var t = q("t");
            switch (t)
            {
                case "mobauth":
                {
                    var u = s.users.FirstOrDefault(x => x.login == q("login") && x.pass == q("pass"));
                    return Ok(u == null ? new { code = "-1", key = (string)null } : new { code = "0", key = u.authId });
                }
                case "mobcreate":
                {
                    string login = q("login"), pass = q("pass");
                    if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(pass)) return Ok(new { code = (string)null, key = (string)null });
                    if (s.users.Any(x => x.login == login)) return Ok(new { code = "-1", key = (string)null });
                    var u = new User { login = login, pass = pass, authId = "auth-" + NewId(5) };
                    s.users.Add(u);
                    return Ok(new { code = "0", key = u.authId });
                }
                case "token":
                {
                    var v = q("v");
                    string login = null;
                    if (!(test && v == s.paymentTokenId))
                    {
                        var u = s.users.FirstOrDefault(x => !string.IsNullOrEmpty(v) && x.authId == v);
                        if (u == null) return Error(403, "Неизвестный идентификатор авторизации");
                        login = u.login;
                    }
                    var token = NewId(16);
                    tokens[token] = (login, DateTime.UtcNow.AddSeconds(s.tokenLifetimeSeconds));
                    return Ok(new { token, expiresInSeconds = s.tokenLifetimeSeconds });
                }
            }

            // Все остальные операции — только с действующим токеном.
            if (!tokens.TryGetValue(q("k") ?? "", out var tk) || tk.expires < DateTime.UtcNow)
                return Error(401, "Недействительный или просроченный токен");
            var user = tk.login == null ? null : s.users.First(x => x.login == tk.login);

            switch (t)
            {
                case "street":
                    return Ok(s.streets.Select(x => new { x.id, x.name }));
                case "house":
                    return Ok(s.streets.Where(x => x.id.ToString(Inv) == q("v")).SelectMany(x => x.houses).Select(h => new { h.id, h.name }));
                case "flat":
                    return Ok(s.streets.SelectMany(x => x.houses).Where(h => h.id.ToString(Inv) == q("v")).SelectMany(h => h.flats).Select(f => new { f.id, f.name }));
                case "message":
                {
                    var text = q("text");
                    if (string.IsNullOrWhiteSpace(text)) return Ok(Result("1", "Введите текст сообщения"));
                    messages.Add(new { date = DateTime.Now.ToString("yyyyMMddHHmmss", Inv), login = user?.login, v = q("v"), name = q("name"), email = q("email"), text });
                    return Ok(Result("0", "Сообщение отправлено"));
                }
                case "vpay":
                {
                    var rate = s.rates.FirstOrDefault(r => r.optype == q("optype"));
                    if (rate == null) return Error(400, "Неизвестный способ оплаты");
                    if (!Dec(q("sum"), out var sum) || sum < 0) return Error(400, "Неверная сумма");
                    Dec(rate.percents, out var pct);
                    Dec(rate.nds, out var ndsPct);
                    var fee = Math.Round(sum * pct / 100m, 2, MidpointRounding.AwayFromZero);
                    var nds = Math.Round(fee * ndsPct / (100m + ndsPct), 2, MidpointRounding.AwayFromZero);
                    return Ok(new
                    {
                        percents = rate.percents,
                        nds = Money(nds),
                        summ = Money(fee),
                        text = $"Комиссия за оплату {rate.name}: {rate.percents}% ({Money(fee)} руб.), итого к оплате {Money(sum + fee)} руб.",
                    });
                }
                case "mobadd" or "mobdel" or "moblist" or "setuinfo" when user == null:
                    return Error(403, "Операция доступна только авторизованному пользователю");
                case "moblist":
                    return Ok(user.flats.Select(FindFlatById).Where(f => f != null).Select(f => new
                    {
                        City = s.city, Address = AddressOf(f), V = f.id.ToString(Inv), Flsk = f.flsk,
                        UkName = CompanyOf(f).name, UserName = user.name ?? "", UserEmail = user.email ?? "",
                    }));
                case "setuinfo":
                    switch (q("p"))
                    {
                        case "name": user.name = q("v") ?? ""; return Ok(Result("0"));
                        case "mail": user.email = q("v") ?? ""; return Ok(Result("0"));
                        default: return Ok(Result("1", "Неизвестный параметр"));
                    }
            }

            // Операции по лицевому счёту: v = id квартиры или номер лицевого счёта.
            if (t is not ("mobadd" or "mobdel" or "prepay" or "mkpay" or "debt" or "count" or "counters" or "pays" or "info" or "paydebt" or "setcounter"))
                return Error(400, "Неизвестная операция");
            var flat = FindFlat(q("v"));
            if (flat == null) return Error(404, "Лицевой счёт не найден");
            bool linked = user != null && user.flats.Contains(flat.id);
            switch (t)
            {
                case "mobadd":
                    if (flat.pass != q("pass")) return Ok(Result("1", "Неверный пароль"));
                    if (!linked) user.flats.Add(flat.id);
                    return Ok(Result("0"));
                case "mobdel":
                    if (!linked) return Ok(Result("1", "Лицевой счёт не привязан"));
                    user.flats.Remove(flat.id);
                    return Ok(Result("0"));
                case "prepay":
                    return Prepay(flat, user, test, q);
                case "mkpay":
                    return MkPay(ctx, flat, user, q);
                case "debt" or "count" or "counters" or "pays" or "info" or "paydebt" or "setcounter" when !linked:
                    return Error(403, "Лицевой счёт не привязан к пользователю");
                case "debt":
                    return Ok(flat.debts);
                case "count":
                    return Ok(flat.counts);
                case "counters":
                    return Ok(flat.counters);
                case "pays":
                    return Ok(flat.pays.OrderByDescending(p => p.date, StringComparer.Ordinal).Select(p => new
                    {
                        flsk = flat.flsk, p.summ, p.fine, p.pay_id, p.date, p.doc_id, p.period, p.org, p.serv,
                    }));
                case "info":
                    return Ok(CompanyOf(flat).info);
                case "paydebt":
                    return Ok(PayRows(flat, user.email ?? ""));
                default: // setcounter
                    return Ok(SetCounter(flat, q));
            }
        }
    }

    Flat FindFlatById(int id) => Flats.FirstOrDefault(f => f.id == id);

    object SetCounter(Flat flat, Func<string, string> q)
    {
        var c = flat.counters.FirstOrDefault(x => x.counter_id == q("counterid"));
        if (c == null) return Result("1", "Счётчик не найден");
        if (c.crc != q("crc")) return Result("1", "Данные счётчика устарели, обновите список счётчиков");
        if (!Dec(q("volume"), out var vol)) return Result("1", "Неверное значение показаний");
        if (vol == 0) return Result("0", "Показания не изменились");
        if (vol < 0) return Result("1", "Показания не могут быть меньше предыдущих");
        var reading = c.counter + vol;
        if (reading < c.min_val || reading > c.max_val)
            return Result("1", $"Показания вне допустимого диапазона ({c.min_val.ToString(Inv)}–{c.max_val.ToString(Inv)})");
        var now = DateTime.Now;
        c.volume = c.current_period_1 == Period(now) ? c.volume + vol : vol;
        c.current_period_1 = Period(now);
        c.counter = reading;
        c.last_date = now.ToString("dd.MM.yyyy", Inv);
        c.status = "Показания приняты " + c.last_date;
        return Result("0", "Показания приняты");
    }

    /// <summary>Распределяет сумму по выбранным строкам: периоды от старых к новым, затем внешние договоры.</summary>
    IResult Prepay(Flat flat, User user, bool test, Func<string, string> q)
    {
        if (!Dec(q("sum"), out var sum) || sum <= 0) return Error(400, "Неверная сумма");
        var rows = PayRows(flat, user?.email ?? "");
        List<string> periods = Split(q("period")), exts = Split(q("ext"));
        if (!test && (periods.Count > 0 || exts.Count > 0))
            rows = rows.Where(r => r.period == "999999"
                ? exts.Contains(r.dogovor) || exts.Contains(r.serv + "_" + r.dogovor)
                : periods.Contains(r.period)).ToList();
        var c = CompanyOf(flat);
        if (rows.Count == 0)
            return Ok(new[] { new PayRow(flat.flsk, Period(DateTime.Now), "000", "Аванс", c.id, c.name, "", c.name, sum, 0, user?.email ?? "") });

        var left = sum;
        var result = new List<PayRow>();
        foreach (var r in rows)
        {
            var part = Math.Min(left, r.summ); left -= part;
            var fine = Math.Min(left, r.fine); left -= fine;
            if (part + fine > 0) result.Add(r with { summ = part, fine = fine });
        }
        if (left > 0) result[^1] = result[^1] with { summ = result[^1].summ + left }; // переплата — в последнюю строку
        if (result.Count == 0) result.Add(rows[0] with { summ = 0, fine = 0 });
        return Ok(result);
    }

    IResult MkPay(HttpContext ctx, Flat flat, User user, Func<string, string> q)
    {
        var rate = s.rates.FirstOrDefault(r => r.optype == q("optype"));
        if (rate == null) return Error(400, "Неизвестный способ оплаты");
        if (!Dec(q("sum"), out var sum) || sum <= 0) return Error(400, "Неверная сумма");
        Dec(rate.percents, out var pct);
        var fee = Math.Round(sum * pct / 100m, 2, MidpointRounding.AwayFromZero);
        var payid = (nextPayId++).ToString(Inv);
        var now = DateTime.Now;
        var email = string.IsNullOrEmpty(q("email")) ? user?.email ?? "" : q("email");
        payments[payid] = new Payment(payid, flat, sum, fee, rate.optype, q("period") ?? "", q("ext") ?? "", email, now);
        // Платёж сразу попадает в историю: биллинг здесь — простая заглушка без подтверждения.
        flat.pays.Add(new Pay
        {
            summ = sum, fine = 0, pay_id = payid, date = now.ToString("yyyyMMddHHmmss", Inv),
            doc_id = Flats.SelectMany(f => f.pays).Select(p => p.doc_id).DefaultIfEmpty(0).Max() + 1,
            period = Period(now), org = "Мобильное приложение", serv = CompanyOf(flat).name,
        });
        return Ok(new { link = $"{ctx.Request.Scheme}://{ctx.Request.Host}/portal5/pay/{payid}", payid });
    }

    public IResult PayPage(string payid)
    {
        lock (gate)
        {
            if (!payments.TryGetValue(payid, out var p)) return Results.Text("Платёж не найден", "text/plain; charset=utf-8", statusCode: 404);
            var method = s.rates.FirstOrDefault(r => r.optype == p.optype)?.name ?? p.optype;
            var e = HtmlEncoder.Create(UnicodeRanges.All);
            var html = "<!DOCTYPE html><html lang=\"ru\"><head><meta charset=\"utf-8\"><title>Оплата</title></head><body>"
                + "<h1>Заглушка платёжной системы</h1><p>Это стенд для разработки и тестов, деньги не списываются.</p>"
                + $"<p>Платёж № {e.Encode(p.payid)} от {p.date:dd.MM.yyyy HH:mm} оплачен {e.Encode(method)}.</p>"
                + $"<p>Лицевой счёт {e.Encode(p.flat.flsk)}, {e.Encode(AddressOf(p.flat))}.</p>"
                + $"<p>Сумма: {Money(p.sum)} руб., комиссия: {Money(p.commission)} руб., итого: {Money(p.sum + p.commission)} руб.</p>"
                + (p.period != "" ? $"<p>Периоды: {e.Encode(p.period)}</p>" : "")
                + (p.ext != "" ? $"<p>Договоры: {e.Encode(p.ext)}</p>" : "")
                + (p.email != "" ? $"<p>Чек будет отправлен на {e.Encode(p.email)}</p>" : "")
                + "</body></html>";
            return Results.Text(html, "text/html; charset=utf-8");
        }
    }

    public IResult Messages()
    {
        lock (gate) return Ok(messages.ToList());
    }
}
