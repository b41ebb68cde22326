// Stands in for the phone's screen and touch: prints the current page (and the popup, sheet or alert over it) as text,
// and does what the user does on it (tap, type, toggle, pick, back).
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Obverio.App.Banca.Host;

public partial class Phone
{
    /// <summary>What is shown over the page, bottom first: the platform's alerts here, popups and sheets in the app part.</summary>
    protected virtual IEnumerable<Element> Overlays() => _dialogs;

    /// <summary>The page on screen: the modal page on top, else the Shell's current page.</summary>
    public Page CurrentPage => Ui(() => Window?.Navigation.ModalStack.LastOrDefault() ?? Window?.Page) switch
    {
        // the platform shows the Shell's current tab: its page is made from the content's template
        Shell s => s.CurrentPage ?? (s.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController c ? Ui(c.GetOrCreateContent) : s),
        NavigationPage n => n.CurrentPage,
        var p => p,
    };

    /// <summary>What the user touches: the topmost overlay, else the page.</summary>
    public Element Top => Ui(() => Overlays().LastOrDefault() ?? CurrentPage);

    /// <summary>The screen as text.</summary>
    public string Show() => Ui(Screen);

    string Screen()
    {
        ShowsAll();
        var page = CurrentPage;
        if (page == null) return "(sin ventana)";
        var sb = new StringBuilder();
        if (Window.Page is Shell shell && Window.Navigation.ModalStack.Count == 0 && Shell.GetTabBarIsVisible(page) && shell.CurrentItem?.Items.Count > 1)
            sb.AppendLine("pestañas: " + string.Join("  ", shell.CurrentItem.Items.Where(i => i.IsVisible).Select(i => i == shell.CurrentItem.CurrentItem ? $"[{i.Title}]" : i.Title)));
        Write(page, sb);
        foreach (var o in Overlays())
        {
            sb.AppendLine("──────── encima: " + (o is Page d && _dialogs.Contains(d) ? "alerta" : o.GetType().Name) + " ────────");
            Write(o, sb);
        }
        foreach (var note in DeviceNotes()) sb.AppendLine(note);
        return sb.ToString().TrimEnd();
    }

    void Write(Element root, StringBuilder sb)
    {
        if (root is Page p) sb.AppendLine($"== {(string.IsNullOrEmpty(p.Title) ? p.GetType().Name : p.Title)} ({p.GetType().Name}) ==");
        string bullet = null;
        foreach (var (e, depth) in Visible(root))
        {
            // a list item: its first line gets the bullet (► the carousel's current one)
            if (_items.TryGetValue(e, out var it)) bullet = (it.current ? "► " : "- ") + (Tappable(e) ? "(tocar) " : "");
            var line = Describe(e);
            if (line == null) continue;
            sb.Append(' ', 2 * Math.Max(0, depth - 1)).Append(bullet ?? (depth > 0 ? "  " : "")).AppendLine(line);
            bullet = null;
        }
    }

    /// <summary>What the device waits for from the user (the camera, the fingerprint sensor…).</summary>
    protected virtual IEnumerable<string> DeviceNotes()
    {
        if (_photo != null) yield return "(dispositivo) la cámara está abierta: photo <archivo>  (back cancela)";
    }

    protected virtual string Describe(Element e)
    {
        var n = NameOf(e) is { } name ? "  #" + name : "";
        var tap = Tappable(e) && !_items.TryGetValue(e, out _) ? "  (tocar)" : "";
        return e switch
        {
            _ when IsLoading(e) => "(cargando…)",
            Label l => string.IsNullOrWhiteSpace(Text(l)) ? (tap == "" ? null : "(tocar)" + n) : Glyphs(Text(l)) + tap + n,
            Button b => $"[{b.Text}]{(b.IsEnabled ? "" : " (inactivo)")}{n}",
            ImageButton => "[imagen]" + n,
            Entry en => $"{Caption(en)}: \"{(en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text)}\"{n}",
            Editor ed => $"{Caption(ed)}: \"{ed.Text}\"{n}",
            Switch sw => $"({(sw.IsToggled ? "sí" : "no")}){n}",
            CheckBox cb => $"[{(cb.IsChecked ? "x" : " ")}]{n}",
            RadioButton rb => $"({(rb.IsChecked ? "•" : " ")}) {rb.Content}{n}",
            Picker pk => $"▾ {pk.Title}: {(pk.SelectedIndex >= 0 ? pk.GetItemsAsArray().ElementAtOrDefault(pk.SelectedIndex) : "-")}  (opciones: {string.Join(" | ", pk.GetItemsAsArray())}){n}",
            DatePicker dp => $"▾ fecha: {dp.Date:dd/MM/yyyy}{n}",
            WebView wv => $"(web: {(wv.Source as UrlWebViewSource)?.Url ?? "html"}){n}",
            Image => tap == "" ? null : "(imagen)" + tap + n,
            Span => null,
            _ => tap == "" ? null : "(tocar)" + n,
        };
    }

