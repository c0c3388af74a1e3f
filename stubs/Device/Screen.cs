// Stands in for the phone: its screen, drawn as text with every shown element numbered, and the touches on it.
using System.Collections;
using ActivityListener = System.Diagnostics.ActivityListener;
using ActivitySource = System.Diagnostics.ActivitySource;
using ActivitySamplingResult = System.Diagnostics.ActivitySamplingResult;
using ActivityContext = System.Diagnostics.ActivityContext;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace PhoneStandIn;

public sealed partial class Phone
{
    sealed class Item
    {
        public string Text = "";
        public Action? Tap;
        public Action<string>? Type;
        public Action<int>? Pick;
    }

    List<Item> items = new();
    string? lastPrinted;

    /// <summary>Prints the screen (after what the phone said since the last one) and returns it.</summary>
    public string Print()
    {
        string[] said;
        lock (fresh)
        {
            said = fresh.ToArray();
            fresh.Clear();
        }
        foreach (var s in said)
            Out.WriteLine("(" + s + ")");
        var text = ScreenText(keep: true);
        lastPrinted = text;
        Out.WriteLine(text);
        Out.Flush();
        return text;
    }

    /// <summary>The screen as text; the numbers it shows are the ones commands use.</summary>
    public string Screen() => ScreenText(keep: true);

    string ScreenText(bool keep = false)
    {
        var (text, shown) = Ui.Invoke(Draw);
        var dialog = DialogText();
        if (dialog != null)
            text += "\n" + dialog;
        if (keep)
            items = shown;
        return text;
    }

    /// <summary>The pages on the way to the one shown: modal or window page, then flyout/detail, tab, navigation top.</summary>
    List<Page> ShownPath()
    {
        var path = new List<Page>();
        var p = Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page;
        while (p != null)
        {
            path.Add(p);
            p = p switch
            {
                FlyoutPage f => f.IsPresented ? f.Flyout : f.Detail,
                NavigationPage n => n.CurrentPage,
                TabbedPage t => t.CurrentPage,
                _ => null,
            };
        }
        return path;
    }

    /// <summary>The page shown on the screen.</summary>
    public Page ShownPage => Ui.Invoke(() => ShownPath().LastOrDefault());

