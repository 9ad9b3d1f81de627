/*
 * Lays out the items of a list in a grid with NumOfColumns equal-width columns, wrapped with
 * optional Header and Footer views in a vertical StackLayout, and shows a placeholder label while
 * the list is null or empty. Changes to ItemsSource, ItemTemplate, ItemsPanel and NumOfColumns all
 * lead to FillContainer, which reuses existing grid children by index and rebinds them. The grid
 * is either the caller's ItemsPanel or a private one created on demand and kept in the grid field.
 * When ItemsSource raises collection-change notifications, every change triggers a refill. Without
 * a template, each item is shown as a Label with its ToString text and ItemStyle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    public class WrapGridView : ContentView
    {
        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(WrapGridView), null);
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(WrapGridView), StackOrientation.Vertical, propertyChanged: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnOrientationPropertyChanged((StackOrientation)oldValue, (StackOrientation)newValue));
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(WrapGridView), 10d, propertyChanged: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnSpacingPropertyChanged((double)oldValue, (double)newValue));
        public static readonly BindableProperty ItemStyleProperty =
            BindableProperty.Create(nameof(ItemStyle), typeof(Style), typeof(WrapGridView), null, propertyChanged: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnItemStylePropertyChanged(newValue as Style));
        /// <summary>
        /// A Grid given here takes the place of the private grid; the callback empties both the old
        /// panel and the private grid, then fills the new panel.
        /// </summary>
        public static readonly BindableProperty ItemsPanelProperty =
            BindableProperty.Create(nameof(ItemsPanel), typeof(Grid), typeof(WrapGridView), null, propertyChanged: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnItemsPanelPropertyChanged((Grid)oldValue, (Grid)newValue));
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(WrapGridView), null, propertyChanged: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnItemsSourceChanged((IList)oldValue, (IList)newValue));
        /// <summary>
        /// Registered with propertyChanging, so the callback runs before the new value is stored;
        /// that is why OnItemTemplateChanged passes newValue on to FillContainer instead of reading
        /// ItemTemplate.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(WrapGridView), null, propertyChanging: (bindable, oldValue, newValue) => ((WrapGridView)bindable).OnItemTemplateChanged((DataTemplate)oldValue, (DataTemplate)newValue));
        /// <summary>
        /// FillContainer divides the item index by this value, so it is expected to be at least 1.
        /// </summary>
        public static readonly BindableProperty NumOfColumnsProperty =
            BindableProperty.Create(nameof(NumOfColumns), typeof(int), typeof(WrapGridView), 2, propertyChanged: OnNumOfColumnsChanged);

        /// <summary>
        /// One placeholder label, reused for every empty state and put back as Content whenever
        /// there is nothing to show.
        /// </summary>
        Label noItemsLabel;
        /// <summary>
        /// The private default grid; null while ItemsPanel is in use or after the list was cleared.
        /// </summary>
        Grid grid;

        public WrapGridView()
        {
            Padding = new Thickness(0, 0, 0, 0);

            noItemsLabel = new Label() { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            // Style and text come through bindings to this view, so the placeholder follows
            // ItemStyle and PlaceholderText without any change callback.
            noItemsLabel.SetBinding(StyleProperty, new Binding(nameof(ItemStyle), source: this));
            noItemsLabel.SetBinding(Label.TextProperty, new Binding(nameof(PlaceholderText), source: this));

            Content = noItemsLabel;
        }

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        public Grid ItemsPanel
        {
            get { return (Grid)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Plain properties, not bindable: a new Header or Footer appears only on the next
        /// FillContainer call.
        /// </summary>
        public View Header { set; get; }

        public View Footer { set; get; }

        public int NumOfColumns
        {
            get { return (int)GetValue(NumOfColumnsProperty); }
            set { SetValue(NumOfColumnsProperty, value); }
        }

        /// <summary>
        /// ItemsPanel always wins. Otherwise the cached grid is returned, and it is created only
        /// when createDefaultContainer is true, so callers passing false can get null. Spacing is
        /// read only when the grid is created.
        /// </summary>
        Grid GetOrCreateLayoutContainer(bool createDefaultContainer)
        {
            if (ItemsPanel != null)
                return ItemsPanel;

            if (createDefaultContainer && grid == null)
                grid = new Grid() { ColumnSpacing = Spacing, RowSpacing = Spacing, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand };
            
            return grid;
        }

        private void OnOrientationPropertyChanged(StackOrientation oldValue, StackOrientation newValue)
        {
        }

        private void OnSpacingPropertyChanged(double oldValue, double newValue)
        {
        }

        private void OnItemsPanelPropertyChanged(Grid oldValue, Grid newValue)
        {
            // Detaches the current StackLayout before its grid is emptied.
            Content = null;

            //Remove old grid items
            if (grid != null)
            {
                grid.Children.Clear();
                // The private grid is dropped only when a new panel replaces it; if ItemsPanel is
                // set back to null, the emptied private grid is picked up again by FillContainer.
                if (newValue != null)
                    grid = null;
            }

            //Empty previous grid items
            if (oldValue != null)
                oldValue.Children.Clear();

            // Passing the new panel directly; with a null panel FillContainer resolves the
            // container itself, and with no items it shows the placeholder.
            FillContainer(newValue, ItemsSource, ItemTemplate);
        }

        private void OnItemTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            if (oldValue == newValue)
                return;

            IList itemsSource = ItemsSource;

            // With no items there is nothing to rebuild and the placeholder stays.
            if (itemsSource != null && itemsSource.Count > 0)
            {
                var container = GetOrCreateLayoutContainer(true);
                // Clearing first makes FillContainer inflate every item from the new template
                // rather than rebinding views built from the old one.
                container.Children.Clear();
                FillContainer(container, itemsSource, newValue);
            }
        }

        private void OnItemsSourceChanged(IList oldValue, IList newValue)
        {
            if (oldValue != null)
            {
                var oldObservableCollection = oldValue as INotifyCollectionChanged;
                if (oldObservableCollection != null)
                    oldObservableCollection.CollectionChanged -= OnCollectionChanged;
            }

            if (newValue == null)
            {
                // False avoids creating a grid only to clear it.
                var container = GetOrCreateLayoutContainer(false);

                if (container != null)
                {
                    container.Children.Clear();
                    grid = null;
                }

                Content = noItemsLabel;
                return;
            }
            else
                FillContainer(null, newValue, ItemTemplate);

            // Subscribed only after the first fill, so the handler refills a view that already
            // shows this collection.
            var newObservableCollection = newValue as INotifyCollectionChanged;
            if (newObservableCollection != null)
                newObservableCollection.CollectionChanged += OnCollectionChanged;
        }
        
        private void OnItemStylePropertyChanged(Style style)
        {
            // With a template, item appearance belongs to the template; only the plain text labels
            // are restyled here.
            if (ItemTemplate != null)
                return;

            var container = GetOrCreateLayoutContainer(false);

            if (container != null)
            {
                // OfType skips any non-Label children, such as views from a panel supplied by the
                // caller.
                foreach (Label child in container.Children.OfType<Label>())
                {
                    if (style != null)
                        child.Style = style;
                    else
                        child.ClearValue(Label.StyleProperty);
                }
            }
        }

        private static void OnNumOfColumnsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var layout = bindable as WrapGridView;
            // Cell positions depend on the column count, so children are cleared and every item is
            // placed again.
            if (layout.ItemsSource != null && layout.ItemsSource.Count > 0)
            {
                var container = layout.GetOrCreateLayoutContainer(true);
                container.Children.Clear();
                layout.FillContainer(container, layout.ItemsSource, layout.ItemTemplate);
            }
        }

        void FillContainer(Grid container, IList newValue, DataTemplate itemTemplate)
        {
            // Callers pass null to let the container be resolved here, creating the private grid
            // if needed.
            if (container == null)
                container = GetOrCreateLayoutContainer(true);

            // Empty or null list: placeholder back in place, container emptied, and the private
            // grid reference dropped.
            if (newValue == null || newValue.Count == 0)
            {
                Content = noItemsLabel;
                container.Children.Clear();
                grid = null;
                return;
            }

            // A new StackLayout is built on each call, and Header, container and Footer are moved
            // into it in that order.
            var stackLayout = new StackLayout() { Spacing = 0, Orientation = StackOrientation.Vertical };
            if (Header != null)
                stackLayout.Children.Add(Header);
            stackLayout.Children.Add(container);
            if (Footer != null)
                stackLayout.Children.Add(Footer);

            Style itemStyle = ItemStyle;

            var containerChildren = container.Children;
            // Surplus children are hidden rather than removed; with 5 children and 3 items,
            // indices 3 and 4 become invisible and 0 to 2 visible.
            for (int n = 0; n < containerChildren.Count; n++)
                containerChildren[n].IsVisible = n < newValue.Count;

            // Column and row definitions are rebuilt on each call to match the current count and
            // NumOfColumns.
            container.ColumnDefinitions.Clear();
            container.RowDefinitions.Clear();

            var itemsPerRow = NumOfColumns;
            // For 5 items and 2 columns, 5 / 2 = 2.5 rounds up to 3 auto-height rows.
            var numOfRows = Math.Ceiling((double)newValue.Count / itemsPerRow);
            for (int n = 0; n < itemsPerRow; n++)
                container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            for (int n = 0; n < numOfRows; n++)
                container.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            for (int n = 0; n < newValue.Count; n++)
            {
                // Row-major placement: with 2 columns, item 4 goes to row 4 / 2 = 2 and column 4 %
                // 2 = 0.
                var row = n / itemsPerRow;
                var column = n % itemsPerRow;

                // Existing children are reused by index and rebound, so a collection change does
                // not re-inflate views that are already there, unless a template selector picks
                // another template for the new item than for the old one.
                if (containerChildren.Count > n)
                {
                    if (itemTemplate != null)
                    {
                        var currentItemView = containerChildren[n];
                        var selector = itemTemplate as DataTemplateSelector;
                        // The selector is asked for the template of the view's current binding
                        // context and of the new item; only when they differ is a fresh view
                        // inflated and put at the same index.
                        if (selector != null && selector.SelectTemplate(currentItemView.BindingContext, this) != selector.SelectTemplate(newValue[n], this))
                            containerChildren[n] = currentItemView = InflateTemplate(itemTemplate, newValue[n]);
                        else
                            currentItemView.BindingContext = newValue[n];

                        Grid.SetRow(currentItemView, row);
                        Grid.SetColumn(currentItemView, column);
                    }
                    else
                    {
                        // Without a template, the child at this index was created as a Label by
                        // the branch below, so the cast matches how it was made.
                        var label = (Label)containerChildren[n];
                        label.Text = newValue[n].ToString();
                        if (itemStyle != null)
                            label.Style = itemStyle;
                        else
                            label.ClearValue(Label.StyleProperty);
                        Grid.SetColumn(label, column);
                    }
                }
                else
                {
                    if (itemTemplate != null)
                    {
                        View content = InflateTemplate(itemTemplate, newValue[n]);
                        // New children are added straight at their computed cell.
                        container.Children.Add(content, column, row);
                    }
                    else
                    {
                        var label = new Label() { Text = newValue[n].ToString() };
                        if (itemStyle != null)
                            label.Style = itemStyle;
                        container.Children.Add(label, column, row);
                    }
                }
            }

            // Set last, so the placeholder stays until the grid is fully populated.
            Content = stackLayout;
        }

        /// <summary>
        /// A DataTemplateSelector is resolved per item to a concrete template. A cell's content
        /// gives the cell's View; other content that is not a View gives null.
        /// </summary>
        View InflateTemplate(DataTemplate template, object item)
        {
             var selector = template as DataTemplateSelector;
             if (selector != null)
             {
                 template = selector.SelectTemplate(item, this);
             }

             // CreateContent builds a new instance on each call, so every item gets its own view.
             var created = template.CreateContent();
             var content = created as View ?? (created as ViewCell)?.View;
             if (content != null) {
                // Template bindings resolve against the item through this binding context.
                content.BindingContext = item;
             }

             return content;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any kind of change, whether add, remove, replace or reset, refills the whole list,
            // relying on reuse by index to keep existing views.
            FillContainer(null, (IList)sender, ItemTemplate);
        }
    }
}