    /// <summary>A busy indicator (the app's Loading overlay); what it covers is not shown.</summary>
    static bool IsLoading(Element e) => e is ActivityIndicator { IsRunning: true } || e.GetType().Name == "Loading";

    /// <summary>The app is working: the page on top shows its busy indicator and waits for no answer from the user.</summary>
    bool Busy() => Top is Page top && !Overlays().Any() && !DeviceNotes().Any() && Walk(top).Any(e => e is VisualElement { IsVisible: true } && IsLoading(e));

    static string Caption(InputView v) => string.IsNullOrEmpty(v.Placeholder) ? "entrada" : v.Placeholder;

    /// <summary>An icon font's glyphs (private use characters) are written as U+E998; the user types them so too.</summary>
    static string Glyphs(string t) => System.Text.RegularExpressions.Regex.Replace(t, "[\uE000-\uF8FF]", m => $"U+{(int)m.Value[0]:X4}");

    static string Text(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

    /// <summary>What is on the screen: the page, then what is over it.</summary>
    protected IEnumerable<Element> Showing() => Walk(CurrentPage).Concat(Overlays().SelectMany(Walk));

    /// <summary>What is on the screen under <paramref name="root"/>, in reading order.</summary>
    protected IEnumerable<Element> Walk(Element root) => root == null ? Enumerable.Empty<Element>() : Visible(root).Select(x => x.Item1);

    IEnumerable<(Element, int)> Visible(Element root, int depth = 0)
    {
        yield return (root, depth);
        if (root is VisualElement { IsVisible: false } || IsLoading(root)) yield break;
        if (root is Label { FormattedText: { } fs })
            foreach (var s in fs.Spans) yield return (s, depth);
        foreach (var (child, d) in Children(root, depth))
            if (child is not VisualElement { IsVisible: false })
                foreach (var x in Visible(child, d)) yield return x;
    }

    IEnumerable<(Element, int)> Children(Element e, int depth)
    {
        if (e is ItemsView iv)
        {
            Lays(iv);
            if (iv is StructuredItemsView { Header: View h }) yield return (h, depth);
            else if (iv is StructuredItemsView { Header: { } hd, HeaderTemplate: { } ht }) yield return (_headers.GetValue(iv, _ => Realize(ht, hd, iv)), depth);
            foreach (var v in Items(iv)) yield return (v, depth + 1);
            if (iv is StructuredItemsView { Footer: View f }) yield return (f, depth);
        }
        else if (e is ListView lv)
        {
            foreach (var item in lv.ItemsSource ?? Array.Empty<object>()) yield return (Realize(lv, lv.ItemTemplate, item, false), depth + 1);
        }
        else if (e is Layout l && BindableLayout.GetItemsSource(l) != null)
        {
            foreach (var c in l.Children.OfType<Element>()) yield return (c, depth + 1);
        }
        else if (e is not Shell)
            foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) yield return (c, depth);
    }

    // the item views the platform realizes from the templates, kept so that what the screen showed is what the user taps
    readonly ConditionalWeakTable<Element, Dictionary<object, View>> _realized = new();
    readonly ConditionalWeakTable<Element, Item> _items = new();
    readonly ConditionalWeakTable<ItemsView, View> _headers = new();
    readonly ConditionalWeakTable<ItemsView, object> _laid = new();

