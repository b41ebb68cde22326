// Stands in for the phone's screen and touch: prints the current page (and the popup, sheet or modal page over it)
// as text, and carries out what the user does on it (tap, type, toggle, pick, back).
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Obverio.App.Banca.Host;

public partial class Phone
{
    /// <summary>Pages and views shown over the page, bottom first (popups, bottom sheets); set by the app part.</summary>
    protected virtual IEnumerable<Element> Overlays() => _dialogs;

    /// <summary>The page under everything: the Shell's current page (or the window's page) and the modal pages over it.</summary>
    public Page CurrentPage => Ui(() =>
    {
        var modal = Window?.Navigation.ModalStack.LastOrDefault();
        if (modal != null) return Innermost(modal);
        return Window?.Page == null ? null : Innermost(Window.Page);
    });

    static Page Innermost(Page p) => p switch
    {
        Shell s => s.CurrentPage ?? Shown(s),
        NavigationPage n => n.CurrentPage == null ? n : Innermost(n.CurrentPage),
        TabbedPage t => t.CurrentPage == null ? t : Innermost(t.CurrentPage),
        FlyoutPage f => Innermost(f.Detail),
        _ => p,
    };

    /// <summary>The platform shows the Shell's current tab: its page is made from the content's template.</summary>
    static Page Shown(Shell s) =>
        s.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController c ? c.GetOrCreateContent() : s;

    /// <summary>What the user touches: the topmost popup or sheet, else the current page.</summary>
    public Element Top => Ui(() => Overlays().LastOrDefault() ?? (Element)CurrentPage);

    // ---- screen ----

    /// <summary>The screen as text (call on any thread).</summary>
    public string Show() => Ui(Screen);

