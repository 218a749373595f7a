// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: what a platform renderer does for content that MAUI
// only describes — the pages on screen (Shell's current ShellContent page, NavigationPage/TabbedPage current
// pages, modal pages), the page lifecycle (Appearing/Disappearing, NavigatedTo), and the item views of
// CollectionView/CarouselView/ListView made from their templates and cached per items view. A popup that is a
// page (shown over the current page) counts as a modal page for the lifecycle.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace selmeRex.Stubs.Host;

/// <summary>One realized entry of an items view: a group header, an item, or header/footer/empty view.</summary>
public sealed class RealizedItem
{
    public Element ItemsView { get; init; }
    public string Role { get; init; } // "Item", "Group", "Header", "Footer", "Empty"
    public object Item { get; init; }
    public int Index { get; init; } // 1-based among items (0 for others)
    public int GroupIndex { get; init; } // 0-based group of an item when grouped
    public int InGroupIndex { get; init; } // 0-based place of an item in its group
    public Element View { get; set; } // View, or Cell for ListView
    public DataTemplate Template { get; set; }
    public string FallbackText { get; set; } // when there is no template: the item's text
}

public sealed class Renderer
{
    sealed class ItemsCache
    {
        public IEnumerable Source;
        public object Shape; // template, grouping and header/footer objects the entries were made for
        public bool Dirty = true;
        public List<RealizedItem> Entries = new();
        public NotifyCollectionChangedEventHandler Handler;
        public List<INotifyCollectionChanged> Subscribed = new();
        public int ScrolledTo = -1; // the carousel position last reported by Scrolled
    }

    readonly ConditionalWeakTable<Element, ItemsCache> _caches = new();
    readonly ConditionalWeakTable<Element, RealizedItem> _itemOfView = new();
    readonly Action<Exception, string> _report;
    List<Page> _displayed = new();
    bool _changed;

