// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the screen as text — a snapshot of what is visible
// (page, title view, controls, list items, Shell tabs, modal pages, popups), one compact line per element, which
// the commands also search to find what to tap or type into.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;

namespace selmeRex.Stubs.Host;

/// <summary>One line of the screen.</summary>
public sealed class ScreenNode
{
    public string Kind { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string Note { get; set; }
    public int Depth { get; set; }
    public Element Element { get; set; }
    public RealizedItem Item { get; set; }
    /// <summary>The texts shown by this line, each with the element that shows it (for finding by text).</summary>
    public List<(string Text, Element Source)> Texts { get; } = new();

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(' ', Depth * 2).Append('[').Append(Kind);
        if (!string.IsNullOrEmpty(Name))
            sb.Append(' ').Append(Name);
        sb.Append(']');
        if (!string.IsNullOrEmpty(Text))
            sb.Append(' ').Append(Text);
        if (!string.IsNullOrEmpty(Note))
            sb.Append(' ').Append(Note);
        return sb.ToString();
    }
}

/// <summary>A page (the window's page or a modal page) or a popup, with its lines.</summary>
public sealed class ScreenLayer
{
    public string Header { get; set; }
    public Element Root { get; set; }
    public Page Leaf { get; set; }
    public bool IsPopup { get; set; }
    public List<ScreenNode> Nodes { get; } = new();
    /// <summary>Every visible x:Name'd element of the layer, printed or not (e.g. a named Border around a button).</summary>
    public List<(string Name, Element Element)> Named { get; } = new();
}

public sealed class ScreenSnapshot
{
    public List<ScreenLayer> Layers { get; } = new();
    public List<string> Footer { get; } = new();

    public ScreenLayer Top => Layers.Count == 0 ? null : Layers[^1];

    public override string ToString()
    {
        var sb = new StringBuilder();
        foreach (var layer in Layers)
        {
            sb.Append(layer.Header).Append('\n');
            foreach (var node in layer.Nodes)
                sb.Append(node).Append('\n');
        }
        foreach (var line in Footer)
            sb.Append(line).Append('\n');
        if (Layers.Count == 0)
            sb.Append("== (no page) ==\n");
        return sb.ToString();
    }
}

/// <summary>Builds the text screen from the window (on the UI thread).</summary>
public sealed class ScreenBuilder
{
    readonly Renderer _renderer;
    readonly PopupSources _popups;
    readonly ConditionalWeakTable<object, string> _names = new();
    readonly HashSet<object> _scannedScopes = new(ReferenceEqualityComparer.Instance);

