// Stand-in for the utility company's portal API, used by the app and the tests: data types of seed.json.
// Property names are the wire names of the portal's JSON answers, so rows are serialized as they are.
namespace selmeRex.Stubs.Portal;

internal sealed class Seed
{
    public string city { get; set; } = "";
    public string paymentTokenId { get; set; } = "";
    public int tokenLifetimeSeconds { get; set; } = 3600;
    public List<Rate> rates { get; set; } = new();
    public List<Company> companies { get; set; } = new();
    public List<User> users { get; set; } = new();
    public List<Street> streets { get; set; } = new();
}

/// <summary>Комиссия по способу оплаты: optype "1" = СБП, "2" = карта.</summary>
internal sealed class Rate
{
    public string optype { get; set; }
    public string name { get; set; }
    public string percents { get; set; }
    public string nds { get; set; } // ставка НДС в комиссии, %
}

internal sealed class Company
{
    public string id { get; set; }
    public string name { get; set; }
    public List<Info> info { get; set; } = new();
}

internal sealed class Info
{
    public string label { get; set; }
    public string value { get; set; }
}

internal sealed class User
{
    public string login { get; set; }
    public string pass { get; set; }
    public string authId { get; set; }
    public string name { get; set; } = "";
    public string email { get; set; } = "";
    public List<int> flats { get; set; } = new();
}

internal sealed class Street
{
    public int id { get; set; }
    public string name { get; set; }
    public List<House> houses { get; set; } = new();
}

internal sealed class House
{
    public int id { get; set; }
    public string name { get; set; }
    public List<Flat> flats { get; set; } = new();
}

internal sealed class Flat
{
    public int id { get; set; }
    public string name { get; set; }
    public string pass { get; set; }
    public string flsk { get; set; }
    public string companyId { get; set; }
    public List<Debt> debts { get; set; } = new();
    public List<Ext> ext { get; set; } = new();
    public List<Count> counts { get; set; } = new();
    public List<Counter> counters { get; set; } = new();
    public List<Pay> pays { get; set; } = new();
}

internal sealed class Debt
{
    public string period { get; set; }
    public string serv { get; set; }
    public string serv_name { get; set; }
    public decimal summ { get; set; }
    public decimal fine { get; set; }
}

/// <summary>Долг по внешнему договору (period "999999" в paydebt).</summary>
internal sealed class Ext
{
    public string serv { get; set; }
    public string serv_name { get; set; }
    public string org { get; set; }
    public string org_name { get; set; }
    public string dogovor { get; set; }
    public decimal summ { get; set; }
    public decimal fine { get; set; }
}

internal sealed class Count
{
    public string period { get; set; }
    public string servname { get; set; }
    public decimal price { get; set; }
    public string unit { get; set; }
    public decimal summ { get; set; }
    public decimal volume { get; set; }
}

internal sealed class Counter
{
    public string status { get; set; }
    public string serv { get; set; }
    public string counter_number { get; set; }
    public string counter_id { get; set; }
    public string install_place { get; set; }
    public string install_date { get; set; }
    public string check_date { get; set; }
    public string model_name { get; set; }
    public string sender_name { get; set; }
    public string org_name { get; set; }
    public string current_period_1 { get; set; }
    public decimal volume { get; set; }
    public decimal counter { get; set; }
    public string last_date { get; set; }
    public int type { get; set; }
    public string sort { get; set; }
    public string crc { get; set; }
    public decimal max_val { get; set; }
    public decimal min_val { get; set; }
}

/// <summary>Платёж; flsk добавляется при выдаче.</summary>
internal sealed class Pay
{
    public decimal summ { get; set; }
    public decimal fine { get; set; }
    public string pay_id { get; set; }
    public string date { get; set; }
    public int doc_id { get; set; }
    public string period { get; set; }
    public string org { get; set; }
    public string serv { get; set; }
}

/// <summary>Строка paydebt / prepay (PayDebtModel).</summary>
internal sealed record PayRow(string flsk, string period, string serv, string serv_name, string org, string org_name,
    string dogovor, string uk_name, decimal summ, decimal fine, string email);

/// <summary>Платёж, созданный mkpay.</summary>
internal sealed record Payment(string payid, Flat flat, decimal sum, decimal commission, string optype, string period,
    string ext, string email, DateTime date);
