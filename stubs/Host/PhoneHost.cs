// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: PhoneHost — starts the app as a phone would (UI
// thread, platform services, Application handler, window), runs typed commands (tap, type, back, …), waits until
// the app has settled and returns the screen as text. Program.cs drives it from stdin; tests drive it directly.
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;

namespace selmeRex.Stubs.Host;

/// <summary>A command the host could not carry out (not found, disabled, bad syntax): printed as "ERROR: …".</summary>
public sealed class HostCommandException : Exception
{
    public HostCommandException(string message) : base(message) { }
}

public sealed class PhoneHostOptions
{
    /// <summary>Builds the app (default: the app's MauiProgram.CreateMauiApp, see HostAppSetup).</summary>
    public Func<MauiApp> CreateApp { get; set; }

    /// <summary>Runs before the app is built (default: points the app at the portal, see HostAppSetup).</summary>
    public Action BeforeBuild { get; set; }

    /// <summary>The network at start: Internet, or None when SELMEREX_OFFLINE=1.</summary>
    public NetworkAccess NetworkAccess { get; set; } =
        Environment.GetEnvironmentVariable("SELMEREX_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;

    /// <summary>How long the app must be quiet (no work but recurring timer ticks) to count as settled.</summary>
    public TimeSpan SettleQuiet { get; set; } = TimeSpan.FromMilliseconds(700);

    /// <summary>The longest a command waits for the app to settle.</summary>
    public TimeSpan SettleMax { get; set; } = TimeSpan.FromSeconds(15);

    /// <summary>The longest the start (building the app, first page) may block the UI thread.</summary>
    public TimeSpan StartTimeout { get; set; } = TimeSpan.FromSeconds(60);

    /// <summary>The phone's language and formats: SELMEREX_CULTURE, default ru-RU ("invariant": leave the process's).</summary>
    public string Culture { get; set; } = Environment.GetEnvironmentVariable("SELMEREX_CULTURE") ?? "ru-RU";

    /// <summary>Where Preferences are kept (default: next to MAUI_SETTINGS_FILE, else in memory only).</summary>
    public string PreferencesFile { get; set; } = HostPreferences.DefaultFile();
}

/// <summary>
/// The phone: runs the app on a UI thread of its own and shows its screen as text. One per process at a time:
/// MAUI's Application.Current, the Essentials services and the app's own statics are process-wide; dispose a
/// host before starting the next one (the next Start replaces them; the app's statics keep their values).
/// </summary>
public sealed class PhoneHost : IDisposable
{
    static readonly object StartGate = new();
    static PhoneHost _running;

    readonly PhoneHostOptions _options;
    readonly List<string> _events = new();
    readonly object _runGate = new();
    readonly HashSet<Shell> _watchedShells = new();
    Renderer _renderer;
    ScreenBuilder _screen;
    PopupSources _popups;
    VisualElement _focused;
    bool _started;

    public PhoneHost(PhoneHostOptions options = null)
    {
        _options = options ?? new PhoneHostOptions();
        Connectivity = new HostConnectivity { NetworkAccess = _options.NetworkAccess };
        Display = new HostDeviceDisplay();
        Browser = new HostBrowser { Opened = url => AddEvent("BROWSER: " + url) };
        Launcher = new HostLauncher { Opened = uri => AddEvent("LAUNCHER: " + uri) };
        Preferences = new HostPreferences(_options.PreferencesFile);
    }

    public HostConnectivity Connectivity { get; }
    public HostDeviceDisplay Display { get; }
    public HostBrowser Browser { get; }
    public HostLauncher Launcher { get; }
    public HostPreferences Preferences { get; }
    public UiThread Ui { get; private set; }
    public HttpActivity Http { get; private set; }
    public MauiApp MauiApp { get; private set; }
    public Application Application { get; private set; }
    public Window Window { get; private set; }
    public HostMauiContext Context { get; private set; }
    public Renderer Renderer => _renderer;