    static readonly FieldInfo NameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);

    public ScreenBuilder(Renderer renderer, PopupSources popups)
    {
        _renderer = renderer;
        _popups = popups;
    }

    public ScreenSnapshot Build(Window window)
    {
        _scannedScopes.Clear();
        var snapshot = new ScreenSnapshot();
        var layers = Renderer.Layers(window);
        for (var i = 0; i < layers.Count; i++)
            snapshot.Layers.Add(PageLayer(layers[i], i > 0));
        foreach (var popup in _popups.OpenPopups())
            snapshot.Layers.Add(PopupLayer(popup));
        var overlay = _popups.LoadingOverlay();
        if (overlay != null)
            snapshot.Footer.Add(OneLine(overlay));
        return snapshot;
    }

    ScreenLayer PageLayer(Page root, bool modal)
    {
        var chain = _renderer.Chain(root);
        var leaf = chain[^1];
        var layer = new ScreenLayer { Root = root, Leaf = leaf };
        _named = layer.Named;
        var header = new StringBuilder("== ");
        if (modal)
            header.Append("modal ");
        header.Append(leaf.GetType().Name);
        if (!string.IsNullOrEmpty(leaf.Title))
            header.Append(" \"").Append(OneLine(leaf.Title)).Append('"');
        if (chain.Count > 1)
            header.Append(" in ").Append(string.Join(" > ", chain.Take(chain.Count - 1).Select(p => p.GetType().Name)));
        header.Append(" ==");
        layer.Header = header.ToString();

        foreach (var page in chain)
            ScanNames(page);

        // the title view (Shell or NavigationPage app bar), then the page, then the Shell's tabs
        var titleView = chain.Any(p => p is Shell) ? Shell.GetTitleView(leaf) : NavigationPage.GetTitleView(leaf);
        if (titleView != null)
            Walk(titleView, 0, layer.Nodes);
        foreach (var item in leaf.ToolbarItems)
            if (!string.IsNullOrEmpty(item.Text))
                layer.Nodes.Add(Node("ToolbarItem", item, item.Text));
        if (leaf is not Shell)
            foreach (var child in _renderer.Children(leaf))
                Walk(child, 0, layer.Nodes);

        var shell = chain.OfType<Shell>().LastOrDefault();
        if (shell != null)
            AddShellTabs(shell, leaf, layer.Nodes);
        var tabbed = chain.OfType<TabbedPage>().LastOrDefault();
        if (tabbed != null && tabbed.Children.Count > 1)
        {
            layer.Nodes.Add(new ScreenNode
            {
                Kind = "Tabs",
                Element = tabbed,
                Text = string.Join(" | ", tabbed.Children.Select(c => OneLine(c.Title ?? c.GetType().Name) + (c == tabbed.CurrentPage ? "*" : ""))),
            }.WithTexts(tabbed.Children.Select(c => (c.Title ?? c.GetType().Name, (Element)c))));
        }
        return layer;
    }

    void AddShellTabs(Shell shell, Page leaf, List<ScreenNode> nodes)
    {
        if (!Shell.GetTabBarIsVisible(leaf))
            return;
        var item = shell.CurrentItem;
        if (item == null)
            return;
        var sections = item.Items.Where(s => s.IsVisible).ToList();
        if (sections.Count > 1)
        {
            nodes.Add(new ScreenNode
            {
                Kind = "Tabs",
                Element = shell,
                Text = string.Join(" | ", sections.Select(s => OneLine(s.Title ?? s.Route) + (s == item.CurrentItem ? "*" : ""))),
            }.WithTexts(sections.Select(s => (s.Title ?? s.Route, (Element)s))));
        }
        var section = item.CurrentItem;
        var contents = section?.Items.Where(c => c.IsVisible).ToList();
        if (contents != null && contents.Count > 1)
        {
            nodes.Add(new ScreenNode
            {
                Kind = "TopTabs",
                Element = shell,
                Text = string.Join(" | ", contents.Select(c => OneLine(c.Title ?? c.Route) + (c == section.CurrentItem ? "*" : ""))),
            }.WithTexts(contents.Select(c => (c.Title ?? c.Route, (Element)c))));
        }
    }

    ScreenLayer PopupLayer(Element popup)
    {
        var layer = new ScreenLayer { Root = popup, IsPopup = true, Header = $"== popup {popup.GetType().Name} ==" };
        _named = layer.Named;
        ScanNames(popup);
        foreach (var child in _renderer.Children(popup))
            Walk(child, 0, layer.Nodes);
        return layer;
    }

    static string OneLine(string text) => text?.Replace("\r", "").Replace('\n', '⏎').Trim();

    /// <summary>The x:Name of the element, if it has one (from the name scopes of the XAML it came from), else its StyleId.</summary>
    public string NameOf(Element element)
    {
        if (element == null)
            return null;
        if (_names.TryGetValue(element, out var name))
            return name;
        // a page built in code names its elements by StyleId
        return string.IsNullOrEmpty(element.StyleId) || element.StyleId == element.GetType().FullName ? null : element.StyleId;
    }

    void ScanNames(Element element)
    {
        if (element == null)
            return;
        // the name scope XAML set on the root of a page, view, popup or template
        if (NameScope.GetNameScope(element) is NameScope scope && _scannedScopes.Add(scope) && NameScopeValues?.GetValue(scope) is IDictionary values)
        {
            foreach (DictionaryEntry pair in values)
                if (pair.Key is Element named && pair.Value is string n)
                    _names.AddOrUpdate(named, n);
        }
        // x:Name'd elements are also private fields of the generated class
        for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
        {
            if (!_scannedScopes.Add((element, type)))
                break;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // only the fields the XAML compiler generated for x:Name (not the code-behind's own fields)
                if (!typeof(Element).IsAssignableFrom(field.FieldType) || field.Name.Contains('<')
                    || !field.IsDefined(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute), false))
                    continue;
                if (field.GetValue(element) is Element value && !_names.TryGetValue(value, out _))
                    _names.AddOrUpdate(value, field.Name);
            }
        }
    }

    ScreenNode Node(string kind, Element element, string text, string note = null, int depth = 0)
    {
        var node = new ScreenNode { Kind = kind, Element = element, Name = NameOf(element), Text = OneLine(text), Note = note, Depth = depth };
        if (!string.IsNullOrEmpty(text) && kind is "Label" or "Button" or "ToolbarItem" or "Cell" or "Picker")
            node.Texts.Add((text.Trim(), element));
        return node;
    }

    static bool Visible(Element element) => element is not VisualElement visual || visual.IsVisible;

    static string Disabled(Element element) => element is VisualElement { IsEnabled: false } ? "(disabled)" : null;

    static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));

    /// <summary>Adds the lines of the element and what it shows, in tree order, skipping what is not visible.</summary>
    public void Walk(Element element, int depth, List<ScreenNode> output)
    {
        if (element == null || depth > 100 || !Visible(element))
            return;
        ScanNames(element);
        var ownName = NameOf(element);
        if (ownName != null)
            _named?.Add((ownName, element));
        var start = output.Count;
        WalkCore(element, depth, output);
        // a button without a name of its own: tell the named element around it
        for (var i = start; i < output.Count; i++)
        {
            var node = output[i];
            if (node.Name == null && node.Element == element && node.Kind is "ContentButton" or "Tap" or "ImageButton" or "Button")
            {
                var around = NamedAround(element);
                if (around != null)
                    node.Note = Join(node.Note, $"(in {around})");
            }
        }
    }

    List<(string Name, Element Element)> _named;

    string NamedAround(Element element)
    {
        var parent = element.Parent;
        for (var i = 0; i < 2 && parent != null && parent is not Page && _renderer.ItemOf(parent) == null; i++, parent = parent.Parent)
        {
            if (parent is ItemsView or ListView)
                return null;
            var name = NameOf(parent);
            if (name != null)
                return name;
        }
        return null;
    }

    void WalkCore(Element element, int depth, List<ScreenNode> output)
    {
        switch (element)
        {
            case Label label:
                var labelText = LabelText(label);
                if (!string.IsNullOrWhiteSpace(labelText) || NameOf(label) != null)
                    output.Add(Node("Label", label, labelText, Disabled(label), _level));
                return;
            case Entry entry:
                output.Add(InputNode("Entry", entry, entry.Text, entry.Placeholder, entry.IsPassword, depth, output));
                return;
            case Editor editor:
                output.Add(InputNode("Editor", editor, editor.Text, editor.Placeholder, false, depth, output));
                return;
            case SearchBar search:
                output.Add(InputNode("SearchBar", search, search.Text, search.Placeholder, false, depth, output));
                return;
            case Button button:
                output.Add(Node("Button", button, button.Text, Disabled(button), _level));
                return;
            case ImageButton imageButton:
                output.Add(Node("ImageButton", imageButton, SourceName(imageButton.Source), Disabled(imageButton), _level));
                return;
            case CheckBox checkBox:
                output.Add(Node("CheckBox", checkBox, checkBox.IsChecked ? "[x]" : "[ ]", Disabled(checkBox), _level));
                return;
            case RadioButton radio:
                var radioNode = Node("RadioButton", radio, (radio.IsChecked ? "(o) " : "( ) ") + ContentText(radio.Content), Disabled(radio), _level);
                radioNode.Texts.Add((ContentText(radio.Content), radio));
                output.Add(radioNode);
                return;
            case Switch toggle:
                output.Add(Node("Switch", toggle, toggle.IsToggled ? "on" : "off", Disabled(toggle), _level));
                return;
            case Picker picker:
                var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                output.Add(Node("Picker", picker, selected ?? picker.Title, selected == null && !string.IsNullOrEmpty(picker.Title) ? "(title)" : Disabled(picker), _level));
                return;
            case DatePicker date:
                output.Add(Node("DatePicker", date, date.Date?.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format), Disabled(date), _level));
                return;
            case TimePicker time:
                output.Add(Node("TimePicker", time, time.Time?.ToString(), Disabled(time), _level));
                return;
            case WebView web:
                var webText = web.Source switch
                {
                    UrlWebViewSource url => url.Url,
                    HtmlWebViewSource html => "html: " + System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]*>", " ").Trim(),
                    null => "(no source)",
                    var other => other.GetType().Name,
                };
                output.Add(Node("WebView", web, webText?.Length > 200 ? webText[..200] + "…" : webText, null, _level));
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning)
                    output.Add(Node("Busy", busy, null, null, _level));
                return;
            case ItemsView:
            case ListView:
                WalkItems(element, depth, output);
                return;
            case TextCell textCell:
                output.Add(Node("Cell", textCell, Join(textCell.Text, textCell.Detail), null, _level));
                return;
        }

        // library stand-ins: check boxes and radio buttons (InputKit), content buttons (SimpleToolkit)
        var type = element.GetType();
        if (type.Assembly != typeof(Element).Assembly)
        {
            var checkedProperty = type.GetProperty("IsChecked", BindingFlags.Instance | BindingFlags.Public);
            if (checkedProperty?.PropertyType == typeof(bool) && (IsKind(type, "CheckBox") || IsKind(type, "RadioButton")))
            {
                var isChecked = (bool)checkedProperty.GetValue(element);
                var isRadio = IsKind(type, "RadioButton");
                var text = type.GetProperty("Text", BindingFlags.Instance | BindingFlags.Public)?.GetValue(element) as string;
                var mark = isRadio ? (isChecked ? "(o)" : "( )") : (isChecked ? "[x]" : "[ ]");
                var node = Node(isRadio ? "RadioButton" : "CheckBox", element, Join(mark, text), Disabled(element), _level);
                if (!string.IsNullOrEmpty(text))
                    node.Texts.Add((text, element));
                output.Add(node);
                return;
            }
            if (IsKind(type, "ContentButton") || (element is IButtonController && element is View))
            {
                var inner = new List<ScreenNode>();
                foreach (var child in _renderer.Children(element))
                    Walk(child, 0, inner);
                var texts = inner.SelectMany(n => n.Texts).Where(t => !string.IsNullOrWhiteSpace(t.Text)).ToList();
                var selectedProperty = type.GetProperty("IsSelected", BindingFlags.Instance | BindingFlags.Public);
                var isSelected = selectedProperty?.PropertyType == typeof(bool) && (bool)selectedProperty.GetValue(element);
                var node = Node(IsKind(type, "ContentButton") ? "ContentButton" : type.Name, element, null,
                    Join(isSelected ? "(selected)" : null, Disabled(element)), _level);
                node.Text = OneLine(string.Join(" | ", texts.Select(t => t.Text)));
                if (texts.Count == 0)
                    node.Text = ImageHint(element);
                node.Texts.AddRange(texts);
                if (string.IsNullOrEmpty(node.Name))
                    node.Name = inner.Select(n => n.Name).FirstOrDefault(n => n != null);
                output.Add(node);
                // inputs and other buttons inside stay on lines of their own
                foreach (var n in inner.Where(n => n.Kind is not ("Label" or "Image")))
                {
                    n.Depth += 1;
                    output.Add(n);
                }
                return;
            }
        }

        if (element is Image image && NameOf(image) != null)
        {
            output.Add(Node("Image", image, SourceName(image.Source), null, _level));
            return;
        }

        // a tappable element that shows no text: a line of its own so it can be seen and tapped
        var start = output.Count;
        foreach (var child in _renderer.Children(element))
            Walk(child, depth, output);
        if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
        {
            var shown = output.Skip(start).Any(n => n.Texts.Any(t => !string.IsNullOrWhiteSpace(t.Text)));
            if (!shown)
            {
                var node = Node("Tap", view, ImageHint(view), Disabled(view), _level);
                if (string.IsNullOrEmpty(node.Name))
                    node.Name = output.Skip(start).Select(n => n.Name).FirstOrDefault(n => n != null);
                output.Insert(start, node);
            }
        }
    }

    // the indentation of the lines being made: items of lists are indented under their list
    int _level;

    ScreenNode InputNode(string kind, InputView input, string text, string placeholder, bool password, int depth, List<ScreenNode> output)
    {
        string shown, note;
        if (!string.IsNullOrEmpty(text))
        {
            shown = password ? new string('•', text.Length) : text;
            note = null;
        }
        else if (!string.IsNullOrEmpty(placeholder))
        {
            shown = placeholder;
            note = "(placeholder)";
        }
        else
        {
            shown = null;
            note = "(empty)";
        }
        if (input.IsReadOnly)
            note = Join(note, "(read-only)");
        if (input.IsFocused)
            note = Join(note, "(focused)");
        note = Join(note, Disabled(input));
        var node = Node(kind, input, shown, note, _level);
        node.Texts.Clear();
        if (!string.IsNullOrEmpty(text))
            node.Texts.Add((text, input));
        if (!string.IsNullOrEmpty(placeholder))
            node.Texts.Add((placeholder, input));
        return node;
    }

    void WalkItems(Element itemsView, int depth, List<ScreenNode> output)
    {
        var entries = _renderer.Items(itemsView);
        var count = entries.Count(e => e.Role == "Item");
        var carouselPosition = itemsView is CarouselView carousel ? carousel.Position + 1 : 0;
        var summary = $"{count} item{(count == 1 ? "" : "s")}" + (carouselPosition > 0 && count > 0 ? $", showing {carouselPosition}" : "");
        var listNode = Node(itemsView.GetType().Name, itemsView, summary, null, _level);
        listNode.Kind = itemsView switch
        {
            CarouselView => "CarouselView",
            CollectionView => "CollectionView",
            ListView => "ListView",
            _ => itemsView.GetType().Name,
        };
        output.Add(listNode);
        var selected = SelectedItems(itemsView);
        var saved = _level;
        _level = saved + 1;
        try
        {
            foreach (var entry in entries)
            {
                // a carousel shows the item at its Position only
                if (carouselPosition > 0 && entry.Role == "Item" && entry.Index != carouselPosition)
                    continue;
                var inner = new List<ScreenNode>();
                _level = saved + 2;
                if (entry.View != null)
                {
                    ScanNames(entry.View);
                    Walk(entry.View, depth, inner);
                }
                _level = saved + 1;
                var labels = inner.Where(n => n.Kind is "Label" or "Cell").ToList();
                var texts = labels.SelectMany(n => n.Texts).Where(t => !string.IsNullOrWhiteSpace(t.Text)).ToList();
                var kind = entry.Role;
                var name = entry.Role == "Item" ? entry.Index.ToString() : null;
                var itemNode = new ScreenNode { Kind = kind, Name = name, Element = entry.View ?? itemsView, Item = entry, Depth = saved + 1 };
                if (entry.View is VisualElement { IsVisible: false })
                    continue;
                itemNode.Text = entry.View != null ? OneLine(string.Join(" | ", texts.Select(t => t.Text))) : OneLine(entry.FallbackText);
                if (entry.View == null && !string.IsNullOrEmpty(entry.FallbackText))
                    itemNode.Texts.Add((entry.FallbackText, itemsView));
                itemNode.Texts.AddRange(texts);
                var marks = new List<string>();
                if (entry.Role == "Item" && selected.Contains(entry.Item))
                    marks.Add("(selected)");
                itemNode.Note = marks.Count == 0 ? null : string.Join(" ", marks);
                // an empty header, footer or group header shows nothing
                if (entry.Role != "Item" && string.IsNullOrEmpty(itemNode.Text) && inner.All(n => n.Kind is "Label" or "Cell"))
                    continue;
                output.Add(itemNode);
                foreach (var n in inner.Where(n => n.Kind is not ("Label" or "Cell")))
                    output.Add(n);
            }
        }
        finally
        {
            _level = saved;
        }
    }

    static HashSet<object> SelectedItems(Element itemsView)
    {
        var set = new HashSet<object>(ReferenceEqualityComparer.Instance);
        switch (itemsView)
        {
            case SelectableItemsView selectable:
                if (selectable.SelectionMode == SelectionMode.Single && selectable.SelectedItem != null)
                    set.Add(selectable.SelectedItem);
                if (selectable.SelectionMode == SelectionMode.Multiple && selectable.SelectedItems != null)
                    foreach (var item in selectable.SelectedItems)
                        set.Add(item);
                break;
            case ListView list when list.SelectedItem != null:
                set.Add(list.SelectedItem);
                break;
        }
        return set;
    }

    static bool IsKind(Type type, string name)
    {
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            if (t.Name == name)
                return true;
        return false;
    }

    public static string LabelText(Label label)
    {
        if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
            return string.Concat(label.FormattedText.Spans.Select(s => ApplyTransform(s.Text, s.TextTransform == TextTransform.Default ? label.TextTransform : s.TextTransform)));
        return ApplyTransform(label.Text, label.TextTransform);
    }

    static string ApplyTransform(string text, TextTransform transform) => transform switch
    {
        TextTransform.Uppercase => text?.ToUpperInvariant(),
        TextTransform.Lowercase => text?.ToLowerInvariant(),
        _ => text,
    };

    static string ContentText(object content) => content switch
    {
        null => null,
        string s => s,
        Label l => LabelText(l),
        _ => content.ToString(),
    };

    static string SourceName(ImageSource source) => source switch
    {
        FileImageSource file => file.File,
        UriImageSource uri => uri.Uri?.ToString(),
        FontImageSource font => "font:" + string.Join("", (font.Glyph ?? "").Select(c => c < 128 ? c.ToString() : $"U+{(int)c:X4}")),
        null => null,
        _ => source.GetType().Name,
    };

    // the first image source shown inside the element (to tell icon-only buttons apart)
    string ImageHint(Element element)
    {
        foreach (var e in Descendants(element))
        {
            if (e is Image image && image.Source != null)
                return "(" + SourceName(image.Source) + ")";
            var sourceProperty = e.GetType().GetProperty("Source", BindingFlags.Instance | BindingFlags.Public);
            if (sourceProperty != null && typeof(ImageSource).IsAssignableFrom(sourceProperty.PropertyType) && sourceProperty.GetValue(e) is ImageSource source)
                return "(" + SourceName(source) + ")";
        }
        return null;
    }

    IEnumerable<Element> Descendants(Element element)
    {
        yield return element;
        foreach (var child in _renderer.Children(element))
            foreach (var d in Descendants(child))
                yield return d;
    }
}

static class ScreenNodeExtensions
{
    public static ScreenNode WithText(this ScreenNode node, string text, Element source)
    {
        if (!string.IsNullOrEmpty(text))
            node.Texts.Add((text, source));
        return node;
    }

    public static ScreenNode WithTexts(this ScreenNode node, IEnumerable<(string Text, Element Source)> texts)
    {
        foreach (var (text, source) in texts)
            if (!string.IsNullOrEmpty(text))
                node.Texts.Add((text, source));
        return node;
    }
}