    /// <summary>The item views of a CollectionView or CarouselView, made from its template (► the carousel's current one).</summary>
    IEnumerable<View> Items(ItemsView iv)
    {
        var i = 0;
        foreach (var item in iv.ItemsSource ?? Array.Empty<object>())
        {
            var current = iv is CarouselView cv && (cv.CurrentItem != null ? Equals(cv.CurrentItem, item) : cv.Position == i);
            i++;
            yield return Realize(iv, iv.ItemTemplate, item, current);
        }
    }

    /// <summary>A list the window holds (or the screen shows): as the platform does, its item views are laid out and bound on
    /// the UI thread right after its items source is set or changes, not when the screen is printed.</summary>
    void Lays(Element e)
    {
        if (e is not ItemsView iv || !_laid.TryAdd(iv, null)) return;
        System.Collections.Specialized.INotifyCollectionChanged source = null;
        void Changed(object _, EventArgs __) => _ui.Dispatch(() => { if (iv is CarouselView cv) Keep(cv); Items(iv).Count(); });
        void Source()
        {
            if (source != null) source.CollectionChanged -= Changed;
            if ((source = iv.ItemsSource as System.Collections.Specialized.INotifyCollectionChanged) != null) source.CollectionChanged += Changed;
            Changed(null, null);
        }
        iv.PropertyChanged += (_, a) => { if (a.PropertyName == nameof(ItemsView.ItemsSource)) Source(); };
        Source();
    }

    /// <summary>A header made from the header template, bound to the header's data.</summary>
    static View Realize(DataTemplate template, object data, Element owner)
    {
        var v = (View)template.CreateContent();
        (v.BindingContext, v.Parent) = (data, owner);
        return v;
    }
    sealed record Item(Element owner, object item, ViewCell cell) { public bool current; }