    /// <summary>The phone's network: Internet or None (ConnectivityChanged is raised on the UI thread).</summary>
    public NetworkAccess NetworkAccess
    {
        get => Connectivity.NetworkAccess;
        set => Connectivity.NetworkAccess = value;
    }

    /// <summary>Set by the "quit" command.</summary>
    public bool QuitRequested { get; private set; }

    /// <summary>
    /// Starts the phone and the app: platform services, UI thread and dispatcher, the app built and attached to
    /// its handler, its window created, then waits until it has settled. Exceptions of the app are in the events.
    /// </summary>
    public void Start()
    {
        if (_started)
            throw new InvalidOperationException("PhoneHost.Start was already called");
        _started = true;
        lock (StartGate)
        {
            _running?.Dispose();
            _running = this;
        }

        // the phone's locale (process-wide: every thread without a culture of its own gets it)
        if (!string.IsNullOrEmpty(_options.Culture) && !string.Equals(_options.Culture, "invariant", StringComparison.OrdinalIgnoreCase))
        {
            var culture = CultureInfo.GetCultureInfo(_options.Culture);
            // The culture is set for the whole process, where a phone takes it from the device's
            // language settings; unless SELMEREX_CULTURE says otherwise, every thread without a
            // culture of its own formats numbers and dates as ru-RU.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        (_options.BeforeBuild ?? HostAppSetup.BeforeBuild)();
        PlatformServices.Install(Connectivity, Display, Browser, Launcher, Preferences, new HostDeviceInfo(), new HostAppInfo());

        Http = new HttpActivity();
        Ui = new UiThread();
        Ui.UnhandledException = ex => ReportException(ex, null);
        HostDispatcherProvider.Instance.Target = Ui.Dispatcher;
        DispatcherProvider.SetCurrent(HostDispatcherProvider.Instance);

        _popups = new PopupSources();
        _popups.CloseAll();
        _renderer = new Renderer(ReportException, _popups.OpenPopups);
        var display = Display.MainDisplayInfo;
        if (display.Density > 0)
            _renderer.ScreenSize = new Size(display.Width / display.Density, display.Height / display.Density);
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        _screen = new ScreenBuilder(_renderer, _popups);

        try
        {
            Ui.Invoke(StartOnUiThread, _options.StartTimeout);
        }
        catch (TimeoutException)
        {
            AddEvent($"EXCEPTION: the app did not start within {_options.StartTimeout.TotalSeconds:0} s: its UI thread is blocked (a .Result/.Wait() on the UI thread waiting for a continuation posted to it?)");
            return;
        }
        catch (Exception ex)
        {
            ReportException(Unwrap(ex), "starting the app");
            return;
        }
        Settle();
    }

    void StartOnUiThread()
    {
        MauiApp = (_options.CreateApp ?? HostAppSetup.CreateMauiApp)();
        Context = new HostMauiContext(MauiApp.Services);
        Application = MauiApp.Services.GetRequiredService<IApplication>() as Application
            ?? throw new InvalidOperationException("the app's IApplication is not a Microsoft.Maui.Controls.Application");
        // attaching the handler runs App.OnHandlerChanged (which picks the first page)
        Application.Handler = new HostElementHandler(Context);
        // Where a phone's lifecycle asks the app for its window, the host calls CreateWindow once
        // itself, with an activation state that carries only the context.
        var window = ((IApplication)Application).CreateWindow(new ActivationState(Context));
        Window = window as Window ?? Application.Windows.FirstOrDefault()
            ?? throw new InvalidOperationException("the app created no window");
        // a platform gives the window a handler: MAUI finds the context (services) of pages through it
        if (Window.Handler == null)
            Window.Handler = new HostElementHandler(Context);
        Window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                Ui.Post(() => SyncSafe(false));
        };
        Window.ModalPushed += (_, _) => Ui.Post(() => SyncSafe(false));
        Window.ModalPopped += (_, _) => Ui.Post(() => SyncSafe(false));
        ((IWindow)Window).FrameChanged(new Rect(0, 0, _renderer.ScreenSize.Width, _renderer.ScreenSize.Height));
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        ((IWindow)Window).Resumed();
        SyncSafe(false);
    }

