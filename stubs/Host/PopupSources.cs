// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: where the library stand-ins keep what they show
// over the page — open popups (public static collections of the popup stand-ins) and the last toast text (a public
// static string of the toast stand-in) — found by reflection, and how a popup is closed (the back button).
using System.Collections;
using System.Reflection;

namespace selmeRex.Stubs.Host;

public sealed class PopupSources
{
    /// <summary>Assemblies of the stand-ins that show popups or toasts.</summary>
    public static readonly string[] StandInAssemblies = { "CommunityToolkit.Maui", "MauiPopup", "AiForms.Dialogs" };

    readonly Dictionary<Assembly, (List<MemberInfo> Popups, List<PropertyInfo> Toasts)> _members = new();
    string _lastToast;

    (List<MemberInfo> Popups, List<PropertyInfo> Toasts) MembersOf(Assembly assembly)
    {
        if (_members.TryGetValue(assembly, out var found))
            return found;
        var popups = new List<MemberInfo>();
        var toasts = new List<PropertyInfo>();
        Type[] types;
        try { types = assembly.GetExportedTypes(); }
        catch { types = Array.Empty<Type>(); }
        foreach (var type in types)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            foreach (var member in type.GetProperties(flags).Cast<MemberInfo>().Concat(type.GetFields(flags)))
            {
                var memberType = member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
                if (typeof(IEnumerable).IsAssignableFrom(memberType) && memberType != typeof(string)
                    && (member.Name.Contains("Popup", StringComparison.OrdinalIgnoreCase) || member.Name.StartsWith("Open", StringComparison.OrdinalIgnoreCase)))
                    popups.Add(member);
                if (member is PropertyInfo prop && prop.PropertyType == typeof(string) && prop.CanRead
                    && (type.Name.Contains("Toast", StringComparison.OrdinalIgnoreCase) || type.Name.Contains("Snackbar", StringComparison.OrdinalIgnoreCase)))
                    toasts.Add(prop);
            }
        }
        found = (popups, toasts);
        _members[assembly] = found;
        return found;
    }

    IEnumerable<Assembly> StandIns() => AppDomain.CurrentDomain.GetAssemblies()
        .Where(a => StandInAssemblies.Contains(a.GetName().Name));

    // when each popup was first seen open, to order the popups of different stand-ins (the last shown is on top)
    readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, object> _seen = new();
    readonly Dictionary<Element, MemberInfo> _sourceOf = new(ReferenceEqualityComparer.Instance);
    long _sequence;

    /// <summary>Forgets the popups a previous app in this process left open (a new app starts with none).</summary>
    public void CloseAll()
    {
        foreach (var assembly in StandIns())
            foreach (var member in MembersOf(assembly).Popups)
            {
                try { ((member is PropertyInfo p ? p.GetValue(null) : ((FieldInfo)member).GetValue(null)) as IList)?.Clear(); }
                catch { }
            }
    }

    /// <summary>The open popups, bottom to top.</summary>
    public List<Element> OpenPopups()
    {
        var found = FindOpen();
        lock (_seen)
        {
            foreach (var popup in found)
                if (!_seen.TryGetValue(popup, out _))
                    _seen.Add(popup, ++_sequence);
            return found.OrderBy(p => _seen.TryGetValue(p, out var order) ? (long)order : 0).ToList();
        }
    }

    List<Element> FindOpen()
    {
        var open = new List<Element>();
        _sourceOf.Clear();
        foreach (var assembly in StandIns())
        {
            foreach (var member in MembersOf(assembly).Popups)
            {
                object value;
                try { value = member is PropertyInfo p ? p.GetValue(null) : ((FieldInfo)member).GetValue(null); }
                catch { continue; }
                if (value is not IEnumerable items)
                    continue;
                List<object> snapshot;
                try { snapshot = items.Cast<object>().ToList(); }
                catch { continue; }
                foreach (var item in snapshot)
                {
                    var element = item as Element ?? item?.GetType().GetProperty("Popup")?.GetValue(item) as Element;
                    if (element != null && !open.Contains(element))
                    {
                        open.Add(element);
                        _sourceOf[element] = member;
                    }
                }
            }
        }
        return open;
    }

    /// <summary>The toast text when it changed since the last call, else null.</summary>
    public string NewToast()
    {
        foreach (var assembly in StandIns())
        {
            foreach (var property in MembersOf(assembly).Toasts)
            {
                string text;
                try { text = property.GetValue(null) as string; }
                catch { continue; }
                if (!string.IsNullOrEmpty(text) && text != _lastToast)
                {
                    _lastToast = text;
                    return text;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The "please wait" overlay of the loading stand-in (a static Instance with IsShowing and Message), as a
    /// line "[Loading] message" while it shows, else null. While it shows the app counts as busy.
    /// </summary>
    public string LoadingOverlay()
    {
        foreach (var assembly in StandIns())
        {
            foreach (var type in LoadingTypes(assembly))
            {
                try
                {
                    var instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                    if (instance == null || type.GetProperty("IsShowing")?.GetValue(instance) is not true)
                        continue;
                    var message = type.GetProperty("Message")?.GetValue(instance) as string;
                    return string.IsNullOrEmpty(message) ? "[Loading]" : "[Loading] " + message;
                }
                catch
                {
                    // not the shape expected
                }
            }
        }
        return null;
    }

    readonly Dictionary<Assembly, List<Type>> _loadingTypes = new();

    List<Type> LoadingTypes(Assembly assembly)
    {
        if (!_loadingTypes.TryGetValue(assembly, out var types))
        {
            try
            {
                types = assembly.GetExportedTypes().Where(t => t.Name == "Loading"
                    && t.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static) != null
                    && t.GetProperty("IsShowing")?.PropertyType == typeof(bool)).ToList();
            }
            catch
            {
                types = new List<Type>();
            }
            _loadingTypes[assembly] = types;
        }
        return types;
    }

    /// <summary>Closes the popup as its own close does (Close/CloseAsync/Dismiss…); returns what it called.</summary>
    public string Close(Element popup)
    {
        var type = popup.GetType();
        foreach (var name in new[] { "CloseAsync", "Close", "Dismiss", "DismissAsync", "Hide", "HideAsync" })
        {
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == name && m.GetParameters().All(p => p.IsOptional || p.ParameterType == typeof(CancellationToken)))
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (method == null)
                continue;
            var args = method.GetParameters().Select(p => p.ParameterType == typeof(CancellationToken) ? CancellationToken.None : p.DefaultValue == DBNull.Value ? null : p.DefaultValue).ToArray();
            method.Invoke(popup, args);
            return $"{type.Name}.{name}()";
        }
        // a stand-in that closes its top popup with a static method (e.g. PopupAction.ClosePopup(result))
        if (_sourceOf.TryGetValue(popup, out var member))
        {
            var owner = member.DeclaringType;
            var close = owner?.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name.StartsWith("Close", StringComparison.Ordinal) && !m.IsGenericMethodDefinition
                    && m.GetParameters().All(p => p.IsOptional || p.ParameterType == typeof(object)))
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (close != null)
            {
                close.Invoke(null, close.GetParameters().Select(p => p.IsOptional && p.DefaultValue != DBNull.Value ? p.DefaultValue : null).ToArray());
                return $"{owner.Name}.{close.Name}()";
            }
        }
        throw new HostCommandException($"popup {type.Name} has no Close/CloseAsync/Dismiss method");
    }
}