    (string, List<Item>) Draw()
    {
        var sb = new StringBuilder();
        var list = new List<Item>();
        void Add(string text, Action? tap = null, Action<string>? type = null, Action<int>? pick = null)
        {
            list.Add(new Item { Text = text, Tap = tap, Type = type, Pick = pick });
            sb.Append(list.Count).Append(". ").AppendLine(text);
        }

        var path = ShownPath();
        var page = path.LastOrDefault();
        sb.AppendLine("==================== " + (page?.GetType().Name ?? "(no page)"));
        if (page == null)
            return (sb.ToString().TrimEnd(), list);

        var flyout = path.OfType<FlyoutPage>().FirstOrDefault();
        if (flyout != null)
            sb.AppendLine(flyout.IsPresented ? "menu: open (`menu` or `back` closes it)" : "menu: closed (`menu` opens it)");
        foreach (var tabs in path.OfType<TabbedPage>())
            sb.AppendLine("tabs: " + string.Join("  ", tabs.Children.Select((c, i) => c == tabs.CurrentPage ? $"[{i + 1} {c.Title}]" : $"{i + 1} {c.Title}")));

        // the navigation bar: the title and the toolbar items of the pages below the first NavigationPage
        var nav = path.FindIndex(p => p is NavigationPage);
        if (nav >= 0 && NavigationPage.GetHasNavigationBar(page))
        {
            var title = path.Skip(nav + 1).Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            sb.AppendLine("title: " + title);
            foreach (var t in path.Skip(nav + 1).SelectMany(p => p.ToolbarItems).Distinct())
                Add($"[{t.Text}] (toolbar)" + Disabled(t.IsEnabled), t.IsEnabled ? () => ((IMenuItemController)t).Activate() : null);
        }
        else if (!string.IsNullOrEmpty(page.Title) && page is not ContentPage)
            sb.AppendLine("title: " + page.Title);
        sb.AppendLine("--------------------");

        if (page is ContentPage cp && cp.Content != null)
            Walk(cp.Content, false);
        return (sb.ToString().TrimEnd(), list);

        // row: inside a list row or a tappable group, whose texts are already on the row's line
        void Walk(Element e, bool row)
        {
            if (e is VisualElement ve && !ve.IsVisible)
                return;
            var enabled = e is not VisualElement v || v.IsEnabled;
            var tap = TapOf(e);
            switch (e)
            {
                case Label l:
                    if (!row || tap != null)
                        if (!string.IsNullOrWhiteSpace(TextOf(l)) || tap != null)
                            Add(TextOf(l) + (tap != null ? " (tap)" : ""), tap);
                    return;
                case Button b:
                    Add($"[{b.Text}]" + Disabled(enabled), enabled ? b.SendClicked : null);
                    return;
                case ImageButton ib:
                    Add($"[image {Source(ib.Source)}]" + Disabled(enabled), enabled ? ib.SendClicked : null);
                    return;
                case InputView iv:
                    var value = iv is Entry { IsPassword: true } && !string.IsNullOrEmpty(iv.Text) ? new string('*', iv.Text.Length) : iv.Text;
                    Add($"{iv.GetType().Name} \"{iv.Placeholder}\": {value}" + Disabled(enabled && !iv.IsReadOnly),
                        type: enabled && !iv.IsReadOnly ? t => iv.Text = t : null);
                    return;
                case Picker p:
                    Add($"picker \"{p.Title}\": {(p.SelectedIndex >= 0 ? p.Items.ElementAtOrDefault(p.SelectedIndex) : "(none)")}"
                        + " — " + string.Join(", ", p.Items.Select((s, i) => $"{i}:{s}")) + Disabled(enabled),
                        pick: enabled ? i => p.SelectedIndex = i : null);
                    return;
                case DatePicker dp:
                    Add($"date: {dp.Date:yyyy-MM-dd}" + Disabled(enabled), type: enabled ? t => dp.Date = DateTime.Parse(t, CultureInfo.InvariantCulture) : null);
                    return;
                case Switch s:
                    Add("switch: " + (s.IsToggled ? "on" : "off") + Disabled(enabled), enabled ? () => s.IsToggled = !s.IsToggled : null);
                    return;
                case CheckBox c:
                    Add("checkbox: " + (c.IsChecked ? "on" : "off") + Disabled(enabled), enabled ? () => c.IsChecked = !c.IsChecked : null);
                    return;
                case Slider sl:
                    Add($"slider: {sl.Value:0.##} ({sl.Minimum:0.##}..{sl.Maximum:0.##})" + Disabled(enabled),
                        type: enabled ? t => sl.Value = double.Parse(t, CultureInfo.InvariantCulture) : null);
                    return;
                case Image img when tap == null:
                    if (img.Source != null)
                        sb.AppendLine($"   (image {Source(img.Source)})");
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning)
                        sb.AppendLine("   (working...)");
                    return;
                case ListView lv:
                    if (lv.Header is Element header)
                        Walk(header, row);
                    var cells = lv.TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        var index = i;
                        var text = cell switch
                        {
                            TextCell tc => tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail),
                            ViewCell vc => Texts(vc.View),
                            _ => cell.BindingContext?.ToString(),
                        };
                        // a tap gesture over the whole row takes the touch before the list does, as on a phone
                        var rowView = (cell as ViewCell)?.View;
                        var rowTap = rowView is { IsVisible: true } ? TapOf(rowView) : null;
                        Add("row: " + text, rowTap ?? (enabled && cell.IsEnabled ? () => lv.NotifyRowTapped(index, cell) : null));
                        if (rowView is { IsVisible: true })
                            foreach (var child in ((IVisualTreeElement)rowView).GetVisualChildren().OfType<Element>())
                                Walk(child, true);
                        foreach (var action in cell.ContextActions)
                            Add($"[{action.Text}] (row action)", () => ((IMenuItemController)action).Activate());
                    }
                    return;
            }
            if (e is Microsoft.Maui.Controls.Maps.Map map)
            {
                static string At(Location l) => FormattableString.Invariant($"{l.Latitude:0.#####},{l.Longitude:0.#####}");
                Add("map: " + string.Join("; ", map.Pins.Select(p => $"{p.Label} ({At(p.Location)})")));
                foreach (var el in map.MapElements)
                    sb.AppendLine("   " + el switch
                    {
                        Microsoft.Maui.Controls.Maps.Circle c => $"(circle around {At(c.Center)}, radius {c.Radius})",
                        Microsoft.Maui.Controls.Maps.Polyline l => $"(path of {l.Geopath.Count} points{(l.Geopath.Count > 0 ? $" from {At(l.Geopath[0])} to {At(l.Geopath[^1])}" : "")})",
                        _ => $"({el.GetType().Name})",
                    });
                sb.AppendLine($"   (region {map.VisibleRegion})");
                return;
            }
            if (tap != null)
            {
                // a tappable group (a layout, image or box with a tap gesture): one line with its texts
                Add($"[{Texts(e)}{(e is Image im ? "image " + Source(im.Source) : "")}] (tap)", tap);
                row = true;
            }
            foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
                Walk(child, row);
        }
    }

    static string Disabled(bool enabled) => enabled ? "" : " (disabled)";

    static string TextOf(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

    static string Source(ImageSource? s) => s switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString() ?? "",
        null => "",
        _ => s.GetType().Name,
    };

    /// <summary>The visible texts inside an element, joined.</summary>
    static string Texts(Element? e)
    {
        var texts = new List<string>();
        void Collect(Element x)
        {
            if (x is VisualElement { IsVisible: false })
                return;
            var t = x switch
            {
                Label l => TextOf(l),
                Button b => b.Text,
                InputView iv => iv.Text,
                Picker p => p.SelectedIndex >= 0 ? p.Items.ElementAtOrDefault(p.SelectedIndex) : p.Title,
                _ => null,
            };
            if (!string.IsNullOrWhiteSpace(t))
                texts.Add(t.Trim());
            if (x is not Label)
                foreach (var c in ((IVisualTreeElement)x).GetVisualChildren().OfType<Element>())
                    Collect(c);
        }
        if (e != null)
            Collect(e);
        return string.Join(" | ", texts);
    }

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>What a tap on the element does through its tap gestures, or null.</summary>
    static Action? TapOf(Element e)
    {
        if (e is not View v || !v.IsEnabled)
            return null;
        var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        return taps.Count == 0 ? null : () =>
        {
            foreach (var t in taps)
                SendTapped.Invoke(t, new object?[] { v, null });
        };
    }

    /// <summary>The number of the first element on the screen whose line contains text.</summary>
    public int Find(string text)
    {
        if (items.Count == 0)
            Screen();
        var i = items.FindIndex(x => x.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
        return i >= 0 ? i + 1 : throw new ArgumentException($"nothing on the screen says \"{text}\"");
    }

    /// <summary>Waits until the screen (or the dialog on it) contains text; returns the screen.</summary>
    public string WaitFor(string text, double seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            Settle(2);
            var screen = Screen();
            if (screen.Contains(text, StringComparison.OrdinalIgnoreCase))
                return screen;
            if (DateTime.UtcNow > end)
                throw new TimeoutException($"the screen never showed \"{text}\":\n{screen}");
            Thread.Sleep(100);
        }
    }

    Item Numbered(int n)
    {
        if (items.Count == 0)
            Screen();
        return n >= 1 && n <= items.Count ? items[n - 1] : throw new ArgumentException($"no element {n} on the screen");
    }

    // ---- touches ----

    /// <summary>Taps element N: a button, a tap gesture, a list row, a toolbar item, a switch.</summary>
    public void Tap(int n)
    {
        Touch(Numbered(n).Tap ?? throw new ArgumentException($"{n} can't be tapped"));
    }

    /// <summary>Types text into entry N (replacing its text), or sets a date, a time or a slider.</summary>
    public void Type(int n, string text)
    {
        var action = Numbered(n).Type ?? throw new ArgumentException($"{n} can't be typed into");
        Touch(() => action(text));
    }

    /// <summary>Picks the item at index (from 0) in picker N.</summary>
    public void Pick(int n, int index)
    {
        var action = Numbered(n).Pick ?? throw new ArgumentException($"{n} is no picker");
        Touch(() => action(index));
    }

    /// <summary>Flips switch or checkbox N.</summary>
    public void Toggle(int n)
    {
        var item = Numbered(n);
        if (!item.Text.StartsWith("switch") && !item.Text.StartsWith("checkbox"))
            throw new ArgumentException($"{n} is no switch");
        Touch(item.Tap ?? throw new ArgumentException($"{n} is disabled"));
    }

    /// <summary>A touch is an event on the UI thread: what the app's code throws there is a crash, not a wrong command.</summary>
    void Touch(Action action)
    {
        using var done = new ManualResetEventSlim();
        Ui.Post(_ => { try { action(); } finally { done.Set(); } }, null);
        done.Wait();
    }

    /// <summary>Shows tab N (from 1) of the tabs on the screen.</summary>
    public void Tab(int n)
    {
        var (tabs, page) = Ui.Invoke(() =>
        {
            var tabs = ShownPath().OfType<TabbedPage>().LastOrDefault() ?? throw new ArgumentException("no tabs on the screen");
            return (tabs, tabs.Children.ElementAtOrDefault(n - 1) ?? throw new ArgumentException($"no tab {n}"));
        });
        Touch(() => tabs.CurrentPage = page);
    }

    /// <summary>Opens or closes the menu (flyout).</summary>
    public void Menu()
    {
        var flyout = Ui.Invoke(() => ShownPath().OfType<FlyoutPage>().FirstOrDefault()) ?? throw new ArgumentException("no menu on the screen");
        Touch(() => flyout.IsPresented = !flyout.IsPresented);
    }
}

/// <summary>Counts the HTTP requests under way (the platform's network activity), so the screen waits for answers.</summary>
static class Http
{
    static int inFlight;
    static readonly ActivityListener Listener = new()
    {
        ShouldListenTo = s => s.Name == "System.Net.Http",
        Sample = (ref System.Diagnostics.ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
        ActivityStarted = a => { if (a.OperationName == Request) Interlocked.Increment(ref inFlight); },
        ActivityStopped = a => { if (a.OperationName == Request) Interlocked.Decrement(ref inFlight); },
    };
    const string Request = "System.Net.Http.HttpRequestOut";

    static Http() => ActivitySource.AddActivityListener(Listener);

    /// <summary>Starts counting (before the app makes its first request).</summary>
    public static void Listen() { }

    public static int InFlight => Math.Max(0, Volatile.Read(ref inFlight));
}