    bool SyncSafe(bool final)
    {
        if (Window == null)
            return false;
        try
        {
            var changed = _renderer.Sync(Window, final);
            foreach (var shell in _renderer.Displayed.OfType<Shell>())
            {
                if (_watchedShells.Add(shell))
                    shell.Navigated += (_, _) => Ui.Post(() => SyncSafe(false));
            }
            return changed;
        }
        catch (Exception ex)
        {
            ReportException(ex, "updating the screen");
            return false;
        }
    }

    /// <summary>Waits until the app has settled: nothing queued on the UI thread but recurring timer ticks, no pending
    /// one-shot delay, no HTTP request in flight, for SettleQuiet (at most SettleMax). Returns false on timeout.</summary>
    public bool WaitSettled() => Settle();

    bool Settle()
    {
        var quiet = (long)_options.SettleQuiet.TotalMilliseconds;
        var deadline = Ui.Now + (long)_options.SettleMax.TotalMilliseconds;
        while (true)
        {
            var (queued, busy, delayed) = Ui.State;
            var http = Http.ActiveRequests;
            var loading = _popups.LoadingOverlay() != null;
            var idle = queued == 0 && !busy && delayed == 0 && http == 0 && !loading;
            if (idle && Ui.Now - Ui.LastActivity >= quiet)
            {
                bool changed;
                try { changed = Ui.Invoke(() => SyncSafe(true), TimeSpan.FromSeconds(5), countsAsActivity: false); }
                catch (TimeoutException) { changed = true; }
                var toast = _popups.NewToast();
                if (toast != null)
                    AddEvent("TOAST: " + toast);
                if (!changed)
                {
                    var after = Ui.State;
                    if (after.Queued == 0 && !after.Busy && after.PendingDelayed == 0 && Ui.Now - Ui.LastActivity >= quiet)
                        return true;
                }
                else
                    Ui.MarkActivity();
            }
            if (Ui.Now > deadline)
            {
                AddEvent($"NOTE: the app did not settle within {_options.SettleMax.TotalSeconds:0} s (queued work {queued}, running {busy}, pending delays {delayed}, HTTP requests in flight {http}, loading overlay {loading})");
                return false;
            }
            Thread.Sleep(15);
        }
    }

    /// <summary>The screen as text (built on the UI thread).</summary>
    public string Screen() => Snapshot().ToString();

    /// <summary>The screen as lines with their elements (built on the UI thread).</summary>
    public ScreenSnapshot Snapshot()
    {
        EnsureStarted();
        return Ui.Invoke(() => _screen.Build(Window), TimeSpan.FromSeconds(15), countsAsActivity: false);
    }

    /// <summary>The events since the last call: EXCEPTION, ERROR, BROWSER, LAUNCHER, TOAST, NOTE lines.</summary>
    public List<string> TakeEvents()
    {
        lock (_events)
        {
            var taken = _events.ToList();
            _events.Clear();
            return taken;
        }
    }

    void AddEvent(string line)
    {
        lock (_events) _events.Add(line);
    }

    /// <summary>Reports an exception of the app: "EXCEPTION: type: message" with its stack.</summary>
    public void ReportException(Exception ex, string where)
    {
        ex = Unwrap(ex);
        var sb = new StringBuilder("EXCEPTION: ").Append(ex.GetType().FullName).Append(": ").Append(ex.Message);
        if (where != null)
            sb.Append(" (while ").Append(where).Append(')');
        var text = ex.ToString();
        var firstBreak = text.IndexOf('\n');
        if (firstBreak >= 0)
            sb.Append('\n').Append(text[(firstBreak + 1)..].TrimEnd());
        AddEvent(sb.ToString());
    }

