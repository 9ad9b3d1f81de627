// Stand-in for the phone (the Xamarin.Forms platform) and its console: the phone itself. It sets up Forms as
// Forms.Init does on a phone, runs the app on its UI thread, shows pages coming and going (Appearing,
// Disappearing), answers dialogs, file picks and the network state, and carries out typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTra.Helpers;
using LanroTra.Models;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessDevice
{
    public sealed class Phone
    {
        private static Phone current;
        private static readonly TextWriter stdout = Console.Out;
        private readonly PlatformServices platform;
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly object commandLock = new object();
        private List<Page> shown = new List<Page>();
        private TaskCompletionSource<string> pick;
        private string attached;

        private sealed class Dialog
        {
            public string Line;
            public string[] Buttons;
            public Action<string> Answer;     // button text, or null when dismissed
        }

        private Phone(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            // The app's documents folder (Environment.SpecialFolder.MyDocuments) is the data folder;
            // .NET on Linux reads it from XDG_DOCUMENTS_DIR.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDir);
            Console.SetOut(new LogWriter(this, stdout));

            Ui = new UiThread(Crashed, SyncPages);
            Ui.WaitingForUser = () => { lock (dialogs) return dialogs.Count + (pick != null ? 1 : 0); };
            Ui.HttpInFlight = HttpWatch.Start();

            platform = new PlatformServices(Ui, DataDir);
            Device.PlatformServices = platform;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore(DataDir));
            DependencyService.RegisterSingleton<IMessage>(new Toasts());
            DependencyService.RegisterSingleton<IClipboardService>(Clipboard);

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => ShowSheet(args));
            PopupNavigation.Instance.Pushed += (s, e) => SyncPages();
            PopupNavigation.Instance.Popped += (s, e) => SyncPages();
            FilePickerImplementation.ChooseFile = ChooseFile;
            MediaImplementation.ChooseFile = ChooseFile;
            Xamarin.Essentials.SecureStorage.Folder = DataDir;
        }

        // The folder of this phone's storage: Application.Properties, the app's documents.
        public string DataDir { get; }

        // Every line the phone printed: toasts, dialogs, opened addresses, clipboard, errors, command problems.
        public List<string> Log { get; } = new List<string>();

        // What escaped the app's code (a phone would have crashed or logged it).
        public List<Exception> Errors { get; } = new List<Exception>();

        public UiThread Ui { get; }

        public Application App { get; private set; }

        public Clipboard Clipboard { get; } = new Clipboard();

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

        // Where the console prints the screen (the process's own standard output).
        public static TextWriter Stdout => stdout;

        public bool IsConnected
        {
            get => CrossConnectivity.Current.IsConnected;
            set => ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = value;
        }

        // Starts the app on the phone (one phone per process: Forms keeps its state in statics);
        // a second call restarts the app on the same phone, which keeps its storage.
        public static Phone Start(string dataDir)
        {
            if (current == null)
                current = new Phone(dataDir);
            else if (current.DataDir != Path.GetFullPath(dataDir))
                throw new InvalidOperationException("this process already has a phone, on " + current.DataDir);
            current.Restart();
            return current;
        }

        // Closes the app (as a phone does when the user leaves it) and opens it anew with `new App()`;
        // with wipe, the app's storage (Properties, documents) is cleared first, as for a new install.
        public void Restart(bool wipe = false)
        {
            lock (commandLock)
            {
                if (App != null)
                {
                    // Whatever still waits on the user of the old app is dismissed.
                    Ui.Invoke(() =>
                    {
                        foreach (var d in TakeDialogs())
                            d.Answer(null);
                        pick?.TrySetResult(null);
                        pick = null;
                    });
                    Ui.WaitIdle(Timeout);
                    Ui.Invoke(() =>
                    {
                        App.SendSleep();
                        platform.StopTimers();
                        PopupNavigation.Instance.PopAllAsync(false);
                        foreach (var page in Enumerable.Reverse(shown))
                            ((IPageController)page).SendDisappearing();
                        shown = new List<Page>();
                        App = null;
                    });
                }
                if (wipe)
                {
                    foreach (var file in Directory.GetFiles(DataDir))
                        File.Delete(file);
                    foreach (var folder in Directory.GetDirectories(DataDir))
                        Directory.Delete(folder, true);
                    attached = null;
                }
                // A new app process has none of the texts the old one cached in memory.
                LanroTra.App.LocalizationData = null;
                Ui.Invoke(() =>
                {
                    try
                    {
                        App = new LanroTra.App();
                        App.SendStart();
                    }
                    catch (Exception e)
                    {
                        Crashed(e);
                    }
                });
                Ui.WaitIdle(Timeout);
            }
        }

        // Leaves the app: it goes to sleep and saves its Properties.
        public void Stop()
        {
            lock (commandLock)
            {
                if (App != null)
                    Ui.Invoke(() => App.SendSleep());
                Ui.WaitIdle(Timeout);
            }
        }

        public bool WaitIdle() => Ui.WaitIdle(Timeout);

        // The screen as text (see ScreenText.cs).
        public string Screen() => Ui.Invoke(() => CurrentScreen().Render(Overlays()));

        // Runs one console command, waits until the app is idle, and answers the screen.
        // Throws CommandException when the command cannot be carried out (nothing by that name, ...).
        public string Do(string command)
        {
            lock (commandLock)
            {
                string problem = null;
                try
                {
                    problem = Ui.Invoke(() => Execute(command.Trim()));
                }
                catch (InvalidOperationException e) when (e.InnerException != null)
                {
                    Crashed(e.InnerException);
                }
                if (!Ui.WaitIdle(Timeout))
                    Console.WriteLine("busy: the app is still working after " + Timeout.TotalSeconds + " s");
                string screen = Screen();
                if (problem != null)
                {
                    Console.WriteLine("! " + problem);
                    throw new CommandException(problem, screen);
                }
                return screen;
            }
        }

        private ScreenText CurrentScreen() => HeadlessDevice.ScreenText.Of(App, PopupNavigation.Instance.PopupStack);

        private IEnumerable<string> Overlays()
        {
            lock (dialogs)
                foreach (var d in dialogs)
                    yield return d.Line;
            if (pick != null)
                yield return "picker: choose a file (attach <path>)";
        }

        // Runs on the UI thread; answers a problem, or null when done.
        private string Execute(string command)
        {
            int space = command.IndexOf(' ');
            string verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "":
                case "show":
                    return null;
                case "tap": return Tap(rest);
                case "type": return WithTarget(rest, true, Type);
                case "select": return WithTarget(rest, false, Select);
                case "pick": return WithTarget(rest, false, Pick);
                case "date": return WithTarget(rest, false, SetDate);
                case "time": return WithTarget(rest, false, SetTime);
                case "check": return Check(rest);
                case "pull": return Pull(rest);
                case "back": return Back();
                case "menu": return Menu();
                case "answer": return Answer(rest);
                case "attach": return Attach(rest);
                case "offline":
                    IsConnected = false;
                    Console.WriteLine("network: offline");
                    return null;
                case "online":
                    IsConnected = true;
                    Console.WriteLine("network: online");
                    return null;
                default:
                    return "unknown command " + ScreenText.Quote(verb) + " (show, tap, type, select, pick, date, time, check, pull, back, menu, answer, attach, offline, online, quit)";
            }
        }

        // `verb <target> <value>`: the target is the shortest leading part of rest that names something on screen
        // (or a "quoted" part).
        private string WithTarget(string rest, bool valueMayBeEmpty, Func<Node, string, string> action)
        {
            var screen = CurrentScreen();
            string problem = null;
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                if (end > 0)
                {
                    var node = screen.Find(rest.Substring(1, end - 1), out problem);
                    return node == null ? problem : action(node, rest.Substring(end + 1).Trim());
                }
            }
            var words = rest.Split(' ');
            for (int n = 1; n <= words.Length; n++)
            {
                string value = string.Join(" ", words.Skip(n));
                if (n == words.Length && !valueMayBeEmpty)
                    break;
                var node = screen.Find(string.Join(" ", words.Take(n)), out string p);
                problem = problem ?? p;
                if (node != null)
                    return action(node, value);
            }
            return problem ?? "missing value";
        }

        private string Tap(string address)
        {
            var node = CurrentScreen().Find(address, out string problem);
            if (node == null)
                return problem;
            switch (node.Target)
            {
                case ToolbarItem item:
                    if (!item.IsEnabled)
                        return "disabled: " + address;
                    ((IMenuItemController)item).Activate();
                    return null;
                case ISwipeItem swipe:
                    swipe.OnInvoked();
                    return null;
            }
            if (node.Row >= 0)
                return TapRow(node);
            if (!(node.Target is Element element))
                return TapRowOf(node) ?? "nothing to tap at " + address;
            switch (element)
            {
                case Button button:
                    if (!button.IsEnabled)
                        return "disabled: " + address;
                    // Only Clicked is raised here, and the same holds for the image button below.
                    // On a phone, the button renderer also raises Pressed when the finger goes
                    // down and Released when it comes up.
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    if (!imageButton.IsEnabled)
                        return "disabled: " + address;
                    imageButton.SendClicked();
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
            }
            // The touch goes to the nearest view (this one or one around it) that listens for taps,
            // or selects the row of a list it lies in.
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is Cell || e is ItemsView)
                    break;
                // Text inside a SwipeItemView (a swiped row's Edit/Delete) invokes that swipe item.
                if (e is ISwipeItem swipeItem)
                {
                    swipeItem.OnInvoked();
                    return null;
                }
                if (e is View view && ScreenText.HasTap(view))
                {
                    if (!view.IsEnabled)
                        return "disabled: " + address;
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                    // A view whose recognizers all need two or more taps has them fire on this
                    // single tap. On a phone, a recognizer fires only after its
                    // NumberOfTapsRequired taps.
                    foreach (var tap in single.Count > 0 ? single : taps)
                        tap.SendTapped(view);
                    return null;
                }
            }
            return TapRowOf(node) ?? "nothing to tap at " + address;
        }

        private string TapRowOf(Node node)
        {
            for (var n = node; n != null; n = n.Parent)
                if (n.Row >= 0)
                    return TapRow(n);
            return null;
        }

        private string TapRow(Node row)
        {
            switch (row.Target)
            {
                case ListView list:
                    var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    int group = 0, index = row.Row;
                    if (list.IsGroupingEnabled)
                    {
                        for (group = 0; group < templated.Count && index >= templated.GetGroup(group).Count; group++)
                            index -= templated.GetGroup(group).Count;
                    }
                    ((IListViewController)list).NotifyRowTapped(group, index, row.Cell);
                    return null;
                case SelectableItemsView items:
                    if (items.SelectionMode == SelectionMode.None)
                        return "the list does not select rows";
                    // In Multiple mode the row's item is added even when it is already selected.
                    // On a phone, a tap on a selected row of a CollectionView in this mode
                    // deselects it.
                    if (items.SelectionMode == SelectionMode.Multiple)
                        items.SelectedItems.Add(row.Item);
                    else
                        items.SelectedItem = row.Item;
                    return null;
                default:
                    var first = row.Children.FirstOrDefault();
                    return first?.Target is View view && ScreenText.HasTap(view) ? Tap(view) : "nothing to tap in row " + row.Row;
            }
        }

        private string Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
            return null;
        }

        private string Type(Node node, string text)
        {
            if (!(node.Target is InputView input))
                return "cannot type into " + (node.Name ?? node.Line);
            if (!input.IsEnabled || input.IsReadOnly)
                return "disabled: " + (node.Name ?? node.Line);
            Focus(input, true);
            // The whole text arrives as one change, so TextChanged fires once with all of it. The
            // field then loses focus at once. Typing on a phone raises TextChanged for each
            // keystroke and keeps the focus until the user leaves the field.
            input.Text = text;
            Focus(input, false);
            return null;
        }

        private string Select(Node node, string value)
        {
            if (!int.TryParse(value, out int row))
                return "select <list> <row number>";
            var rowNode = node.All().FirstOrDefault(n => n.Row == row && (n.Parent == node || n.Parent?.Parent == node));
            return rowNode == null ? "no row " + row : TapRow(rowNode);
        }

        private string Pick(Node node, string value)
        {
            if (!(node.Target is Picker picker))
                return "not a picker: " + (node.Name ?? node.Line);
            int index = int.TryParse(value, out int n) ? n : picker.Items.IndexOf(picker.Items.FirstOrDefault(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 || index >= picker.Items.Count)
                return "no row " + ScreenText.Quote(value) + " in the picker";
            Focus(picker, true);
            picker.SelectedIndex = index;
            Focus(picker, false);
            return null;
        }

        private string SetDate(Node node, string value)
        {
            if (!(node.Target is DatePicker picker))
                return "not a date picker: " + (node.Name ?? node.Line);
            if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return "date <name> <yyyy-MM-dd>";
            Focus(picker, true);
            picker.Date = date;
            // A date picker that can show "no date" (NullableDate) now has one, even when it is the date it held.
            var nullable = picker.GetType().GetProperty("NullableDate", typeof(DateTime?));
            if (nullable != null && nullable.CanWrite)
                nullable.SetValue(picker, date);
            Focus(picker, false);
            return null;
        }

        private string SetTime(Node node, string value)
        {
            if (!(node.Target is TimePicker picker))
                return "not a time picker: " + (node.Name ?? node.Line);
            if (!TimeSpan.TryParseExact(value, "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                return "time <name> <HH:mm>";
            Focus(picker, true);
            picker.Time = time;
            Focus(picker, false);
            return null;
        }

        // What a renderer reports when the user enters or leaves a field (Focused / Unfocused).
        private static void Focus(VisualElement element, bool focused) =>
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private string Check(string address)
        {
            var node = CurrentScreen().Find(address, out string problem);
            if (node == null)
                return problem;
            switch (node.Target)
            {
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case View view when view.GetType().GetProperty("Checked", typeof(bool)) != null:
                    if (ScreenText.HasTap(view))
                        return Tap(view);
                    var property = view.GetType().GetProperty("Checked", typeof(bool));
                    property.SetValue(view, !(bool)property.GetValue(view));
                    return null;
            }
            return "not a check box: " + address;
        }

        // A pull on a list or a pull-to-refresh layout (the named one, or the first on screen).
        private string Pull(string address)
        {
            var screen = CurrentScreen();
            Node node;
            string problem = null;
            if (address == "")
                node = screen.Root?.All().FirstOrDefault(n => n.Target is ListView l && l.IsPullToRefreshEnabled || n.Target is RefreshView
                    || n.Target is View v && v.GetType().GetProperty("RefreshCommand") != null);
            else
                node = screen.Find(address, out problem);
            if (node == null)
                return problem ?? "nothing to pull on screen";
            for (Element e = node.Target as Element; e != null && !(e is Page); e = e.Parent)
            {
                switch (e)
                {
                    case ListView list when list.IsPullToRefreshEnabled:
                        ((IElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
                        ((IListViewController)list).SendRefreshing();
                        return null;
                    case RefreshView refresh:
                        refresh.IsRefreshing = true;
                        return null;
                }
                var command = e.GetType().GetProperty("RefreshCommand");
                var refreshing = e.GetType().GetProperty("IsRefreshing", typeof(bool));
                if (command != null && refreshing != null)
                {
                    var enabled = e.GetType().GetProperty("IsPullToRefreshEnabled", typeof(bool));
                    if (enabled != null && !(bool)enabled.GetValue(e))
                        return "pull to refresh is off";
                    refreshing.SetValue(e, true);
                    var parameter = e.GetType().GetProperty("RefreshCommandParameter")?.GetValue(e);
                    if (command.GetValue(e) is ICommand c && c.CanExecute(parameter))
                        c.Execute(parameter);
                    return null;
                }
            }
            return "nothing to pull at " + address;
        }

        // The hardware back button: a dialog, else the top popup, else the top modal page, else the pages.
        private string Back()
        {
            Dialog dialog;
            lock (dialogs)
            {
                dialog = dialogs.LastOrDefault();
                dialogs.Remove(dialog);
            }
            if (dialog != null)
            {
                dialog.Answer(null);
                return null;
            }
            if (pick != null)
            {
                var p = pick;
                pick = null;
                p.TrySetResult(null);
                return null;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                // A popup closes on back unless its page overrides OnBackButtonPressed and answers true.
                var top = popups[popups.Count - 1];
                var handler = top.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
                bool own = handler != null && handler.DeclaringType != typeof(Page);
                if (!own || !top.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync(top);
                return null;
            }
            var modal = App.NavigationProxy.ModalStack;
            if (modal.Count > 0)
            {
                var top = modal[modal.Count - 1];
                if (!top.SendBackButtonPressed())
                    App.MainPage.Navigation.PopModalAsync();
                return null;
            }
            // Here the app only logs a line and keeps running without going to sleep. On Android,
            // back on the root page closes the activity and the app's OnSleep runs.
            if (App.MainPage != null && !App.MainPage.SendBackButtonPressed())
                Console.WriteLine("back: the app goes to the background");
            return null;
        }

        private string Menu()
        {
            var modal = App.NavigationProxy.ModalStack;
            for (Page page = modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage; page != null;)
            {
                if (page is FlyoutPage flyout)
                {
                    flyout.IsPresented = true;
                    return null;
                }
                page = page is IPageContainer<Page> container ? container.CurrentPage : null;
            }
            return "this page has no menu";
        }

        private string Answer(string text)
        {
            Dialog dialog;
            lock (dialogs)
                dialog = dialogs.LastOrDefault();
            if (dialog == null)
                return "no dialog to answer";
            var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                return "the dialog has no button " + ScreenText.Quote(text);
            lock (dialogs)
                dialogs.Remove(dialog);
            dialog.Answer(button);
            return null;
        }

        private string Attach(string path)
        {
            if (path == "")
                return "attach <file path>";
            path = Path.GetFullPath(path.Trim('"'));
            if (!File.Exists(path))
                return "no file " + path;
            Console.WriteLine("attach: " + path);
            if (pick != null)
            {
                var p = pick;
                pick = null;
                p.TrySetResult(path);
            }
            else
                attached = path;
            return null;
        }

        // The file picker / camera / gallery: the file given with `attach` (before or after the pick).
        private Task<string> ChooseFile()
        {
            if (attached != null)
            {
                string path = attached;
                attached = null;
                return Task.FromResult(path);
            }
            Console.WriteLine("picker: choose a file (attach <path>)");
            pick = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            return pick.Task;
        }

        private void ShowAlert(AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            var dialog = new Dialog
            {
                Line = "dialog: " + ScreenText.Quote(args.Title) + " " + ScreenText.Quote(args.Message) + " " + string.Join(" ", buttons.Select(b => "[" + b + "]")),
                Buttons = buttons,
                Answer = b => args.SetResult(b != null && b == args.Accept),
            };
            Open(dialog);
        }

        private void ShowSheet(ActionSheetArguments args)
        {
            var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray();
            var dialog = new Dialog
            {
                Line = "sheet: " + ScreenText.Quote(args.Title) + " " + string.Join(" ", buttons.Select(b => "[" + b + "]")),
                Buttons = buttons,
                Answer = b => args.SetResult(b ?? args.Cancel),
            };
            Open(dialog);
        }

        private void Open(Dialog dialog)
        {
            lock (dialogs)
                dialogs.Add(dialog);
            Console.WriteLine(dialog.Line);
        }

        private List<Dialog> TakeDialogs()
        {
            lock (dialogs)
            {
                var all = dialogs.ToList();
                dialogs.Clear();
                return all;
            }
        }

        // Pages that come on screen get Appearing, pages that leave it Disappearing, as a renderer sends them.
        private void SyncPages()
        {
            if (App == null)
                return;
            var now = new List<Page>();
            var modal = App.NavigationProxy.ModalStack;
            Shown(modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage, now);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                Shown(popup, now);
            var before = shown;
            shown = now;
            foreach (var page in Enumerable.Reverse(before))
                if (!now.Contains(page))
                    ((IPageController)page).SendDisappearing();
            foreach (var page in now)
            {
                if (before.Contains(page))
                    continue;
                page.IsPlatformEnabled = true;
                ((IPageController)page).SendAppearing();
            }
        }

        private static void Shown(Page page, List<Page> list)
        {
            if (page == null)
                return;
            list.Add(page);
            if (page is FlyoutPage flyout)
            {
                Shown(flyout.Flyout, list);
                Shown(flyout.Detail, list);
            }
            else if (page is IPageContainer<Page> container)
                Shown(container.CurrentPage, list);
        }

        private void Crashed(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            lock (Errors)
                Errors.Add(e);
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }

        internal void Logged(string line)
        {
            lock (Log)
                Log.Add(line);
        }
    }

    public sealed class CommandException : Exception
    {
        public CommandException(string problem, string screen) : base(problem + "\n" + screen)
        {
            Problem = problem;
            Screen = screen;
        }

        public string Problem { get; }

        public string Screen { get; }
    }
}
