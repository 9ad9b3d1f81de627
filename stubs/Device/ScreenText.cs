// Stand-in for the phone (the Xamarin.Forms platform) and its console: what the phone shows, as text.
// Walks the page on top and makes one node per visible element; the nodes print the screen and are
// what the console's commands address (by x:Name, visible text or placeholder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessDevice
{
    /// <summary>
    /// Turns the top page (popup, then modal, then main page, going into open flyouts and current
    /// pages) into a tree of Nodes, skipping invisible elements. Each node may print one Line and
    /// carries a Name and Texts for lookup. ListView cells, ItemsView items and bindable-layout
    /// children become numbered row nodes. Names come from StyleId, then from instance fields of
    /// app types recorded before their children are walked, then from AutomationId. Render indents
    /// each printed level by two spaces and prints a row on one line, and Find matches a name, then
    /// exact text, then a unique substring.
    /// </summary>
    public sealed class Node
    {
        public object Target;             // an Element, a ToolbarItem, an ISwipeItem, a Cell, or a list row
        public string Line;               // what the screen prints for it; null prints nothing
        public string Name;
        public List<string> Texts = new List<string>();
        public List<Node> Children = new List<Node>();
        public Node Parent;
        public int Row = -1;              // a row of a list: its index
        public object Item;               // a row: its item
        public Cell Cell;                 // a row of a ListView: its cell

        public IEnumerable<Node> All()
        {
            yield return this;
            foreach (var c in Children)
                foreach (var n in c.All())
                    yield return n;
        }
    }

    public sealed class ScreenText
    {
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> generated =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private static readonly Dictionary<Type, FieldInfo[]> fieldsOfType = new Dictionary<Type, FieldInfo[]>();
        private readonly Dictionary<object, string> fieldNames = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

        public Page Page;
        public string Where;                 // "", "modal", "popup", "drawer"
        public Node Root;
        public List<Node> Toolbar = new List<Node>();

        // The page on top: the top popup, else the top modal page, else the main page's current page
        // (the drawer when it is open).
        public static Page TopPage(Application app, IReadOnlyList<Page> popups, out string where)
        {
            where = "";
            if (popups.Count > 0)
            {
                where = "popup";
                return popups[popups.Count - 1];
            }
            var modal = app.NavigationProxy.ModalStack;
            if (modal.Count > 0)
            {
                where = "modal";
                return Leaf(modal[modal.Count - 1], ref where);
            }
            return app.MainPage == null ? null : Leaf(app.MainPage, ref where);
        }

        public static Page Leaf(Page page, ref string where)
        {
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented)
                        where = "drawer";
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                else
                    return page;
            }
        }

        public static ScreenText Of(Application app, IReadOnlyList<Page> popups)
        {
            var screen = new ScreenText();
            if (app == null)
                return screen;
            screen.Page = TopPage(app, popups, out screen.Where);
            if (screen.Page == null)
                return screen;
            screen.Root = new Node { Target = screen.Page };
            screen.Remember(screen.Page);
            screen.Root.Name = screen.NameOf(screen.Page);
            screen.AddToolbar();
            screen.AddChildren(screen.Page, screen.Root);
            return screen;
        }

        private void AddToolbar()
        {
            // A phone shows toolbar items only in the navigation bar of a NavigationPage.
            if (!(Page.Parent is NavigationPage) || !NavigationPage.GetHasNavigationBar(Page))
                return;
            for (Element e = Page; e is Page p; e = e.Parent)
            {
                foreach (var item in p.ToolbarItems)
                {
                    if (!item.IsEnabled && string.IsNullOrEmpty(item.Text))
                        continue;
                    var node = new Node { Target = item, Name = item.StyleId ?? item.AutomationId, Line = "[" + (item.Text ?? SourceText(item.IconImageSource)) + "]" };
                    node.Texts.Add(item.Text);
                    node.Texts.Add(SourceText(item.IconImageSource));
                    Toolbar.Add(node);
                }
            }
        }

        public string Render(IEnumerable<string> overlays)
        {
            var sb = new StringBuilder();
            foreach (var o in overlays)
                sb.AppendLine(o);
            if (Page == null)
                return sb.Append("(no page)").ToString();
            string where = Where == "" ? "" : Where + " ";
            sb.Append("== ").Append(where).Append(Page.GetType().Name);
            if (!string.IsNullOrEmpty(Page.Title))
                sb.Append(' ').Append(Quote(Page.Title));
            sb.AppendLine(" ==");
            if (Toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" ", Toolbar.Select(t => t.Line)));
            foreach (var child in Root.Children)
                Print(child, 0, sb);
            return sb.ToString().TrimEnd();
        }

        private static void Print(Node node, int depth, StringBuilder sb)
        {
            if (node.Row >= 0)
            {
                var parts = node.Children.SelectMany(Flat).ToList();
                sb.Append(new string(' ', depth * 2)).Append('[').Append(node.Row).Append("] ").AppendLine(string.Join(" | ", parts).TrimEnd());
                return;
            }
            int inner = depth;
            if (node.Line != null)
            {
                sb.Append(new string(' ', depth * 2)).AppendLine(node.Line);
                inner++;
            }
            foreach (var c in node.Children)
                Print(c, inner, sb);
        }

        private static IEnumerable<string> Flat(Node node)
        {
            if (node.Row >= 0)
            {
                yield return "[" + node.Row + "] " + string.Join(" | ", node.Children.SelectMany(Flat));
                yield break;
            }
            if (node.Line != null)
                yield return node.Line;
            foreach (var c in node.Children)
                foreach (var s in Flat(c))
                    yield return s;
        }

        private Node Add(Node parent, object target)
        {
            var node = new Node { Target = target, Parent = parent };
            parent.Children.Add(node);
            return node;
        }

        private void AddElement(Element e, Node parent)
        {
            if (e == null || (e is VisualElement ve && !ve.IsVisible))
                return;
            Remember(e);
            var node = Add(parent, e);
            node.Name = NameOf(e);
            Describe(e, node);
            AddChildren(e, node);
        }

        private void AddChildren(Element e, Node node)
        {
            switch (e)
            {
                case ListView list:
                    AddListRows(list, node);
                    return;
                case ItemsView items:
                    AddItemsRows(items, node);
                    return;
                case SwipeView swipe:
                    AddElement(swipe.Content, node);
                    foreach (var items in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems })
                        if (items != null)
                            foreach (ISwipeItem item in items)
                                AddSwipeItem(item, node);
                    return;
            }
            if (e is Layout<View> layout && BindableLayout.GetItemsSource(layout) != null)
            {
                int row = 0;
                foreach (var child in layout.Children)
                {
                    var rowNode = Add(node, layout);
                    rowNode.Row = row++;
                    rowNode.Item = child.BindingContext;
                    AddElement(child, rowNode);
                }
                return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren)
                AddElement(child, node);
        }

        private void AddSwipeItem(ISwipeItem item, Node parent)
        {
            if (!item.IsVisible)
                return;
            if (item is SwipeItemView view)
            {
                var node = Add(parent, item);
                node.Name = NameOf(view);
                node.Line = "swipe" + Named(node.Name);
                AddChildren(view, node);
            }
            else if (item is SwipeItem menu)
            {
                var node = Add(parent, item);
                node.Name = NameOf(menu);
                node.Line = "swipe" + Named(node.Name) + " " + Quote(menu.Text);
                node.Texts.Add(menu.Text);
            }
        }

        private void AddListRows(ListView list, Node node)
        {
            var controller = (IListViewController)list;
            AddElement(controller.HeaderElement, node);
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int row = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = Add(node, group.HeaderContent);
                    header.Line = "group " + Quote(CellText(group.HeaderContent) ?? controller.GetDisplayTextFromGroup(group.BindingContext));
                    for (int i = 0; i < group.Count; i++)
                        AddCellRow(list, node, group[i], row++);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                    AddCellRow(list, node, templated[i], row++);
            }
            AddElement(controller.FooterElement, node);
            node.Line = (node.Line ?? "ListView" + Named(node.Name)) + " (" + row + " rows)" + (list.IsRefreshing ? " refreshing" : "");
        }

        private void AddCellRow(ListView list, Node node, Cell cell, int row)
        {
            var rowNode = Add(node, list);
            rowNode.Row = row;
            rowNode.Cell = cell;
            rowNode.Item = cell.BindingContext;
            AddCell(cell, rowNode);
        }

        private void AddCell(Cell cell, Node rowNode)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    Remember(viewCell);
                    AddElement(viewCell.View, rowNode);
                    break;
                case SwitchCell sw:
                    Leaf(rowNode, cell, "Switch " + Quote(sw.Text) + (sw.On ? " on" : " off"), sw.Text);
                    break;
                case EntryCell entry:
                    Leaf(rowNode, cell, "Entry " + Quote(entry.Label) + " text=" + Quote(entry.Text), entry.Label, entry.Placeholder);
                    break;
                case TextCell text:
                    Leaf(rowNode, cell, Quote(text.Text) + (string.IsNullOrEmpty(text.Detail) ? "" : " " + Quote(text.Detail)), text.Text, text.Detail);
                    break;
            }
        }

        private void Leaf(Node parent, object target, string line, params string[] texts)
        {
            var node = Add(parent, target);
            node.Line = line;
            node.Texts.AddRange(texts);
        }

        private static string CellText(Cell cell) => cell is TextCell t ? t.Text : null;

        private void AddItemsRows(ItemsView items, Node node)
        {
            int row = 0;
            if (items.ItemsSource != null)
            {
                bool grouped = items is GroupableItemsView g && g.IsGrouped;
                foreach (var item in items.ItemsSource)
                {
                    if (grouped && item is IEnumerable group && !(item is string))
                    {
                        var header = Add(node, items);
                        header.Line = "group " + Quote(item.ToString());
                        foreach (var inner in group)
                            AddItemRow(items, node, inner, row++);
                    }
                    else
                        AddItemRow(items, node, item, row++);
                }
            }
            node.Line = (node.Line ?? items.GetType().Name + Named(node.Name)) + " (" + row + " rows)";
        }

        private void AddItemRow(ItemsView items, Node node, object item, int row)
        {
            var rowNode = Add(node, items);
            rowNode.Row = row;
            rowNode.Item = item;
            var view = ItemView(items, item);
            if (view != null)
                AddElement(view, rowNode);
            else
                Leaf(rowNode, item, Quote(item?.ToString()), item?.ToString());
        }

        // The view a CollectionView shows for an item, made once from its ItemTemplate as a renderer does.
        private static View ItemView(ItemsView items, object item)
        {
            var template = items.ItemTemplate;
            if (template == null || item == null)
                return null;
            var views = generated.GetOrCreateValue(items);
            if (!views.TryGetValue(item, out var view))
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, items);
                view = template.CreateContent() as View;
                if (view == null)
                    return null;
                view.BindingContext = item;
                items.AddLogicalChild(view);
                views[item] = view;
            }
            return view;
        }

        // One line for the element: its kind, [name], and what a user sees of it.
        private void Describe(Element e, Node node)
        {
            string name = Named(node.Name);
            string disabled = e is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Label label:
                    string text = LabelText(label);
                    node.Texts.Add(text);
                    if (!string.IsNullOrEmpty(text))
                        node.Line = (name == "" ? "" : "Label" + name + " ") + Quote(text);
                    else if (name != "")
                        node.Line = "Label" + name + " \"\"";
                    return;
                case Button button:
                    node.Texts.Add(button.Text);
                    node.Line = "Button" + name + " " + Quote(button.Text) + disabled;
                    return;
                case ImageButton imageButton:
                    node.Texts.Add(SourceText(imageButton.Source));
                    node.Line = "ImageButton" + name + " source=" + SourceText(imageButton.Source) + disabled;
                    return;
                case Entry entry:
                    node.Line = Input("Entry", name, entry.Placeholder, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + disabled;
                    node.Texts.Add(entry.Placeholder);
                    return;
                case Editor editor:
                    node.Line = Input("Editor", name, editor.Placeholder, editor.Text) + disabled;
                    node.Texts.Add(editor.Placeholder);
                    return;
                case SearchBar search:
                    node.Line = Input("SearchBar", name, search.Placeholder, search.Text) + disabled;
                    node.Texts.Add(search.Placeholder);
                    return;
                case Picker picker:
                    var options = picker.Items.Select((s, i) => "[" + i + "] " + s);
                    string chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    node.Line = "Picker" + name + (string.IsNullOrEmpty(picker.Title) ? "" : " title=" + Quote(picker.Title)) + " selected=" + Quote(chosen) + " items: " + string.Join(", ", options) + disabled;
                    node.Texts.Add(picker.Title);
                    return;
                case DatePicker date:
                    var nullable = e.GetType().GetProperty("NullableDate");
                    bool empty = nullable != null && nullable.PropertyType == typeof(DateTime?) && nullable.GetValue(e) == null;
                    node.Line = "DatePicker" + name + " " + (empty ? "(no date)" : date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format)) + disabled;
                    return;
                case TimePicker time:
                    node.Line = "TimePicker" + name + " " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "HH:mm" : time.Format) + disabled;
                    return;
                case CheckBox check:
                    node.Line = "CheckBox" + name + (check.IsChecked ? " [x]" : " [ ]") + disabled;
                    return;
                case Switch toggle:
                    node.Line = "Switch" + name + (toggle.IsToggled ? " on" : " off") + disabled;
                    return;
                case Image image:
                    string source = SourceText(image.Source);
                    node.Texts.Add(source);
                    if (name != "" || HasTap(image))
                        node.Line = "Image" + name + " source=" + source;
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        node.Line = "ActivityIndicator" + name + " running";
                    return;
                case WebView web:
                    node.Line = "WebView" + name + " source=" + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? Quote(html.Html) : "");
                    return;
                case ListView _:
                case ItemsView _:
                    node.Line = e.GetType().Name + name;
                    return;
            }
            var checkedProperty = e.GetType().GetProperty("Checked", typeof(bool));
            if (checkedProperty != null)
            {
                node.Line = e.GetType().Name + name + ((bool)checkedProperty.GetValue(e) ? " [x]" : " [ ]") + disabled;
                return;
            }
            var refreshing = e.GetType().GetProperty("IsRefreshing", typeof(bool));
            if (name != "")
                node.Line = e.GetType().Name + name + (refreshing != null && (bool)refreshing.GetValue(e) ? " refreshing" : "") + disabled;
        }

        private static string Input(string kind, string name, string placeholder, string text) =>
            kind + name + (string.IsNullOrEmpty(placeholder) ? "" : " placeholder=" + Quote(placeholder)) + " text=" + Quote(text);

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            // A phone draws an HTML label as formatted text: here its tags go and its entities are decoded.
            if (label.TextType == TextType.Html && label.Text != null)
                return System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(label.Text, "<[^>]*>", ""));
            return label.Text;
        }

        public static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        public static string SourceText(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return "";
                default: return source.GetType().Name;
            }
        }

        private static string Named(string name) => string.IsNullOrEmpty(name) ? "" : "[" + name + "]";

        public static string Quote(string s) =>
            "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\\n").Replace("\n", "\\n") + "\"";

        // The x:Name of an element: XAML's StyleId, else the field of a page or view that holds it.
        public string NameOf(Element e)
        {
            if (!string.IsNullOrEmpty(e.StyleId))
                return e.StyleId;
            if (fieldNames.TryGetValue(e, out var field))
                return field;
            return string.IsNullOrEmpty(e.AutomationId) ? null : e.AutomationId;
        }

        // Pages and views of the app keep their named elements in fields (also those built in C#).
        private void Remember(Element e)
        {
            var type = e.GetType();
            if (type.Assembly == typeof(Element).Assembly)
                return;
            if (!fieldsOfType.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<')));
                fields = list.ToArray();
                fieldsOfType[type] = fields;
            }
            foreach (var f in fields)
                if (f.GetValue(e) is Element value && !fieldNames.ContainsKey(value))
                    fieldNames[value] = f.Name;
        }

        // Finds what an address names: `name`, `text`, `placeholder`, or `list[row]` / `list[row]/name`.
        public Node Find(string address, out string problem)
        {
            problem = null;
            if (Root == null)
            {
                problem = "no page on screen";
                return null;
            }
            var scope = new List<Node>(Toolbar) { Root };
            int bracket = address.IndexOf('[');
            int close = bracket > 0 ? address.IndexOf(']', bracket) : -1;
            if (bracket > 0 && close > bracket && int.TryParse(address.Substring(bracket + 1, close - bracket - 1), out int row))
            {
                var list = Match(scope.SelectMany(n => n.All()), address.Substring(0, bracket).Trim(), false);
                if (list == null)
                {
                    problem = "no list " + Quote(address.Substring(0, bracket));
                    return null;
                }
                var rowNode = list.All().FirstOrDefault(n => n.Row == row && n.Parent != null && (n.Parent == list || n.Parent.Parent == list));
                if (rowNode == null && list.Target is Layout<View> layout && row < layout.Children.Count)
                    rowNode = list.All().FirstOrDefault(n => n.Target == layout.Children[row]);
                if (rowNode == null)
                {
                    problem = "no row " + row + " in " + Quote(address.Substring(0, bracket));
                    return null;
                }
                string rest = address.Substring(close + 1).TrimStart('/').Trim();
                if (rest == "")
                    return rowNode;
                var inRow = Match(rowNode.All().Skip(1), rest, true);
                if (inRow == null)
                    problem = "nothing called " + Quote(rest) + " in " + Quote(address.Substring(0, close + 1));
                return inRow;
            }
            var found = Match(scope.SelectMany(n => n.All()), address, true);
            if (found == null)
                problem = "nothing called " + Quote(address) + " on screen";
            return found;
        }

        private static Node Match(IEnumerable<Node> nodes, string key, bool byText)
        {
            var all = nodes.ToList();
            var hit = all.FirstOrDefault(n => string.Equals(n.Name, key, StringComparison.OrdinalIgnoreCase));
            if (hit != null || !byText)
                return hit ?? all.FirstOrDefault(n => n.Texts.Any(t => string.Equals(t, key, StringComparison.OrdinalIgnoreCase)));
            hit = all.FirstOrDefault(n => n.Texts.Any(t => string.Equals(t?.Trim(), key, StringComparison.OrdinalIgnoreCase)));
            if (hit != null)
                return hit;
            var partial = all.Where(n => n.Texts.Any(t => t != null && t.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            return partial.Count == 1 ? partial[0] : null;
        }
    }
}