    void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        ReportException(e.Exception, "in a task nobody awaited (reported when it was collected)");
        e.SetObserved();
    }

    static Exception Unwrap(Exception ex)
    {
        while (ex is TargetInvocationException { InnerException: not null } || ex is AggregateException { InnerExceptions.Count: 1 })
            ex = ex.InnerException;
        return ex;
    }

    /// <summary>Runs a command, waits until the app has settled, returns the events and the screen.</summary>
    public string Run(string command)
    {
        EnsureStarted();
        lock (_runGate)
        {
            command = (command ?? "").Trim();
            var settle = true;
            try
            {
                settle = Execute(command);
            }
            catch (HostCommandException ex)
            {
                AddEvent("ERROR: " + ex.Message);
            }
            catch (TimeoutException ex)
            {
                AddEvent("ERROR: " + ex.Message);
            }
            catch (Exception ex)
            {
                ReportException(ex, $"running '{command}'");
            }
            if (QuitRequested)
                return string.Join("\n", TakeEvents().Append(""));
            if (settle)
                Settle();
            var screen = Screen();
            var events = TakeEvents();
            return events.Count == 0 ? screen : string.Join("\n", events) + "\n" + screen;
        }
    }

    void EnsureStarted()
    {
        if (!_started || Ui == null)
            throw new InvalidOperationException("call PhoneHost.Start first");
    }

    public const string Help =
        "commands: tap <name|text> | type <name|placeholder> <text> | keys <name|placeholder> <text> | clear <name|placeholder> | submit <name|placeholder> | swipe <name> left|right | back | show | wait <ms> | net on|off | quit\n" +
        "  quote a target that has spaces: type \"Номер телефона\" +79001234567; 'item 2' is the 2nd item of the first list";

    bool Execute(string command)
    {
        if (command.Length == 0 || command.StartsWith('#'))
            return false;
        var (verb, rest) = SplitFirst(command);
        switch (verb.ToLowerInvariant())
        {
            case "show":
            case "screen":
                return true;
            case "help":
            case "?":
                AddEvent(Help);
                return false;
            case "quit":
            case "exit":
                QuitRequested = true;
                return false;
            case "wait":
                // Blocks the thread that runs the command while the UI thread keeps working; a
                // missing or non-numeric argument waits 1000 ms.
                Thread.Sleep(int.TryParse(rest, out var ms) ? ms : 1000);
                return true;
            case "net":
                NetworkAccess = rest.Trim().ToLowerInvariant() switch
                {
                    "on" or "online" or "internet" => NetworkAccess.Internet,
                    "off" or "offline" or "none" => NetworkAccess.None,
                    _ => throw new HostCommandException("net on|off"),
                };
                return true;
            case "tap":
            case "click":
                if (rest.Length == 0)
                    throw new HostCommandException("tap <name or text>");
                var target = Unquote(rest);
                Ui.Invoke(() => Tap(target), TimeSpan.FromSeconds(15));
                return true;
            case "type":
                var (field, text) = SplitFirst(rest);
                if (field.Length == 0)
                    throw new HostCommandException("type <name or placeholder> <text>");
                Ui.Invoke(() => Type(field, Unquote(text)), TimeSpan.FromSeconds(15));
                return true;
            case "keys":
                var (keysField, keysText) = SplitFirst(rest);
                if (keysField.Length == 0)
                    throw new HostCommandException("keys <name or placeholder> <text>");
                Ui.Invoke(() => Keys(keysField, Unquote(keysText)), TimeSpan.FromSeconds(15));
                return true;
            case "clear":
                if (rest.Length == 0)
                    throw new HostCommandException("clear <name or placeholder>");
                var clearField = Unquote(rest);
                Ui.Invoke(() => Clear(clearField), TimeSpan.FromSeconds(15));
                return true;
            case "submit":
                if (rest.Length == 0)
                    throw new HostCommandException("submit <name or placeholder>");
                var entryName = Unquote(rest);
                Ui.Invoke(() => Submit(entryName), TimeSpan.FromSeconds(15));
                return true;
            case "swipe":
                var (carouselName, direction) = SplitFirst(rest);
                if (carouselName.Length == 0 || direction.ToLowerInvariant() is not ("left" or "right"))
                    throw new HostCommandException("swipe <name> left|right");
                Ui.Invoke(() => Swipe(carouselName, direction.ToLowerInvariant() == "left" ? 1 : -1), TimeSpan.FromSeconds(15));
                return true;
            case "back":
                Ui.Invoke(Back, TimeSpan.FromSeconds(15));
                return true;
            default:
                throw new HostCommandException($"unknown command '{verb}'. {Help}");
        }
    }

