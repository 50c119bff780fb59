// Stand-in for the phone's screen and touch: starts the app as the Android head does, lays the
// page on top out at a phone's size, shows it as text and takes the user's actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BracketMaster.Views;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BracketMaster.Host
{
    public class Screen
    {
        public const double Width = 411;
        public const double Height = 683;

        /// <summary>
        /// One thing shown on a line: its text, and what tapping it does (null: nothing).
        /// </summary>
        class Piece
        {
            public string Text;
            public string Shown;
            public Action Tap;
        }

        /// <summary>
        /// One main thread for the process, as on a phone: Xamarin.Forms keeps static state (such
        /// as a pending relayout) that only work posted to it clears.
        /// </summary>
        static readonly MainThread mainThread = new MainThread();
        Page shownPage;

        public App App { get; private set; }

        /// <summary>
        /// Where the databases live: BRACKETMASTER_DATA, else a folder under the temp dir.
        /// </summary>
        public static string DefaultDataFolder =>
            Environment.GetEnvironmentVariable("BRACKETMASTER_DATA")
            ?? Path.Combine(Path.GetTempPath(), "BracketMaster");

        /// <summary>
        /// Does the phone's part and starts the app on the given data folder.
        /// </summary>
        public static Screen Start(string dataFolder = null)
        {
            var screen = new Screen();
            mainThread.ThreadId = Environment.CurrentManagedThreadId;
            Device.PlatformServices = new PlatformServices(mainThread);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IAdvertInterstitial, AdvertInterstitial>();
            DependencyService.Register<IOpenStore, StoreOpener>();
            DependencyService.Register<IBaseUrl, BaseUrl>();

            dataFolder = dataFolder ?? DefaultDataFolder;
            Directory.CreateDirectory(dataFolder);
            string tourneyDbPath = Path.Combine(dataFolder, "tourney.db3");
            string picksDbPath = Path.Combine(dataFolder, "picks.db3");
            // The tourney database is the app's own data and is put in place afresh; saved picks
            // are the user's and last between runs.
            File.Delete(tourneyDbPath);
            BuildDatabase(tourneyDbPath, "tourney.sql");
            if (!File.Exists(picksDbPath))
                BuildDatabase(picksDbPath, "picks.sql");

            screen.OnMainThread(() =>
            {
                screen.App = new App(tourneyDbPath, picksDbPath);
                // A phone's renderers enable each element they draw, which lets it be laid out.
                EnablePlatform(screen.App);
                screen.App.DescendantAdded += (sender, e) => EnablePlatform(e.Element);
                Application.Current.SendStart();
            });
            screen.Settle();
            return screen;
        }

        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        static void BuildDatabase(string path, string sqlFile)
        {
            string sqlPath = Path.Combine(AppContext.BaseDirectory, "Data", sqlFile);
            // Without the script no connection is opened, so no database file is made at that
            // path.
            if (!File.Exists(sqlPath))
                return;
            using (var connection = new SQLiteConnection(path))
            {
                // The whole script goes through sqlite3_exec in one call, so its statements run in
                // order; the first failure stops it and throws with SQLite's message.
                int rc = SQLitePCL.raw.sqlite3_exec(connection.Handle, File.ReadAllText(sqlPath), null, null, out string error);
                if (rc != SQLitePCL.raw.SQLITE_OK)
                    throw new InvalidOperationException($"{sqlFile}: {error}");
            }
        }

        void OnMainThread(Action action)
        {
            mainThread.Enqueue(action);
            // The thread that pumps is recorded as the main thread, so IsInvokeRequired is false
            // for work run inside the pump.
            mainThread.ThreadId = Environment.CurrentManagedThreadId;
            mainThread.Pump(IsBusy);
        }

        /// <summary>
        /// The page the user sees: the flyout's menu when it is open, else the top of the
        /// navigation stack.
        /// </summary>
        public Page TopPage
        {
            get
            {
                Page page = App.MainPage;
                if (page.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                while (true)
                {
                    switch (page)
                    {
                        case FlyoutPage flyout:
                            page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                            continue;
                        case NavigationPage navigation:
                            page = navigation.CurrentPage;
                            continue;
                        default:
                            return page;
                    }
                }
            }
        }

        bool IsBusy()
        {
            var busy = TopPage?.BindingContext?.GetType().GetProperty("IsBusy");
            // A binding context without an IsBusy property counts as not busy.
            return busy != null && (bool)busy.GetValue(TopPage.BindingContext);
        }

        /// <summary>
        /// Runs the main thread until loading is done, sending Appearing to a page that comes on
        /// top and laying it out at the phone's size.
        /// </summary>
        void Settle()
        {
            // At most 20 rounds: a new top page takes one round to be shown and another to be
            // confirmed still on top.
            for (int i = 0; i < 20; i++)
            {
                mainThread.ThreadId = Environment.CurrentManagedThreadId;
                mainThread.Pump(IsBusy);
                Page top = TopPage;
                if (top == shownPage)
                {
                    top.Layout(new Rectangle(0, 0, Width, Height));
                    top.ForceLayout();
                    mainThread.Pump(IsBusy);
                    if (top == TopPage)
                        return;
                    continue;
                }
                Page previous = shownPage;
                shownPage = top;
                // Where a phone's renderers raise Appearing and Disappearing, they are sent here,
                // queued so they run in the next pump with the main thread as synchronization
                // context.
                mainThread.Enqueue(() =>
                {
                    previous?.SendDisappearing();
                    top.SendAppearing();
                    top.Layout(new Rectangle(0, 0, Width, Height));
                });
            }
        }

        /// <summary>
        /// Takes one action as the Host's arguments name it, and says what it did where it could
        /// not do it.
        /// </summary>
        public string Do(string action)
        {
            string said = null;
            var match = Regex.Match(action, "^([^=]+)=(.*)$");
            // The fixed words are checked before Name=value and before tapping, so text reading
            // "back" or "menu" can't be tapped.
            if (action == "back")
            {
                OnMainThread(() => said = GoBack());
            }
            else if (action == "sleep")
            {
                OnMainThread(() => App.SendSleep());
            }
            else if (action == "resume")
            {
                OnMainThread(() => App.SendResume());
            }
            else if (action == "menu")
            {
                OnMainThread(() => ((FlyoutPage)App.MainPage).IsPresented = true);
            }
            else if (match.Success)
            {
                OnMainThread(() => said = Type(match.Groups[1].Value, match.Groups[2].Value));
            }
            else
            {
                Piece piece = Find(action);
                if (piece == null)
                    said = $"Nothing on the screen shows \"{action}\".";
                else
                    OnMainThread(piece.Tap);
            }
            Settle();
            return said;
        }

        string GoBack()
        {
            Page top = TopPage;
            if (App.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return null;
            }
            if (top.Navigation.NavigationStack.Count < 2)
                return "There is no page to go back to.";
            top.Navigation.PopAsync();
            return null;
        }

        Piece Find(string text)
        {
            var pieces = Pieces(TopPage).Where(p => p.Tap != null).ToList();
            // While the flyout is closed its menu is searched too, so a menu entry can be chosen
            // without opening it first.
            if (App.MainPage is FlyoutPage flyout && !flyout.IsPresented)
                pieces.AddRange(Pieces(flyout.Flyout).Where(p => p.Tap != null));
            // Exact text first, then ignoring case, then the shown form such as "[OK]"; among
            // duplicates the first in screen order wins.
            return pieces.FirstOrDefault(p => p.Text == text)
                ?? pieces.FirstOrDefault(p => string.Equals(p.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? pieces.FirstOrDefault(p => p.Shown == text);
        }

        string Type(string name, string value)
        {
            // Matched by StyleId, placeholder or picker title, whole (ignoring case) before by
            // prefix; views that are hidden, or sit under a hidden parent, are skipped.
            var field = Descendants(TopPage).OfType<View>().Where(Shown).FirstOrDefault(v => Names(v).Any(n =>
                string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                ?? Descendants(TopPage).OfType<View>().Where(Shown).FirstOrDefault(v => Names(v).Any(n =>
                n != null && n.StartsWith(name, StringComparison.OrdinalIgnoreCase)));
            switch (field)
            {
                case Entry entry:
                    entry.Text = value;
                    // Setting Text alone raises no Completed; sending it acts as the user pressing
                    // enter.
                    entry.SendCompleted();
                    return null;
                case SearchBar searchBar:
                    searchBar.Text = value;
                    searchBar.OnSearchButtonPressed();
                    return null;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(i => picker.ItemDisplayBinding == null ? i?.ToString() : Display(picker, i)).ToList()
                        ?? picker.Items.ToList();
                    int index = items.FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        return $"\"{name}\" has no item \"{value}\"; it has: {string.Join(", ", items)}";
                    picker.SelectedIndex = index;
                    return null;
                default:
                    return $"Nothing on the screen takes text as \"{name}\".";
            }
        }

        static string Display(Picker picker, object item)
        {
            // A throwaway Label applies the picker's display binding to get the text shown for an
            // item.
            var label = new Label { BindingContext = item };
            label.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return label.Text;
        }

        static IEnumerable<string> Names(View view)
        {
            yield return view.StyleId;
            yield return (view as Entry)?.Placeholder;
            yield return (view as SearchBar)?.Placeholder;
            yield return (view as Picker)?.Title;
        }

        static bool Shown(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0))
                    return false;
            return true;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (Element child in Children(element))
                foreach (Element e in Descendants(child))
                    yield return e;
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentPage page:
                    return page.Content == null ? new Element[0] : new Element[] { page.Content };
                case ListView _:
                    // List rows are not descended into, so a field inside a cell can't be typed
                    // into by name.
                    return new Element[0];
                case Grid grid:
                    return grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
                case Layout layout:
                    return layout.Children.Cast<Element>();
                default:
                    return new Element[0];
            }
        }

        /// <summary>
        /// The screen as text: the title, one line for each thing shown (a row of a list, a row of
        /// a grid or a short horizontal row on one line), then the toolbar.
        /// </summary>
        public string Render()
        {
            Page top = TopPage;
            var text = new StringBuilder();
            text.AppendLine($"== {top.Title} ==");
            foreach (List<Piece> line in Lines(top))
                text.AppendLine(string.Join("  ", line.Select(p => p.Shown)));
            if (top.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join("  ", top.ToolbarItems.Select(t => $"[{t.Text}]")));
            return text.ToString();
        }

        IEnumerable<Piece> Pieces(Page page) => Lines(page).SelectMany(l => l).Concat(
            page.ToolbarItems.Select(t => new Piece { Text = t.Text, Tap = ((IMenuItemController)t).Activate }));

        List<List<Piece>> Lines(Element element)
        {
            var lines = new List<List<Piece>>();
            if (element is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0))
                return lines;
            switch (element)
            {
                case Label label:
                    string labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                        lines.Add(One(labelText.Trim(), labelText.Trim()));
                    break;
                case Button button:
                    // A button showing only an image is named by its image file, as a tappable image is.
                    string buttonText = string.IsNullOrEmpty(button.Text) && button.ImageSource is FileImageSource buttonFile ? buttonFile.File : button.Text;
                    lines.Add(One(buttonText, $"[{buttonText}]", button.SendClicked));
                    break;
                case SearchBar searchBar:
                    lines.Add(One(null, $"(search: {(string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text)})"));
                    break;
                case Entry entry:
                    lines.Add(One(null, $"({entry.Placeholder}: {entry.Text})"));
                    break;
                case Picker picker:
                    string selected = picker.SelectedItem == null ? "-"
                        : picker.ItemDisplayBinding == null ? picker.SelectedItem.ToString() : Display(picker, picker.SelectedItem);
                    lines.Add(One(null, $"({picker.Title ?? picker.StyleId}: {selected})"));
                    break;
                case CheckBox checkBox:
                    lines.Add(One(null, checkBox.IsChecked ? "[x]" : "[ ]", () => checkBox.IsChecked = !checkBox.IsChecked));
                    break;
                case WebView webView:
                    if (webView.Source is UrlWebViewSource url)
                        lines.Add(One(null, $"(web page: {url.Url})"));
                    else if (webView.Source is HtmlWebViewSource html)
                        foreach (string htmlLine in HtmlText(html.Html))
                            lines.Add(One(null, htmlLine));
                    break;
                case ImageButton imageButton:
                    if (imageButton.Source is FileImageSource imageButtonFile)
                        lines.Add(One(imageButtonFile.File, $"[{imageButtonFile.File}]", imageButton.SendClicked));
                    break;
                case Image image:
                    if (image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File))
                        lines.Add(One(file.File, image.GestureRecognizers.Count > 0 ? $"[{file.File}]" : $"<{file.File}>"));
                    break;
                case ListView listView:
                    lines.AddRange(Rows(listView));
                    break;
                case ContentView contentView:
                    lines.AddRange(Lines(contentView.Content));
                    break;
                case ScrollView scrollView:
                    lines.AddRange(Lines(scrollView.Content));
                    break;
                case Grid grid:
                    // Each grid row becomes one line, its children ordered by column, unless
                    // Across splits it.
                    foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(g => g.Key))
                        lines.AddRange(Across(row.OrderBy(Grid.GetColumn)));
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    lines.AddRange(Across(stack.Children));
                    break;
                case FlexLayout flex:
                    lines.AddRange(Across(flex.Children));
                    break;
                case Layout layout:
                    foreach (Element child in layout.Children)
                        lines.AddRange(Lines(child));
                    break;
                case ContentPage page:
                    lines.AddRange(Lines(page.Content));
                    break;
            }

            // A tap on a view reaches what it shows, unless that has a tap of its own.
            if (element is View view)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                    foreach (Piece piece in lines.SelectMany(l => l).Where(p => p.Tap == null))
                    {
                        piece.Tap = () => tap.SendTapped(view);
                        if (view is Label)
                            piece.Shown = $"[{piece.Shown}]";
                    }
            }
            return lines;
        }

        static List<Piece> One(string text, string shown, Action tap = null) =>
            new List<Piece> { new Piece { Text = text, Shown = shown, Tap = tap } };

        /// <summary>
        /// Children side by side share a line, unless one of them is long (a list, say).
        /// </summary>
        List<List<Piece>> Across(IEnumerable<View> children)
        {
            var parts = children.Select(c => Lines(c)).ToList();
            // Example: if any child yields four or more lines, every child keeps its own lines;
            // otherwise all pieces merge into one line.
            if (parts.Any(p => p.Count > 3))
                return parts.SelectMany(p => p).ToList();
            var line = parts.SelectMany(p => p).SelectMany(l => l).ToList();
            // A check box is tapped by the text before it on its line and its box: "Alabama [ ]".
            for (int i = 1; i < line.Count; i++)
                if (line[i].Text == null && line[i].Tap != null && line[i - 1].Text != null)
                    line[i].Text = $"{line[i - 1].Text} {line[i].Shown}";
            return line.Count == 0 ? new List<List<Piece>>() : new List<List<Piece>> { line };
        }

        List<List<Piece>> Rows(ListView listView)
        {
            var lines = new List<List<Piece>>();
            if (listView.ItemsSource == null)
                return lines;
            int group = 0;
            foreach (object item in listView.ItemsSource)
            {
                if (!listView.IsGroupingEnabled)
                {
                    lines.Add(Row(listView, listView.ItemTemplate, item, group, -1));
                }
                else
                {
                    lines.Add(Row(listView, listView.GroupHeaderTemplate, item, group, -2));
                    int index = 0;
                    foreach (object child in (IEnumerable)item)
                        lines.Add(Row(listView, listView.ItemTemplate, child, group, index++));
                }
                group++;
            }
            return lines.Where(l => l.Count > 0).ToList();
        }

        List<Piece> Row(ListView listView, DataTemplate template, object item, int index, int inGroup)
        {
            // Every item gets its cell at once, with no virtualization; inGroup is -1 for an
            // ungrouped row, -2 for a group header (no tap), else the item's place in its group.
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, listView);
            if (template == null)
                return new List<Piece> { new Piece { Text = item?.ToString(), Shown = $"  • {item}" } };
            var cell = (Cell)template.CreateContent();
            cell.Parent = listView;
            cell.BindingContext = item;
            Action tap = null;
            if (inGroup == -1)
                tap = () => listView.NotifyRowTapped(index, cell);
            else if (inGroup >= 0)
                tap = () => listView.NotifyRowTapped(index, inGroup, cell);
            List<Piece> row;
            if (cell is ViewCell viewCell)
            {
                // A ViewCell is laid out 40 high at the list's width, or the screen width before
                // the list has one.
                viewCell.View.Layout(new Rectangle(0, 0, listView.Width > 0 ? listView.Width : Width, 40));
                row = Lines(viewCell.View).SelectMany(l => l).ToList();
            }
            else if (cell is TextCell textCell)
                row = One(textCell.Text, textCell.Text);
            else
                row = new List<Piece>();
            foreach (Piece piece in row.Where(p => p.Tap == null))
                piece.Tap = tap;
            if (row.Count > 0)
                row[0].Shown = (inGroup == -2 ? "" : "  • ") + row[0].Shown;
            return row;
        }

        static IEnumerable<string> HtmlText(string html)
        {
            // HTML is not rendered: scripts and styles are dropped, closing block tags and br
            // become line breaks, other tags are removed and entities decoded, leaving one line
            // for each non-blank run of text.
            string text = Regex.Replace(html ?? string.Empty, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<(br|/p|/h[1-6]|/li|/div|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
            return text.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0);
        }
    }
}
