namespace selmeRex.Maui.AppSource;

/// <summary>
/// Ключи данных, сохраняемых в настройках устройства
/// </summary>
public static class DbConstants
{
    /// <summary>
    /// Данные плательщика (ФИО, договор, телефон)
    /// </summary>
    public const string UserData = "UserData";
}

/// <summary>
/// Чтение сохранённых в настройках устройства словарей
/// </summary>
public static class Preferences
{
    /// <summary>
    /// Словарь, сохранённый под ключом key в виде JSON, или null, если его нет
    /// </summary>
    public static Dictionary<string, string?>? GetDictionaryPreferenceByKey(string key)
    {
        var json = Microsoft.Maui.Storage.Preferences.Default.Get<string?>(key, null);
        return json is null ? null : System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string?>>(json);
    }
}