    static readonly PropertyInfo HasNavigatedToProperty =
        typeof(Page).GetProperty("HasNavigatedTo", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    static readonly MethodInfo SendNavigatedToMethod =
        typeof(Page).GetMethod("SendNavigatedTo", BindingFlags.Instance | BindingFlags.NonPublic);

    readonly Func<List<Element>> _popups;

    static readonly bool Debug = Environment.GetEnvironmentVariable("HOST_DEBUG") == "1";
    readonly HashSet<Page> _debugWatched = new();

    public Renderer(Action<Exception, string> report, Func<List<Element>> popups = null)
    {
        _report = report;
        _popups = popups ?? (() => new List<Element>());
    }

    /// <summary>Raised NavigatedTo itself for a Shell page MAUI had not raised it for (counts, for the report).</summary>
    public int RaisedNavigatedTo { get; private set; }

    /// <summary>The pages currently on screen, outermost first (the top layer: a popup page, else the top modal page,
    /// else the window's page).</summary>
    public IReadOnlyList<Page> Displayed => _displayed;

    /// <summary>The innermost page a container shows (creating Shell content as a renderer would).</summary>
    public Page Leaf(Page page)
    {
        var chain = Chain(page);
        return chain.Count == 0 ? page : chain[^1];
    }

    /// <summary>The page and the pages it shows inside it, outermost first.</summary>
    public List<Page> Chain(Page page)
    {
        var chain = new List<Page>();
        var guard = 0;
        while (page != null && guard++ < 32)
        {
            chain.Add(page);
            page = Inner(page);
        }
        return chain;
    }

    Page Inner(Page page)
    {
        switch (page)
        {
            case Shell shell:
                EnsureShellContent(shell);
                // the page of the current section's stack (Shell.CurrentPage would be a modal page on top)
                var section = shell.CurrentItem?.CurrentItem;
                if (section == null)
                    return shell.CurrentPage;
                var stack = section.Stack;
                if (stack.Count > 1 && stack[^1] != null)
                    return stack[^1];
                return ((IShellContentController)section.CurrentItem)?.Page ?? shell.CurrentPage;
            case NavigationPage navigation:
                return navigation.CurrentPage;
            case FlyoutPage flyout:
                return flyout.Detail;
            case TabbedPage tabbed:
                return tabbed.CurrentPage;
            default:
                return null;
        }
    }

    /// <summary>The size of the screen in device-independent units (set by the host from the display).</summary>
    public Size ScreenSize { get; set; } = new(1080 / 2.75, 2340 / 2.75);

    void GiveFrame(Page page)
    {
        if (page.Width > 0 && page.Height > 0)
            return;
        try
        {
            page.Layout(new Rect(0, 0, ScreenSize.Width, ScreenSize.Height));
            _changed = true;
        }
        catch (Exception ex)
        {
            _report(ex, $"sizing {page.GetType().Name} (SizeChanged)");
        }
    }

    void EnsureShellContent(Shell shell)
    {
        var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
        if (content == null)
            return;
        var controller = (IShellContentController)content;
        if (controller.Page != null)
            return;
        try
        {
            controller.GetOrCreateContent();
            _changed = true;
        }
        catch (Exception ex)
        {
            _report(ex, $"creating the page of ShellContent '{content.Title ?? content.Route}'");
        }
    }

    /// <summary>The window's layers: its page, then each modal page (bottom to top).</summary>
    public static List<Page> Layers(Window window)
    {
        var layers = new List<Page>();
        if (window?.Page == null)
            return layers;
        layers.Add(window.Page);
        foreach (var modal in window.Navigation.ModalStack)
            if (modal != null && !layers.Contains(modal))
                layers.Add(modal);
        return layers;
    }

    /// <summary>
    /// Brings the screen up to date as a renderer would: creates the content of the pages on screen and fires
    /// Appearing/Disappearing on pages that became/stopped being current. With <paramref name="final"/> (the app
    /// has settled) it also raises NavigatedTo on a Shell page MAUI left without it. Returns whether it did anything.
    /// </summary>
    public bool Sync(Window window, bool final)
    {
        _changed = false;
        var layers = Layers(window);
        // a popup that is a page (shown over the current page like a modal page) is the page on screen
        var popupPage = _popups().OfType<Page>().LastOrDefault();
        var now = popupPage != null ? Chain(popupPage) : layers.Count == 0 ? new List<Page>() : Chain(layers[^1]);

        var gone = _displayed.Where(p => !now.Contains(p)).Reverse().ToList();
        var come = now.Where(p => !_displayed.Contains(p)).ToList();
        if (Debug)
            foreach (var p in now.Where(p => _debugWatched.Add(p)))
            {
                p.Appearing += (_, _) => Console.Error.WriteLine($"[host] {p.GetType().Name}.Appearing from {new System.Diagnostics.StackTrace().GetFrames().Skip(1).Select(f => f.GetMethod()?.DeclaringType?.Name + "." + f.GetMethod()?.Name).Where(n => !n.StartsWith("Page.") && !n.StartsWith("<")).Take(4).Aggregate((a, b) => a + " < " + b)}");
                p.Disappearing += (_, _) => Console.Error.WriteLine($"[host] {p.GetType().Name}.Disappearing from {new System.Diagnostics.StackTrace().GetFrames().Skip(1).Select(f => f.GetMethod()?.DeclaringType?.Name + "." + f.GetMethod()?.Name).Where(n => !n.StartsWith("Page.") && !n.StartsWith("<")).Take(4).Aggregate((a, b) => a + " < " + b)}");
            }
        if (Debug && (gone.Count > 0 || come.Count > 0))
            Console.Error.WriteLine($"[host] pages gone: {string.Join(",", gone.Select(p => p.GetType().Name + (p.HasAppeared() ? "(appeared)" : "")))} come: {string.Join(",", come.Select(p => p.GetType().Name + (p.HasAppeared() ? "(appeared)" : "")))}");
        _displayed = now;
        // a container page still in the window (under a modal page or popup page) is left alone: it would pass
        // Disappearing on to its current page, which may be the modal page itself (Shell)
        var inWindow = new HashSet<Page>(layers.SelectMany(Chain));
        foreach (var page in gone)
        {
            if (!page.HasAppeared())
                continue;
            if (page is Shell or NavigationPage or TabbedPage or FlyoutPage && inWindow.Contains(page))
                continue;
            try { ((IPageController)page).SendDisappearing(); _changed = true; }
            catch (Exception ex) { _report(ex, $"{page.GetType().Name}.OnDisappearing"); }
        }
        // the pages on screen fill the screen (only their own frame: their children get no layout, no handlers)
        foreach (var page in now.Concat(layers))
            GiveFrame(page);
        foreach (var page in come)
        {
            if (page.HasAppeared())
                continue;
            try { ((IPageController)page).SendAppearing(); _changed = true; }
            catch (Exception ex) { _report(ex, $"{page.GetType().Name}.OnAppearing"); }
        }

        if (final)
        {
            for (var i = 1; i < now.Count; i++)
            {
                if (now[i - 1] is not Shell shell || HasNavigatedToProperty == null || SendNavigatedToMethod == null)
                    continue;
                var page = now[i];
                if ((bool)HasNavigatedToProperty.GetValue(page))
                    continue;
                try
                {
                    var args = (NavigatedToEventArgs)Activator.CreateInstance(typeof(NavigatedToEventArgs),
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                        new object[] { null, NavigationType.Replace }, null);
                    SendNavigatedToMethod.Invoke(page, new object[] { args });
                    RaisedNavigatedTo++;
                    if (Debug)
                        Console.Error.WriteLine($"[host] raised NavigatedTo on {page.GetType().Name}");
                    _changed = true;
                }
                catch (TargetInvocationException ex)
                {
                    _report(ex.InnerException ?? ex, $"{page.GetType().Name}.OnNavigatedTo");
                }
            }
        }

        // realize the item views of the lists on screen (their creation may start work of the app)
        foreach (var layer in layers)
        {
            var leaf = Leaf(layer);
            RealizeIn(leaf, 0);
            if (layer is Shell shell && leaf != shell)
                RealizeIn(shell, 0, skipPages: true);
        }
        return _changed;
    }

    void RealizeIn(Element element, int depth, bool skipPages = false)
    {
        if (element == null || depth > 200)
            return;
        if (element is VisualElement visual && !visual.IsVisible)
            return;
        if (skipPages && element is Page && depth > 0)
            return;
        foreach (var child in Children(element))
            RealizeIn(child, depth + 1, skipPages);
    }

    /// <summary>
    /// The children a renderer would show for the element: item views for lists (made here), the content of
    /// cells, else MAUI's visual children. Pages inside containers are not children (see Chain).
    /// </summary>
    public IEnumerable<Element> Children(Element element)
    {
        switch (element)
        {
            case ItemsView items:
                return Items(items).Select(e => e.View).Where(v => v != null);
            case ListView list:
                return Items(list).Select(e => e.View).Where(v => v != null);
            case ViewCell cell:
                return cell.View == null ? Array.Empty<Element>() : new Element[] { cell.View };
            case Shell:
            case NavigationPage:
            case MultiPage<Page>:
            case FlyoutPage:
                return Array.Empty<Element>();
        }
        if (element is IVisualTreeElement tree)
            return tree.GetVisualChildren().OfType<Element>().ToList();
        return Array.Empty<Element>();
    }

    /// <summary>The item the view was made for, when the view is the root of a list item.</summary>
    public RealizedItem ItemOf(Element view) => view != null && _itemOfView.TryGetValue(view, out var item) ? item : null;

    /// <summary>The realized entries of an items view (CollectionView, CarouselView, ListView), made or reused.</summary>
    public IReadOnlyList<RealizedItem> Items(Element itemsView)
    {
        var cache = _caches.GetValue(itemsView, v => NewCache(v));
        var source = ItemsSourceOf(itemsView);
        if (!ReferenceEquals(source, cache.Source))
        {
            Unsubscribe(cache);
            cache.Source = source;
            cache.Dirty = true;
        }
        var shape = ShapeOf(itemsView);
        if (!Equals(shape, cache.Shape))
        {
            cache.Shape = shape;
            cache.Dirty = true;
        }
        if (cache.Dirty)
        {
            cache.Dirty = false;
            Rebuild(itemsView, cache);
            _changed = true;
            cache.ScrolledTo = -1;
        }
        if (itemsView is CarouselView carousel)
            ShowCarouselPosition(carousel, cache);
        return cache.Entries;
    }

    // as a platform carousel does once it shows an item: the current item follows the position and Scrolled is raised
    static void ShowCarouselPosition(CarouselView carousel, ItemsCache cache)
    {
        var items = carousel.ItemsSource?.Cast<object>().ToList();
        if (items == null || carousel.Position < 0 || carousel.Position >= items.Count || cache.ScrolledTo == carousel.Position)
            return;
        cache.ScrolledTo = carousel.Position;
        if (!Equals(carousel.CurrentItem, items[carousel.Position]))
            carousel.CurrentItem = items[carousel.Position];
        carousel.SendScrolled(new ItemsViewScrolledEventArgs
        {
            CenterItemIndex = carousel.Position,
            FirstVisibleItemIndex = carousel.Position,
            LastVisibleItemIndex = carousel.Position
        });
    }

    ItemsCache NewCache(Element itemsView)
    {
        var cache = new ItemsCache();
        cache.Handler = (_, _) => cache.Dirty = true;
        return cache;
    }

    static void Unsubscribe(ItemsCache cache)
    {
        foreach (var source in cache.Subscribed)
            source.CollectionChanged -= cache.Handler;
        cache.Subscribed.Clear();
    }

    static IEnumerable ItemsSourceOf(Element itemsView) => itemsView switch
    {
        ItemsView items => items.ItemsSource,
        ListView list => list.ItemsSource,
        _ => null,
    };

    // everything besides the source that decides which views the entries are made of
    static object ShapeOf(Element itemsView) => itemsView switch
    {
        GroupableItemsView g => (g.ItemTemplate, g.IsGrouped, g.GroupHeaderTemplate, g.Header, g.HeaderTemplate, g.Footer, g.FooterTemplate, g.EmptyView, g.EmptyViewTemplate),
        StructuredItemsView s => (s.ItemTemplate, false, (DataTemplate)null, s.Header, s.HeaderTemplate, s.Footer, s.FooterTemplate, s.EmptyView, s.EmptyViewTemplate),
        ItemsView i => (i.ItemTemplate, false, (DataTemplate)null, (object)null, (DataTemplate)null, (object)null, (DataTemplate)null, i.EmptyView, i.EmptyViewTemplate),
        ListView l => (l.ItemTemplate, l.IsGroupingEnabled, l.GroupHeaderTemplate, l.Header, l.HeaderTemplate, l.Footer, l.FooterTemplate, (object)null, (DataTemplate)null),
        _ => null,
    };

    void Rebuild(Element itemsView, ItemsCache cache)
    {
        var old = cache.Entries;
        var fresh = new List<RealizedItem>();
        Unsubscribe(cache);
        var source = cache.Source;
        if (source is INotifyCollectionChanged observable)
        {
            observable.CollectionChanged += cache.Handler;
            cache.Subscribed.Add(observable);
        }

        DataTemplate itemTemplate = null, groupTemplate = null;
        bool grouped = false;
        object header = null, footer = null, empty = null;
        DataTemplate headerTemplate = null, footerTemplate = null, emptyTemplate = null;
        switch (itemsView)
        {
            case ItemsView items:
                itemTemplate = items.ItemTemplate;
                empty = items.EmptyView;
                emptyTemplate = items.EmptyViewTemplate;
                if (items is StructuredItemsView structured)
                {
                    header = structured.Header; headerTemplate = structured.HeaderTemplate;
                    footer = structured.Footer; footerTemplate = structured.FooterTemplate;
                }
                if (items is GroupableItemsView groupable && groupable.IsGrouped)
                {
                    grouped = true;
                    groupTemplate = groupable.GroupHeaderTemplate;
                }
                break;
            case ListView list:
                itemTemplate = list.ItemTemplate;
                grouped = list.IsGroupingEnabled;
                groupTemplate = list.GroupHeaderTemplate;
                break;
        }

        // ListView makes its header and footer itself (HeaderElement/FooterElement)
        if (itemsView is ListView lv)
        {
            if (lv.HeaderElement != null)
                fresh.Add(new RealizedItem { ItemsView = itemsView, Role = "Header", View = lv.HeaderElement });
        }
        else if (header != null)
            fresh.Add(MakeSingle(itemsView, "Header", header, headerTemplate, old));

        var index = 0;
        var itemCount = 0;
        var groupIndex = -1;
        if (source != null)
        {
            foreach (var entry in source)
            {
                if (grouped && entry is IEnumerable group && entry is not string)
                {
                    if (group is INotifyCollectionChanged groupObservable)
                    {
                        groupObservable.CollectionChanged += cache.Handler;
                        cache.Subscribed.Add(groupObservable);
                    }
                    groupIndex++;
                    fresh.Add(MakeEntry(itemsView, "Group", entry, 0, groupTemplate, old, groupIndex, 0));
                    var inGroup = 0;
                    foreach (var item in group)
                    {
                        fresh.Add(MakeEntry(itemsView, "Item", item, ++index, itemTemplate, old, groupIndex, inGroup++));
                        itemCount++;
                    }
                }
                else
                {
                    fresh.Add(MakeEntry(itemsView, "Item", entry, ++index, itemTemplate, old, 0, index - 1));
                    itemCount++;
                }
            }
        }

        if (itemCount == 0 && (empty != null || emptyTemplate != null))
            fresh.Add(MakeSingle(itemsView, "Empty", empty, emptyTemplate, old));

        if (itemsView is ListView lv2)
        {
            if (lv2.FooterElement != null)
                fresh.Add(new RealizedItem { ItemsView = itemsView, Role = "Footer", View = lv2.FooterElement });
        }
        else if (footer != null)
            fresh.Add(MakeSingle(itemsView, "Footer", footer, footerTemplate, old));

        // views no longer used leave the items view
        foreach (var gone in old.Where(o => o.View != null && !fresh.Any(f => ReferenceEquals(f.View, o.View))))
        {
            if (gone.Role is "Item" or "Group" || gone.Template != null)
            {
                try { itemsView.RemoveLogicalChild(gone.View); } catch { }
            }
        }
        cache.Entries = fresh;
    }

    RealizedItem MakeSingle(Element itemsView, string role, object content, DataTemplate template, List<RealizedItem> old)
    {
        var reuse = old.FirstOrDefault(o => o.Role == role && ReferenceEquals(o.Item, content) && o.Template == template);
        if (reuse != null)
            return reuse;
        var entry = new RealizedItem { ItemsView = itemsView, Role = role, Item = content, Template = template };
        if (template != null)
        {
            entry.View = Create(itemsView, template, content, role);
        }
        else if (content is View view)
        {
            entry.View = view;
            if (view.Parent == null)
                itemsView.AddLogicalChild(view);
        }
        else
            entry.FallbackText = content?.ToString();
        if (entry.View != null)
            _itemOfView.AddOrUpdate(entry.View, entry);
        return entry;
    }

    RealizedItem MakeEntry(Element itemsView, string role, object item, int index, DataTemplate template, List<RealizedItem> old, int groupIndex, int inGroupIndex)
    {
        var chosen = template;
        if (template is DataTemplateSelector selector)
        {
            try { chosen = selector.SelectTemplate(item, itemsView); }
            catch (Exception ex) { _report(ex, $"{selector.GetType().Name}.SelectTemplate"); chosen = null; }
        }
        var reuse = old.FirstOrDefault(o => o.Role == role && ReferenceEquals(o.Item, item) && o.Template == chosen && o.Index == index)
            ?? old.FirstOrDefault(o => o.Role == role && ReferenceEquals(o.Item, item) && o.Template == chosen && item != null && !item.GetType().IsValueType);
        if (reuse != null)
        {
            var moved = new RealizedItem { ItemsView = itemsView, Role = role, Item = item, Index = index, GroupIndex = groupIndex, InGroupIndex = inGroupIndex, View = reuse.View, Template = chosen, FallbackText = reuse.FallbackText };
            if (moved.View != null)
                _itemOfView.AddOrUpdate(moved.View, moved);
            old.Remove(reuse);
            old.Add(moved); // keep its view from being removed
            return moved;
        }
        var entry = new RealizedItem { ItemsView = itemsView, Role = role, Item = item, Index = index, GroupIndex = groupIndex, InGroupIndex = inGroupIndex, Template = chosen };
        if (chosen != null)
            entry.View = Create(itemsView, chosen, item, role);
        else if (itemsView is ListView list && role == "Item")
            entry.View = CreateDefaultCell(list, item);
        else if (itemsView is ListView list2 && role == "Group")
            entry.FallbackText = list2.GetDisplayTextFromGroup(item) ?? item?.ToString();
        else
            entry.FallbackText = item?.ToString();
        if (entry.View != null)
            _itemOfView.AddOrUpdate(entry.View, entry);
        return entry;
    }

    Element CreateDefaultCell(ListView list, object item)
    {
        try
        {
            var cell = list.CreateDefaultCell(item);
            cell.BindingContext = item;
            list.AddLogicalChild(cell);
            return cell;
        }
        catch (Exception ex)
        {
            _report(ex, "ListView.CreateDefaultCell");
            return null;
        }
    }

    Element Create(Element itemsView, DataTemplate template, object item, string role)
    {
        try
        {
            var content = template.CreateContent();
            if (content is not Element element)
                return null;
            element.BindingContext = item;
            itemsView.AddLogicalChild(element);
            return element;
        }
        catch (Exception ex)
        {
            _report(ex, $"creating a {role.ToLowerInvariant()} of {itemsView.GetType().Name} from its template");
            return null;
        }
    }
}

static class PageExtensions
{
    static readonly PropertyInfo HasAppearedProperty =
        typeof(Page).GetProperty("HasAppeared", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    public static bool HasAppeared(this Page page) => HasAppearedProperty != null && (bool)HasAppearedProperty.GetValue(page);
}
