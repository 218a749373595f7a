// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the Essentials services a phone provides and plain
// net10.0 lacks (connectivity, display, browser, launcher, preferences, device and app info), installed into Essentials'
// static accessors by reflection (their SetCurrent/SetDefault are internal).
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace selmeRex.Stubs.Host;

/// <summary>Connectivity whose network access the host (or a test) switches at run time.</summary>
public sealed class HostConnectivity : IConnectivity
{
    NetworkAccess _access = NetworkAccess.Internet;

    public NetworkAccess NetworkAccess
    {
        get => _access;
        set
        {
            if (_access == value)
                return;
            _access = value;
            var args = new ConnectivityChangedEventArgs(value, ConnectionProfiles);
            var handler = ConnectivityChanged;
            if (handler != null)
            {
                var dispatcher = HostDispatcherProvider.Instance.Target;
                if (dispatcher != null)
                    dispatcher.Dispatch(() => handler(this, args));
                else
                    handler(this, args);
            }
        }
    }

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        _access == NetworkAccess.None ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

/// <summary>The phone's screen: 1080x2340 pixels, density 2.75, portrait.</summary>
public sealed class HostDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }

    public DisplayInfo MainDisplayInfo { get; set; } =
        new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
}

/// <summary>The browser: reports the address it was asked to open (see PhoneHost's event log: "BROWSER: url").</summary>
public sealed class HostBrowser : IBrowser
{
    public Action<string> Opened { get; set; }

    public List<string> History { get; } = new();

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        var url = uri?.OriginalString ?? "";
        lock (History) History.Add(url);
        Opened?.Invoke(url);
        return Task.FromResult(true);
    }
}

/// <summary>The launcher (tel:, mailto:, https: …): reports what it was asked to open ("LAUNCHER: uri").</summary>
public sealed class HostLauncher : ILauncher
{
    public Action<string> Opened { get; set; }

    public List<string> History { get; } = new();

    Task<bool> Open(string what)
    {
        lock (History) History.Add(what);
        Opened?.Invoke(what);
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri != null);

    public Task<bool> OpenAsync(Uri uri) => Open(uri?.OriginalString ?? "");

    public Task<bool> OpenAsync(OpenFileRequest request) => Open("file: " + request?.File?.FullPath);

    public Task<bool> TryOpenAsync(Uri uri) => Open(uri?.OriginalString ?? "");
}

/// <summary>
/// Preferences: kept in memory; also saved to a JSON file when one is given (by default next to
/// MAUI_SETTINGS_FILE: "&lt;name&gt;.preferences.json"), so they survive a restart like on a phone.
/// </summary>
public sealed class HostPreferences : IPreferences
{
    readonly ConcurrentDictionary<string, string> _values = new();
    readonly string _file;

    public HostPreferences(string file)
    {
        _file = file;
        if (_file != null && File.Exists(_file))
        {
            try
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) ?? new())
                    _values[pair.Key] = pair.Value;
            }
            catch
            {
                // an unreadable file is like an empty store
            }
        }
    }

    public static string DefaultFile()
    {
        var settings = Environment.GetEnvironmentVariable("MAUI_SETTINGS_FILE");
        return string.IsNullOrEmpty(settings) ? null : Path.ChangeExtension(settings, ".preferences.json");
    }

    static string Key(string key, string sharedName) => (sharedName ?? "") + "\u0001" + key;

    public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string sharedName = null)
    {
        _values.TryRemove(Key(key, sharedName), out _);
        Save();
    }

    public void Clear(string sharedName = null)
    {
        foreach (var key in _values.Keys.Where(k => k.StartsWith((sharedName ?? "") + "\u0001", StringComparison.Ordinal)).ToList())
            _values.TryRemove(key, out _);
        Save();
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        if (value == null)
            _values.TryRemove(Key(key, sharedName), out _);
        else
            _values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
        Save();
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        if (!_values.TryGetValue(Key(key, sharedName), out var json))
            return defaultValue;
        try { return JsonSerializer.Deserialize<T>(json); }
        catch { return defaultValue; }
    }

    void Save()
    {
        if (_file == null)
            return;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
            File.WriteAllText(_file, JsonSerializer.Serialize(_values.ToDictionary(p => p.Key, p => p.Value)));
        }
        catch
        {
            // preferences stay in memory
        }
    }
}

/// <summary>An Android phone, so OnPlatform/OnIdiom pick the phone's values.</summary>
public sealed class HostDeviceInfo : IDeviceInfo
{
    public string Model => "Host phone";
    public string Manufacturer => "Host";
    public string Name => "host-phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>The app's package information and a light system theme.</summary>
public sealed class HostAppInfo : IAppInfo
{
    public string PackageName => "selmerex.host";
    public string Name => "selmeRex";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public string BuildString => "1";
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>Installs the services into Essentials' static accessors (Connectivity.Current, Browser.Default, …).</summary>
public static class PlatformServices
{
    public static void Install(IConnectivity connectivity, IDeviceDisplay display, IBrowser browser, ILauncher launcher,
        IPreferences preferences, IDeviceInfo deviceInfo, IAppInfo appInfo)
    {
        Set(typeof(Connectivity), "SetCurrent", connectivity);
        Set(typeof(DeviceDisplay), "SetCurrent", display);
        Set(typeof(Browser), "SetDefault", browser);
        Set(typeof(Launcher), "SetDefault", launcher);
        Set(typeof(Preferences), "SetDefault", preferences);
        Set(typeof(DeviceInfo), "SetCurrent", deviceInfo);
        Set(typeof(AppInfo), "SetCurrent", appInfo);
    }

    static void Set(Type type, string method, object implementation)
    {
        var setter = type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMethodException(type.FullName, method);
        setter.Invoke(null, new[] { implementation });
    }
}