    View Realize(Element owner, DataTemplate template, object item, bool current)
    {
        var views = _realized.GetOrCreateValue(owner);
        if (!views.TryGetValue(item ?? "", out var view))
        {
            if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, owner);
            var content = template?.CreateContent() ?? new Label { Text = item?.ToString() };
            var cell = content as ViewCell;
            ((Element)content).BindingContext = item;
            ((Element)content).Parent = owner;
            views[item ?? ""] = view = cell?.View ?? (View)content;
            _items.AddOrUpdate(view, new Item(owner, item, cell));
        }
        _items.TryGetValue(view, out var info);
        info.current = current;
        return view;
    }

    // ---- names ----

    readonly ConditionalWeakTable<Element, Named> _names = new();
    readonly ConditionalWeakTable<Element, object> _scanned = new();
    sealed record Named(string name, Element owner);

    /// <summary>The element's x:Name, from the fields that XAML and code-built pages keep (or its StyleId); inside a named
    /// control of the app, the control's name first ("EntryEmail._entry").</summary>
    string NameOf(Element e)
    {
        static bool Ours(Type t) => !t.Assembly.FullName!.StartsWith("Microsoft.Maui");
        for (var p = e; p != null; p = p.Parent)
            if (Ours(p.GetType()) && !_scanned.TryGetValue(p, out _))
            {
                _scanned.Add(p, null);
                for (var t = p.GetType(); Ours(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<') && f.GetValue(p) is Element el && el != p)
                            _names.AddOrUpdate(el, new Named(f.Name, p));
            }
        if (!_names.TryGetValue(e, out var n)) return string.IsNullOrEmpty(e.StyleId) ? null : e.StyleId;
        return n.owner is not Page && NameOf(n.owner) is { } owner ? owner + "." + n.name : n.name;
    }

    // ---- touch ----

    static IList<IGestureRecognizer> Gestures(Element e) => (e as View)?.GestureRecognizers ?? (e as Span)?.GestureRecognizers;

    bool Tappable(Element e) => e is Button or ImageButton or CheckBox or RadioButton or Switch or SwipeItemView
        || Gestures(e)?.Any(g => g is TapGestureRecognizer) == true
        || (_items.TryGetValue(e, out var i) && i.owner is ListView or SelectableItemsView { SelectionMode: not SelectionMode.None });

    /// <summary>Finds what the user means on the top layer: an x:Name, else a text (whole, then part: label, button,
    /// placeholder, picker title), else "#n", the n-th list item. Of several, the last, which is drawn over the others,
    /// unless "@n" after it asks for the n-th.</summary>
    Element Find(string what, Func<Element, bool> kind, Element root = null)
    {
        what = System.Text.RegularExpressions.Regex.Replace(what.Trim(), @"U\+([0-9A-Fa-f]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        // "#n text": the text inside the n-th list item
        if (root == null && System.Text.RegularExpressions.Regex.Match(what, @"^#(\d+)\s+(.+)$") is { Success: true } m)
            return Walk(Top).Where(e => _items.TryGetValue(e, out _)).ElementAtOrDefault(int.Parse(m.Groups[1].Value) - 1) is { } row ? Find(m.Groups[2].Value, kind, row) : null;
        // "what @n": the n-th of several alike, in reading order: of those that match, or of what lies inside them
        var alike = System.Text.RegularExpressions.Regex.Match(what, @"^(.*\S)\s+@(\d+)$");
        if (alike.Success) what = alike.Groups[1].Value;
        var all = Walk(root ?? Top).Where(e => e is not VisualElement { IsVisible: false }).ToList();
        string Words(Element e) => (e switch { Label l => Text(l), Span s => s.Text, Button b => b.Text, RadioButton r => r.Content?.ToString(), InputView i => i.Placeholder, Picker p => p.Title, Image => "(imagen)", _ => null })?.Trim();
        var ways = new Func<Element, bool>[]
        {
            e => string.Equals(NameOf(e), what, StringComparison.OrdinalIgnoreCase),
            e => NameOf(e)?.Split('.').Contains(what, StringComparer.OrdinalIgnoreCase) == true,
            e => string.Equals(Words(e), what, StringComparison.OrdinalIgnoreCase),
            e => Words(e)?.Contains(what, StringComparison.OrdinalIgnoreCase) == true,
        };
        if (alike.Success)
            return ways.Select(way => all.Where(way).SelectMany(Walk).Distinct().Where(kind).ToList()).FirstOrDefault(l => l.Count > 0)
                ?.ElementAtOrDefault(int.Parse(alike.Groups[2].Value) - 1);
        var found = ways.Select(way => all.Where(way).LastOrDefault(kind)).FirstOrDefault(e => e != null);
        // "#n": the n-th list item, or what of that kind is inside it
        if (found == null && what.StartsWith('#') && int.TryParse(what[1..], out var n))
            found = all.Where(e => _items.TryGetValue(e, out _)).ElementAtOrDefault(n - 1) is { } item ? Walk(item).FirstOrDefault(kind) : null;
        return found;
    }

    /// <summary>The element, or the nearest one around it on its page, that is <paramref name="what"/>.</summary>
    static Element Around(Element e, Func<Element, bool> what)
    {
        for (var p = e; p != null && p is not Page; p = p.Parent)
            if (what(p)) return p;
        return null;
    }

    /// <summary>The element, or the nearest one around it that takes a tap, or the radio button beside its label.</summary>
    Element Actionable(Element e) => Around(e, Tappable) ?? Radio(e);

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    public string Tap(string what) => Touch(() =>
    {
        // the tab bar (when shown, with nothing over the page): a tab by its title
        if (!Overlays().Any() && Shell.GetTabBarIsVisible(CurrentPage) && Section(what) is { } tab) { Propose(tab); return; }
        var target = Actionable(Find(what, x => Actionable(x) != null) ?? throw new HostException($"no hay nada tocable con \"{what}\""));
        if (target is Button { IsEnabled: false } off) throw new HostException($"\"{off.Text}\" está inactivo");
        if (target is IButtonController b) { b.SendPressed(); b.SendReleased(); b.SendClicked(); }
        else if (target is CheckBox cb) cb.IsChecked = !cb.IsChecked;
        else if (target is RadioButton rb) rb.IsChecked = true;
        else if (target is Switch sw) sw.IsToggled = !sw.IsToggled;
        else if (target is SwipeItemView swipe) ((Microsoft.Maui.ISwipeItem)swipe).OnInvoked(); // swiped open, then touched
        else if (Gestures(target)?.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
        {
            var view = target as View ?? target.Parent?.Parent as View; // a span: its label
            SendTapped.Invoke(tap, SendTapped.GetParameters().Length == 1 ? new object[] { view } : new object[] { view, null });
        }
        else if (_items.TryGetValue(target, out var info))
        {
            // a row tap selects the row once (NotifyRowTapped), as the platform's does
            if (info.owner is ListView lv) lv.NotifyRowTapped(0, lv.ItemsSource.Cast<object>().ToList().IndexOf(info.item), info.cell ?? new ViewCell { View = (View)target });
            else if (info.owner is SelectableItemsView { SelectionMode: SelectionMode.Multiple } many) many.SelectedItems.Add(info.item);
            else if (info.owner is SelectableItemsView one) one.SelectedItem = info.item;
        }
    });

    /// <summary>The finger drags what takes a pan, or a carousel (found as for a tap; by default the last one that pans, on
    /// top, else the last carousel) to the left or right, farther than a swipe needs.</summary>
    public string Swipe(string what, bool right) => Touch(() =>
    {
        static PanGestureRecognizer Pan(Element x) => (x as View)?.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault();
        static bool Pans(Element x) => Pan(x) != null;
        static bool Moves(Element x) => Pans(x) || x is CarouselView;
        var view = (string.IsNullOrWhiteSpace(what) ? Walk(Top).LastOrDefault(Pans) ?? Walk(Top).LastOrDefault(Moves) : Around(Find(what, x => Around(x, Moves) != null), Moves))
            ?? throw new HostException($"no hay nada que deslizar{(what == "" ? "" : $" con \"{what}\"")}");
        if (view is CarouselView carousel) { Slide(carousel, right ? -1 : 1); return; }
        var pan = (IPanGestureController)Pan(view);
        pan.SendPanStarted(view, 1);
        foreach (var x in new[] { 100, 250, 400 }) pan.SendPan(view, right ? x : -x, 0, 1);
        pan.SendPanCompleted(view, 1);
    });

    /// <summary>As the platform does when a carousel settles on another item: Position, then CurrentItem, of the item
    /// <paramref name="by"/> places from the one in view (at the ends, with no loop, it stays).</summary>
    static void Slide(CarouselView carousel, int by)
    {
        var items = (carousel.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
        var at = carousel.CurrentItem != null ? items.IndexOf(carousel.CurrentItem) : carousel.Position;
        var to = carousel.Loop && items.Count > 0 ? (at + by + items.Count) % items.Count : at + by;
        if (to < 0 || to >= items.Count) throw new HostException("el carrusel no tiene más elementos hacia ese lado");
        carousel.Position = to;
        carousel.CurrentItem = items[to];
    }

    /// <summary>As the platform does when a carousel's items change: it stays on its item if that is still there, else on its
    /// position (the last item at most), and CurrentItem is the item there; PositionChanged only if Position changed.</summary>
    static void Keep(CarouselView carousel)
    {
        var items = (carousel.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
        if (items.Count == 0) return;
        var at = carousel.CurrentItem != null ? items.IndexOf(carousel.CurrentItem) : -1;
        carousel.Position = at >= 0 ? at : Math.Min(carousel.Position, items.Count - 1);
        carousel.CurrentItem = items[carousel.Position];
    }

    /// <summary>Touches a tab of the Shell's tab bar, by its title.</summary>
    public string Tab(string title) => Touch(() => Propose(Section(title) ?? throw new HostException($"no hay una pestaña \"{title}\"")));

    /// <summary>The shown tab of the Shell's tab bar with this title.</summary>
    ShellSection Section(string title) => (Window.Page as Shell)?.CurrentItem?.Items
        .FirstOrDefault(i => i.IsVisible && string.Equals(i.Title, title.Trim(), StringComparison.OrdinalIgnoreCase));

    // as the tab bar does: the Shell is asked, then goes to the tab
    static void Propose(ShellSection tab) => ((IShellItemController)tab.Parent).ProposeSection(tab, true);

    /// <summary>Types into an entry, found by x:Name, placeholder or the label before it (in a control of the app, its entry).</summary>
    public string Type(string what, string text) => Touch(() =>
        (Input<InputView>(Find(what, x => Input<InputView>(x) != null)) ?? throw new HostException($"no hay entrada \"{what}\"")).Text = text);

    public string Toggle(string what) => Touch(() =>
    {
        var e = Find(what, x => Input<Switch>(x) != null || Input<CheckBox>(x) != null || Radio(x) != null) ?? throw new HostException($"no hay interruptor \"{what}\"");
        if (Input<Switch>(e) is { } s) s.IsToggled = !s.IsToggled;
        else if (Radio(e) is { } r) r.IsChecked = true;
        else Input<CheckBox>(e).IsChecked ^= true;
    });

    /// <summary>A radio button, or the one before a label in its row ("( ) SMS", "( ) Masculino ( ) Femenino").</summary>
    static RadioButton Radio(Element e) => e as RadioButton ?? (e is Label { Parent: Layout row } ? row.TakeWhile(x => x != e).OfType<RadioButton>().LastOrDefault() : null);

    /// <summary>Picks an option of a picker (by its text, whole or part), or a date (dd/MM/yyyy) of a date picker.</summary>
    public string Pick(string what, string option) => Touch(() =>
    {
        var kinds = new[] { typeof(Picker), typeof(DatePicker) };
        var e = Input(Find(what, x => Input(x, kinds) != null) ?? throw new HostException($"no hay selector \"{what}\""), kinds);
        if (e is DatePicker dp)
        {
            dp.Date = DateTime.TryParseExact(option, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out var d) ? d : throw new HostException($"\"{option}\" no es una fecha dd/MM/yyyy");
            return;
        }
        var p = (Picker)e;
        var items = p.GetItemsAsArray();
        var i = Array.FindIndex(items, x => string.Equals(x, option, StringComparison.OrdinalIgnoreCase));
        if (i < 0) i = Array.FindIndex(items, x => x?.Contains(option, StringComparison.OrdinalIgnoreCase) == true);
        p.SelectedIndex = i >= 0 ? i : throw new HostException($"\"{option}\" no está entre las opciones: {string.Join(" | ", items)}");
    });

    T Input<T>(Element e) where T : Element => (T)Input(e, typeof(T));

    /// <summary>The element if it is of one of the <paramref name="kinds"/>, else the first such inside it (a control's entry,
    /// picker…); for a label, the first after it in its row or group, else the last before it (a check box and its label).</summary>
    Element Input(Element e, params Type[] kinds)
    {
        bool Is(Element x) => kinds.Any(k => k.IsInstanceOfType(x));
        return e != null && Is(e) ? e : e switch
        {
            null or Button => null,
            // a switch or check box: the one nearest its label, before or after it
            Label or Span when e.Parent is Layout box && kinds.All(k => k == typeof(Switch) || k == typeof(CheckBox)) =>
                Walk(box).ToList() is var l ? l.Where(Is).MinBy(x => Math.Abs(l.IndexOf(x) - l.IndexOf(e))) : null,
            Label or Span => e.Parent is Layout row ? Walk(row).SkipWhile(x => x != e).FirstOrDefault(Is)
                ?? Walk(row).TakeWhile(x => x != e).LastOrDefault(Is) : null,
            _ => Walk(e).FirstOrDefault(Is),
        };
    }

    /// <summary>The back button: cancels the camera, else closes what is on top, else the modal page, else goes back in the Shell.</summary>
    public string Back() => Touch(() =>
    {
        if (TakePhoto(null) || BackOverlay()) return;
        if (Window.Navigation.ModalStack.LastOrDefault() is { } modal) { if (!modal.SendBackButtonPressed()) _ = Window.Navigation.PopModalAsync(); }
        else if (!Window.Page.SendBackButtonPressed()) Say("(dispositivo) la app pasa a segundo plano");
    });

    /// <summary>Closes what is on top the way the back button does; false when nothing is over the page.</summary>
    protected virtual bool BackOverlay()
    {
        if (_dialogs.Count == 0) return false;
        _dismiss[_dialogs[^1]]();
        return true;
    }

    /// <summary>The user's finger on the screen: the platform hears of the touch first (<see cref="Touched"/>).</summary>
    public string Touch(Action a) => Act(() => { Touched(); a(); });

    protected virtual void Touched() { }

    /// <summary>Does something on the UI thread, lets the app work, and returns the screen.</summary>
    public string Act(Action a)
    {
        Ui(a);
        Settle();
        return Show();
    }
}

public class HostException(string message) : Exception(message);