    string Screen()
    {
        ShowsAll();
        var sb = new StringBuilder();
        var page = CurrentPage;
        if (page == null) return "(sin ventana)";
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
            if (_itemInfo.TryGetValue(e, out var it)) bullet = (it.current ? "► " : "- ") + (Tappable(e) ? "(tocar) " : "");
            var line = Describe(e);
            if (line == null) continue;
            sb.Append(' ', 2 * Math.Max(0, depth - 1)).Append(bullet ?? (depth > 0 ? "  " : "")).AppendLine(line);
            bullet = null;
        }
    }

    /// <summary>What the device is waiting for from the user (the camera, the fingerprint sensor…).</summary>
    protected virtual IEnumerable<string> DeviceNotes()
    {
        if (_photo != null) yield return "(dispositivo) la cámara está abierta: photo <archivo>";
    }

    protected virtual string Describe(Element e)
    {
        var name = NameOf(e);
        string n = name == null ? "" : "  #" + name;
        string tap = Tappable(e) ? "  (tocar)" : "";
        switch (e)
        {
            case Label l:
                var t = Text(l);
                return string.IsNullOrWhiteSpace(t) ? (tap == "" ? null : "(tocar)" + n) : t + tap + n;
            case Button b: return $"[{b.Text}]{(b.IsEnabled ? "" : " (inactivo)")}{n}";
            case ImageButton ib: return $"[imagen]{n}";
            case Entry en: return $"{Caption(en)}: \"{(en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text)}\"{(en.IsReadOnly ? " (solo lectura)" : "")}{n}";
            case Editor ed: return $"{Caption(ed)}: \"{ed.Text}\"{n}";
            case Switch sw: return $"({(sw.IsToggled ? "sí" : "no")}){n}";
            case CheckBox cb: return $"[{(cb.IsChecked ? "x" : " ")}]{n}";
            case RadioButton rb: return $"({(rb.IsChecked ? "•" : " ")}) {rb.Content}{n}";
            case Picker pk: return $"▾ {pk.Title}: {(pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.GetItemsAsArray().Length ? pk.GetItemsAsArray()[pk.SelectedIndex] : "-")}  (opciones: {string.Join(" | ", pk.GetItemsAsArray())}){n}";
            case DatePicker dp: return $"▾ fecha: {dp.Date:dd/MM/yyyy}{n}";
            case TimePicker tp: return $"▾ hora: {tp.Time}{n}";
            case ActivityIndicator ai: return ai.IsRunning ? "(cargando…)" : null;
            case WebView wv: return $"(web: {(wv.Source as UrlWebViewSource)?.Url ?? "html"}){n}";
            case Image im: return tap == "" ? null : "(imagen)" + tap + n;
            case Span sp: return null;
        }
        if (e.GetType().Name == "Loading") return "(cargando…)";
        return tap == "" ? null : "(tocar)" + n;
    }

    static string Caption(InputView v) => string.IsNullOrEmpty(v.Placeholder) ? "entrada" : v.Placeholder;

    static string Text(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

    /// <summary>What is on the screen under <paramref name="root"/>.</summary>
    protected IEnumerable<Element> Walk(Element root) => root == null ? Enumerable.Empty<Element>() : Visible(root).Select(x => x.Item1);

    /// <summary>The visible elements under <paramref name="root"/>, in reading order, with their list depth.</summary>
    IEnumerable<(Element, int)> Visible(Element root, int depth = 0)
    {
        yield return (root, depth);
        if (root is VisualElement { IsVisible: false }) yield break;
        if (root is Label { FormattedText: { } fs })
            foreach (var s in fs.Spans) yield return (s, depth);
        foreach (var (child, d) in Children(root, depth))
        {
            if (child is VisualElement { IsVisible: false }) continue;
            foreach (var x in Visible(child, d)) yield return x;
        }
    }

    IEnumerable<(Element, int)> Children(Element e, int depth)
    {
        switch (e)
        {
            case ItemsView iv:
                if (iv is StructuredItemsView { Header: View h }) yield return (h, depth);
                var any = false;
                var i = 0;
                foreach (var item in Flatten(iv.ItemsSource, iv is GroupableItemsView { IsGrouped: true }))
                {
                    any = true;
                    var current = iv is CarouselView cv && (cv.CurrentItem == null ? cv.Position == i++ : Equals(cv.CurrentItem, item));
                    yield return (Realize(iv, iv.ItemTemplate, item, current), depth + 1);
                }
                if (!any && iv.EmptyView is View ev) yield return (ev, depth);
                else if (!any && iv.EmptyView is string es) yield return (new Label { Text = es }, depth);
                if (iv is StructuredItemsView { Footer: View f }) yield return (f, depth);
                yield break;
            case ListView lv:
                if (lv.Header is View lh) yield return (lh, depth);
                foreach (var item in Flatten(lv.ItemsSource, lv.IsGroupingEnabled))
                    yield return (Realize(lv, lv.ItemTemplate, item, false), depth + 1);
                if (lv.Footer is View lf) yield return (lf, depth);
                yield break;
            case Shell:
                yield break;
        }
        if (e is Layout l && BindableLayout.GetItemsSource(l) != null)
        {
            foreach (var c in l.Children.OfType<Element>()) yield return (c, depth + 1);
            yield break;
        }
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            yield return (c, depth);
    }

    static IEnumerable<object> Flatten(IEnumerable source, bool grouped)
    {
        if (source == null) yield break;
        foreach (var x in source)
            if (grouped && x is IEnumerable g && x is not string)
                foreach (var y in g) yield return y;
            else yield return x;
    }

    // realized item views, kept so that what the screen showed is what the user taps
    readonly ConditionalWeakTable<Element, Dictionary<object, View>> _realized = new();
    readonly ConditionalWeakTable<Element, ItemInfo> _itemInfo = new();
    sealed record ItemInfo(Element owner, object item, Cell cell) { public bool current; }

    View Realize(Element owner, DataTemplate template, object item, bool current)
    {
        var views = _realized.GetOrCreateValue(owner);
        if (!views.TryGetValue(item ?? "", out var view))
        {
            if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, owner);
            var content = template?.CreateContent();
            Cell cell = content as Cell;
            if (cell != null) { cell.BindingContext = item; cell.Parent = owner; }
            view = content switch
            {
                View v => v,
                ViewCell vc => vc.View,
                TextCell tc => new VerticalStackLayout { Children = { new Label { Text = tc.Text }, new Label { Text = tc.Detail } } },
                _ => new Label { Text = item?.ToString() },
            };
            if (cell == null) { view.BindingContext = item; view.Parent = owner; }
            views[item ?? ""] = view;
            _itemInfo.AddOrUpdate(view, new ItemInfo(owner, item, cell));
        }
        _itemInfo.TryGetValue(view, out var info);
        info.current = current;
        return view;
    }

    // ---- names ----

    readonly ConditionalWeakTable<Element, string> _names = new();
    readonly ConditionalWeakTable<object, object> _scanned = new();

    /// <summary>The element's x:Name (from the fields XAML and code-built pages keep, or StyleId).</summary>
    string NameOf(Element e)
    {
        for (var p = e; p != null; p = p.Parent)
            if (!p.GetType().Assembly.FullName!.StartsWith("Microsoft.Maui") && !_scanned.TryGetValue(p, out _))
            {
                _scanned.Add(p, null);
                for (var t = p.GetType(); t != null && !t.Assembly.FullName!.StartsWith("Microsoft.Maui"); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<') && f.GetValue(p) is Element el && el != p)
                            _names.AddOrUpdate(el, f.Name);
            }
        return _names.TryGetValue(e, out var n) ? n : string.IsNullOrEmpty(e.StyleId) ? null : e.StyleId;
    }

    // ---- touch ----

    static IList<IGestureRecognizer> Gestures(Element e) => e switch
    {
        View v => v.GestureRecognizers,
        Span s => s.GestureRecognizers,
        _ => null,
    };

    bool Tappable(Element e) => e is Button or ImageButton or CheckBox or RadioButton or Switch
        || Gestures(e)?.Any(g => g is TapGestureRecognizer) == true
        || (_itemInfo.TryGetValue(e, out var i) && i.owner is ListView or SelectableItemsView { SelectionMode: not SelectionMode.None });

    /// <summary>Finds what the user means on the top layer: an x:Name, else a text (whole, then part), else a placeholder or title.</summary>
    Element Find(string what, Func<Element, bool> kind)
    {
        what = what.Trim();
        var all = Visible(Top).Select(x => x.Item1).Where(e => e is not VisualElement { IsVisible: false }).ToList();
        string Words(Element e) => e switch
        {
            Label l => Text(l),
            Span s => s.Text,
            Button b => b.Text,
            RadioButton r => r.Content?.ToString(),
            InputView i => i.Placeholder,
            Picker p => p.Title,
            _ => null,
        };
        var found = all.Where(e => string.Equals(NameOf(e), what, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(kind)
            ?? all.Where(e => string.Equals(Words(e)?.Trim(), what, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(kind)
            ?? all.Where(e => Words(e)?.Contains(what, StringComparison.OrdinalIgnoreCase) == true).FirstOrDefault(kind);
        if (found == null && int.TryParse(what.TrimStart('#'), out var n))
            found = all.Where(e => _itemInfo.TryGetValue(e, out _)).Skip(n - 1).FirstOrDefault();
        return found;
    }

    /// <summary>The element itself, or the nearest one around it that takes a tap.</summary>
    Element Actionable(Element e)
    {
        for (var p = e; p != null && p is not Page; p = p.Parent)
            if (Tappable(p)) return p;
        return null;
    }

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    public string Tap(string what) => Act(() =>
    {
        var e = Find(what, x => Actionable(x) != null) ?? throw new HostException($"no hay nada tocable con \"{what}\"");
        var target = Actionable(e);
        switch (target)
        {
            case Button b:
                if (!b.IsEnabled) throw new HostException($"\"{b.Text}\" está inactivo");
                b.SendPressed(); b.SendReleased(); b.SendClicked(); break;
            case ImageButton ib: ib.SendPressed(); ib.SendReleased(); ib.SendClicked(); break;
            case CheckBox cb: cb.IsChecked = !cb.IsChecked; break;
            case RadioButton rb: rb.IsChecked = true; break;
            case Switch sw: sw.IsToggled = !sw.IsToggled; break;
            default:
                var tap = Gestures(target)?.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    var view = target as View ?? (target.Parent?.Parent as View);
                    SendTapped.Invoke(tap, SendTapped.GetParameters().Length == 1 ? new object[] { view } : new object[] { view, null });
                }
                else if (_itemInfo.TryGetValue(target, out var info))
                {
                    if (info.owner is ListView lv)
                    {
                        var items = Flatten(lv.ItemsSource, lv.IsGroupingEnabled).ToList();
                        lv.SelectedItem = info.item;
                        lv.NotifyRowTapped(0, items.IndexOf(info.item), info.cell ?? new ViewCell { View = (View)target, BindingContext = info.item });
                    }
                    else if (info.owner is SelectableItemsView sv)
                    {
                        if (sv.SelectionMode == SelectionMode.Multiple) sv.SelectedItems.Add(info.item);
                        else sv.SelectedItem = info.item;
                    }
                }
                break;
        }
    });

    /// <summary>Types <paramref name="text"/> into an entry (found by x:Name or placeholder; inside a custom control, its entry).</summary>
    public string Type(string what, string text) => Act(() =>
    {
        var e = Find(what, x => Input<InputView>(x) != null) ?? throw new HostException($"no hay entrada \"{what}\"");
        Input<InputView>(e).Text = text;
    });

    public string Toggle(string what) => Act(() =>
    {
        var e = Find(what, x => Input<Switch>(x) != null || Input<CheckBox>(x) != null) ?? throw new HostException($"no hay interruptor \"{what}\"");
        if (Input<Switch>(e) is { } s) s.IsToggled = !s.IsToggled;
        else Input<CheckBox>(e).IsChecked ^= true;
    });

    public string Pick(string what, string option) => Act(() =>
    {
        var e = Find(what, x => Input<Picker>(x) != null || Input<DatePicker>(x) != null) ?? throw new HostException($"no hay selector \"{what}\"");
        if (Input<DatePicker>(e) is { } dp) { dp.Date = DateTime.Parse(option, System.Globalization.CultureInfo.GetCultureInfo("es-MX")); return; }
        var p = Input<Picker>(e);
        var items = p.GetItemsAsArray();
        var i = Array.FindIndex(items, x => string.Equals(x, option, StringComparison.OrdinalIgnoreCase));
        if (i < 0) i = Array.FindIndex(items, x => x?.Contains(option, StringComparison.OrdinalIgnoreCase) == true);
        if (i < 0) throw new HostException($"\"{option}\" no está entre las opciones: {string.Join(" | ", items)}");
        p.SelectedIndex = i;
    });

    /// <summary>The element, or the first control of that kind inside it (a custom control's entry, picker…).</summary>
    /// A label names the control that follows it in its row or group.
    T Input<T>(Element e) where T : Element =>
        e as T ?? (e is Label or Span
            ? (e.Parent is Layout row ? Visible(row).Select(x => x.Item1).SkipWhile(x => x != e).OfType<T>().FirstOrDefault() : null)
            : e is Button ? null : Visible(e).Select(x => x.Item1).OfType<T>().FirstOrDefault());

    /// <summary>The device's back button: closes the popup on top, else the modal page, else goes back in the Shell.</summary>
    public string Back() => Act(() =>
    {
        if (TakePhoto(null)) return;
        if (!BackOverlay())
        {
            var modal = Window.Navigation.ModalStack.LastOrDefault();
            if (modal != null) { if (!modal.SendBackButtonPressed()) _ = Window.Navigation.PopModalAsync(); }
            else if (!Window.Page.SendBackButtonPressed()) Say("(dispositivo) la app pasa a segundo plano");
        }
    });

    /// <summary>Closes the topmost popup or sheet the way the back button does; false when there is none.</summary>
    protected virtual bool BackOverlay()
    {
        if (_dialogs.Count == 0) return false;
        var last = _dialogs[^1];
        // the back button answers a dialog as its cancel button
        var cancel = Visible(last).Select(x => x.Item1).OfType<Button>().LastOrDefault();
        if (cancel != null) cancel.SendClicked(); else _dialogs.Remove(last);
        return true;
    }

    /// <summary>Does something on the UI thread, lets the app work, and returns the screen.</summary>
    public string Act(Action a)
    {
        Ui(a);
        Settle();
        return Show();
    }
}

public class HostException(string message) : Exception(message);
