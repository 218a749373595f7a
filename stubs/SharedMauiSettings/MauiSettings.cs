// Stand-in for the SharedMauiSettings package (namespace AndreasReitberger.Maui): saves the static
// properties marked [MauiSetting] of a settings class to a JSON file and loads them back, so they
// survive a restart. Values of other types (services) stay in memory only.
using System.Reflection;
using System.Text.Json;
using AndreasReitberger.Maui.Attributes;

namespace AndreasReitberger.Maui
{
    public class MauiSettingsGeneric<SO>
    {
        /// <summary>
        /// The settings file: MAUI_SETTINGS_FILE, else settings.json in the user's local application data.
        /// </summary>
        public static string SettingsFile => Environment.GetEnvironmentVariable("MAUI_SETTINGS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(SO).Assembly.GetName().Name, "settings.json");

        static IEnumerable<(PropertyInfo Property, MauiSettingAttribute Setting)> Settings =>
            typeof(SO).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => (p, p.GetCustomAttribute<MauiSettingAttribute>()))
                .Where(s => s.Item2 != null);

        static bool Stored(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);

        public static void LoadSettings()
        {
            var saved = File.Exists(SettingsFile)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(SettingsFile))
                : new Dictionary<string, JsonElement>();
            foreach (var (property, setting) in Settings)
            {
                if (!Stored(property.PropertyType))
                    continue;
                var name = setting.Name ?? property.Name;
                object value = saved.TryGetValue(name, out var element)
                    ? element.Deserialize(property.PropertyType)
                    : setting.DefaultValue ?? (property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
                property.SetValue(null, Convert.ChangeType(value, property.PropertyType));
            }
        }

        public static void SaveSettings()
        {
            var values = Settings.Where(s => Stored(s.Property.PropertyType))
                .ToDictionary(s => s.Setting.Name ?? s.Property.Name, s => s.Property.GetValue(null));
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            File.WriteAllText(SettingsFile, JsonSerializer.Serialize(values));
        }
    }

    public class MauiSettings<SO> : MauiSettingsGeneric<SO>
    {
    }
}

namespace AndreasReitberger.Maui.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MauiSettingAttribute : Attribute
    {
        public string Name { get; set; }

        public object DefaultValue { get; set; }
    }
}