    // "verb rest", "\"quoted target\" rest"
    static (string Head, string Tail) SplitFirst(string text)
    {
        text = text.TrimStart();
        if (text.StartsWith('"'))
        {
            var end = text.IndexOf('"', 1);
            if (end > 0)
                return (text[1..end], text[(end + 1)..].Trim());
        }
        var space = text.IndexOfAny(new[] { ' ', '\t' });
        return space < 0 ? (text, "") : (text[..space], text[(space + 1)..].Trim());
    }

    static string Unquote(string text)
    {
        text = text.Trim();
        return text.Length >= 2 && text[0] == '"' && text[^1] == '"' ? text[1..^1] : text;
    }

    // ---- finding ---------------------------------------------------------------------------------------------

    (ScreenNode Node, Element Source) Find(string target, Func<ScreenNode, bool> filter, string what)
    {
        var snapshot = _screen.Build(Window);
        var layer = snapshot.Top ?? throw new HostCommandException("no page on screen");
        var nodes = layer.Nodes.Where(filter).ToList();

        var itemMatch = System.Text.RegularExpressions.Regex.Match(target, @"^item\s+(\d+)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (itemMatch.Success)
        {
            var found = nodes.FirstOrDefault(n => n.Kind == "Item" && n.Name == itemMatch.Groups[1].Value);
            if (found != null)
                return (found, found.Element);
        }
        foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            var byName = nodes.FirstOrDefault(n => n.Kind != "Item" && string.Equals(n.Name, target, comparison));
            if (byName != null)
                return (byName, byName.Element);
        }
        // a named element that has no line of its own (e.g. a Border around a button): what is in it, or it
        foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            var (_, container) = layer.Named.FirstOrDefault(n => string.Equals(n.Name, target, comparison));
            if (container == null)
                continue;
            var inside = nodes.FirstOrDefault(n => n.Element != null && IsWithin(n.Element, container));
            return inside != null ? (inside, inside.Element) : (new ScreenNode { Kind = container.GetType().Name, Element = container }, container);
        }
        foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            foreach (var node in nodes)
                foreach (var (text, source) in node.Texts)
                    if (string.Equals(text?.Trim(), target, comparison))
                        return (node, source);
        }
        foreach (var node in nodes)
            foreach (var (text, source) in node.Texts)
                if (text != null && text.Contains(target, StringComparison.OrdinalIgnoreCase))
                    return (node, source);
        foreach (var node in nodes)
            if (node.Text != null && node.Text.Contains(target, StringComparison.OrdinalIgnoreCase))
                return (node, node.Element);
        var where = layer.IsPopup ? $"the popup {layer.Root.GetType().Name}" : layer.Root == Window.Page ? $"the page {layer.Leaf.GetType().Name}" : $"the modal page {layer.Leaf.GetType().Name}";
        throw new HostCommandException($"no {what} '{target}' on {where} (only the top page/popup can be touched)");
    }

    static bool IsWithin(Element element, Element container)
    {
        for (var e = element; e != null; e = e.Parent)
            if (e == container)
                return true;
        return false;
    }

    // ---- tap -------------------------------------------------------------------------------------------------

    void Tap(string target)
    {
        var (node, source) = Find(target, _ => true, "element");
        if (node.Kind is "Tabs" or "TopTabs")
        {
            SwitchTab(source);
            return;
        }
        var element = source ?? node.Element;
        if (node.Item != null && ReferenceEquals(element, node.Item.ItemsView))
        {
            if (!SelectItem(node.Item))
                throw new HostCommandException($"item '{target}' cannot be selected (no template view, selection off)");
            return;
        }
        // a whole item (or cell): a tap in its middle hits the first tappable thing in it, else selects the item
        if (node.Item != null && ReferenceEquals(element, node.Item.View) || element is Cell)
        {
            var inside = FirstTappableInside(element);
            if (inside != null && Activate(inside, target))
                return;
            if (node.Item is { Role: "Item" } && SelectItem(node.Item))
                return;
        }
        for (var a = element; a != null; a = a.Parent)
        {
            if (a is Page && a != element)
                break;
            if (a is VisualElement { InputTransparent: true } && a != element)
                continue;
            if (Activate(a, target))
                return;
            var item = _renderer.ItemOf(a);
            if (item != null && item.Role == "Item" && SelectItem(item))
                return;
        }
        throw new HostCommandException($"'{target}' is not tappable (no button, check box, gesture or selectable item at it or around it)");
    }

    // breadth first: the outermost tappable element in the container (what a tap in its middle reaches)
    Element FirstTappableInside(Element container)
    {
        var queue = new Queue<Element>();
        queue.Enqueue(container);
        while (queue.Count > 0)
        {
            var element = queue.Dequeue();
            if (element is VisualElement { IsVisible: false })
                continue;
            if (element is Layout { InputTransparent: true, CascadeInputTransparent: true })
                continue;
            if (IsTappable(element))
                return element;
            foreach (var child in _renderer.Children(element))
                queue.Enqueue(child);
        }
        return null;
    }

    static bool IsTappable(Element element)
    {
        if (element is VisualElement { InputTransparent: true })
            return false;
        switch (element)
        {
            case CheckBox or RadioButton or Switch or InputView:
                return true;
            case IButtonController when element is VisualElement:
                return true;
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                return true;
            case Label label when label.FormattedText?.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) == true:
                return true;
        }
        var type = element.GetType();
        var isChecked = type.GetProperty("IsChecked", BindingFlags.Instance | BindingFlags.Public);
        return type.Assembly != typeof(Element).Assembly && isChecked?.PropertyType == typeof(bool) && isChecked.CanWrite;
    }

    static void EnsureEnabled(Element element)
    {
        if (element is VisualElement { IsEnabled: false } visual)
            throw new HostCommandException($"{visual.GetType().Name} is disabled");
    }

    bool Activate(Element element, string target)
    {
        switch (element)
        {
            case CheckBox checkBox:
                EnsureEnabled(checkBox);
                checkBox.IsChecked = !checkBox.IsChecked;
                return true;
            case RadioButton radio:
                EnsureEnabled(radio);
                radio.IsChecked = true;
                return true;
            case Switch toggle:
                EnsureEnabled(toggle);
                toggle.IsToggled = !toggle.IsToggled;
                return true;
            case InputView input:
                EnsureEnabled(input);
                // A tap on an entry only moves focus here; the host never shows a soft keyboard,
                // as a device may do when an entry gains focus.
                Focus(input);
                return true;
            case IButtonController button when element is VisualElement:
                EnsureEnabled(element);
                // The three button events are sent back to back in one call, with no time between
                // press and release, where a finger sends the press on touch-down and the rest
                // when it lifts.
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
                return true;
        }
        if (element is Label label && label.FormattedText != null)
        {
            var spans = label.FormattedText.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
            var span = spans.FirstOrDefault(s => s.Text != null && s.Text.Contains(target, StringComparison.OrdinalIgnoreCase)) ?? spans.FirstOrDefault();
            if (span != null)
            {
                EnsureEnabled(label);
                foreach (var recognizer in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                    SendTapped(recognizer, label);
                return true;
            }
        }
        if (element is View view)
        {
            var recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired <= 1).ToList();
            if (recognizers.Count == 0)
                recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (recognizers.Count > 0)
            {
                EnsureEnabled(view);
                foreach (var recognizer in recognizers)
                    SendTapped(recognizer, view);
                return true;
            }
        }
        // stand-ins: a check box or radio button of a library (InputKit) without gestures of its own
        var type = element.GetType();
        var isChecked = type.GetProperty("IsChecked", BindingFlags.Instance | BindingFlags.Public);
        if (type.Assembly != typeof(Element).Assembly && isChecked?.PropertyType == typeof(bool) && isChecked.CanWrite)
        {
            EnsureEnabled(element);
            var isRadio = NameChainContains(type, "RadioButton");
            // A radio button is only ever set to checked, since a tap on a checked one leaves it
            // checked; any other such control flips its value.
            isChecked.SetValue(element, isRadio || !(bool)isChecked.GetValue(element));
            return true;
        }
        return false;
    }

    static bool NameChainContains(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
            if (t.Name == name)
                return true;
        return false;
    }

    static readonly MethodInfo SendTappedMethod = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    static void SendTapped(TapGestureRecognizer recognizer, View sender)
    {
        if (SendTappedMethod != null)
        {
            // Each parameter of SendTapped whose type accepts the view gets the tapped view and
            // every other gets null, so the handlers receive no tap position or other platform
            // data.
            var args = SendTappedMethod.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(sender) ? (object)sender : null).ToArray();
            SendTappedMethod.Invoke(recognizer, args);
            return;
        }
        if (recognizer.Command?.CanExecute(recognizer.CommandParameter) == true)
            recognizer.Command.Execute(recognizer.CommandParameter);
    }

    bool SelectItem(RealizedItem item)
    {
        switch (item.ItemsView)
        {
            case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Single:
                EnsureEnabled(selectable);
                selectable.SelectedItem = item.Item;
                return true;
            case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Multiple:
                EnsureEnabled(selectable);
                var selected = selectable.SelectedItems.ToList();
                if (!selected.Remove(item.Item))
                    selected.Add(item.Item);
                selectable.UpdateSelectedItems(selected);
                return true;
            case ListView list:
                EnsureEnabled(list);
                var cell = item.View as Cell;
                if (list.IsGroupingEnabled)
                    list.NotifyRowTapped(item.GroupIndex, item.InGroupIndex, cell);
                else
                    list.NotifyRowTapped(item.Index - 1, cell);
                return true;
        }
        return false;
    }

    void SwitchTab(Element tab)
    {
        switch (tab)
        {
            case ShellSection section when section.Parent is ShellItem shellItem:
                if (shellItem.CurrentItem == section)
                {
                    if (section.Stack.Count > 1)
                        _ = section.Navigation.PopToRootAsync();
                    return;
                }
                ((IShellItemController)shellItem).ProposeSection(section, true);
                return;
            case ShellContent content when content.Parent is ShellSection owner:
                owner.CurrentItem = content;
                return;
            case Page page when page.Parent is TabbedPage tabbed:
                tabbed.CurrentPage = page;
                return;
        }
        throw new HostCommandException($"cannot switch to tab {tab?.GetType().Name}");
    }

    // ---- type, submit, focus -----------------------------------------------------------------------------------

    static bool IsInput(ScreenNode node) => node.Kind is "Entry" or "Editor" or "SearchBar";

    InputView FindInput(string target)
    {
        var (node, _) = Find(target, IsInput, "entry");
        var input = (InputView)node.Element;
        EnsureEnabled(input);
        if (input.IsReadOnly)
            throw new HostCommandException($"{NameOrType(input)} is read-only");
        return input;
    }

    // type: focus (Focused handlers run), then the whole text at once, replacing what was there
    void Type(string target, string text)
    {
        var input = FindInput(target);
        Focus(input);
        text ??= "";
        // No platform text control enforces MaxLength here, so the host cuts the text itself: with
        // MaxLength 4, typing 123456 leaves 1234; a negative MaxLength is not applied.
        if (input.MaxLength >= 0 && text.Length > input.MaxLength)
            text = text[..input.MaxLength];
        input.Text = text;
    }

    // keys: focus, then key by key at the end of the text, as a keyboard types (behaviors see every change)
    void Keys(string target, string text)
    {
        var input = FindInput(target);
        Focus(input);
        var keys = StringInfo.GetTextElementEnumerator(text ?? "");
        while (keys.MoveNext())
        {
            var current = input.Text ?? "";
            // Same limit key by key: once the text reaches MaxLength, the remaining keys are
            // dropped, so with MaxLength 3 and text "12", keys "345" leave "123".
            if (input.MaxLength >= 0 && current.Length >= input.MaxLength)
                break;
            input.Text = current + keys.GetTextElement();
        }
    }

    // clear: focus, then empty the text
    void Clear(string target)
    {
        var input = FindInput(target);
        Focus(input);
        input.Text = "";
    }

    void Submit(string target)
    {
        var (node, _) = Find(target, IsInput, "entry");
        if (node.Element is not IEntryController entry)
            throw new HostCommandException($"{NameOrType(node.Element)} is not an Entry");
        EnsureEnabled(node.Element);
        Focus((VisualElement)node.Element);
        entry.SendCompleted();
    }

    string NameOrType(Element element) => _screen.NameOf(element) ?? element.GetType().Name;

    void Focus(VisualElement element)
    {
        if (_focused == element && element.IsFocused)
            return;
        // Focus moves by setting IView.IsFocused directly, which first unfocuses the element
        // focused before; no platform control takes or gives up focus.
        if (_focused != null && _focused != element)
            ((IView)_focused).IsFocused = false;
        _focused = element;
        ((IView)element).IsFocused = true;
    }

    // ---- swipe -----------------------------------------------------------------------------------------------

    // a finger on a carousel: one item on (left: the next, right: the previous), nothing past either end; the platform
    // then shows that item: Position (its bindings), CurrentItem and Scrolled with the new centre item
    void Swipe(string target, int step)
    {
        var (node, source) = Find(target, _ => true, "carousel");
        if ((source ?? node.Element) is not CarouselView carousel)
            throw new HostCommandException($"'{target}' is not a carousel");
        var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
        var position = carousel.Position + step;
        if (position < 0 || position >= count)
            return;
        carousel.Position = position;
        _renderer.Items(carousel);
    }

    // ---- back ------------------------------------------------------------------------------------------------

    void Back()
    {
        var popups = _popups.OpenPopups();
        if (popups.Count > 0)
        {
            _popups.Close(popups[^1]);
            return;
        }
        if (_focused != null && _focused.IsFocused)
        {
            // the first back closes the keyboard
            ((IView)_focused).IsFocused = false;
            _focused = null;
        }
        if (((IWindow)Window).BackButtonClicked())
            return;
        if (Window.Navigation.ModalStack.Count > 0)
        {
            _ = Window.Navigation.PopModalAsync();
            return;
        }
        var chain = _renderer.Chain(Window.Page);
        var shell = chain.OfType<Shell>().LastOrDefault();
        if (shell?.CurrentItem?.CurrentItem is ShellSection section && section.Stack.Count > 1)
        {
            _ = shell.GoToAsync("..");
            return;
        }
        var navigation = chain.OfType<NavigationPage>().LastOrDefault();
        if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
        {
            _ = navigation.PopAsync();
            return;
        }
        AddEvent("NOTE: back on the root page: the phone would leave the app");
    }

    public void Dispose()
    {
        lock (StartGate)
        {
            if (_running == this)
                _running = null;
        }
        TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        Ui?.Dispose();
        Http?.Dispose();
    }
}
