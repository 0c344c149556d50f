/*
 * Turns column-header clicks into sorting through two attached properties. Setting
 * SortBindingMember on a GridViewColumn gives it a header template. Setting CustomSorter on the
 * ListView hooks the header Click event. On each click the handler reads the clicked column's
 * binding path and updates the shared RepoFileSorter's key and direction. It then hands that
 * sorter to the list's default collection view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// Sorts a list view when a column header is clicked: the column's SortBindingMember names
    /// the sort key, and a second click on the same column reverses the order. A column whose
    /// header template has been cleared does not sort.
    /// </summary>
    internal static class ListViewSorter
    {
        /// <summary>
        /// Set on a GridViewColumn. Only the Path string of the Binding is used, and it becomes
        /// RepoFileSorter.SortBy, so a path other than the sorter's known keys sorts by name.
        /// </summary>
        public static readonly DependencyProperty SortBindingMemberProperty = DependencyProperty.RegisterAttached(
            "SortBindingMember", typeof(BindingBase), typeof(ListViewSorter), new PropertyMetadata(onSortBindingMemberChanged));

        /// <summary>
        /// Set on the ListView. The one sorter instance keeps the current key and direction from
        /// click to click.
        /// </summary>
        public static readonly DependencyProperty CustomSorterProperty = DependencyProperty.RegisterAttached(
            "CustomSorter", typeof(RepoFileSorter), typeof(ListViewSorter), new PropertyMetadata(onCustomSorterChanged));

        public static void SetSortBindingMember(DependencyObject column, BindingBase value)
        {
            column.SetValue(SortBindingMemberProperty, value);
        }

        public static BindingBase GetSortBindingMember(DependencyObject column)
        {
            return (BindingBase)column.GetValue(SortBindingMemberProperty);
        }

        public static void SetCustomSorter(ListView listView, RepoFileSorter value)
        {
            listView.SetValue(CustomSorterProperty, value);
        }

        public static RepoFileSorter GetCustomSorter(ListView listView)
        {
            return (RepoFileSorter)listView.GetValue(CustomSorterProperty);
        }

        /// <summary>
        /// Gives a sortable column a header template, which marks it as sortable.
        /// </summary>
        private static void onSortBindingMemberChanged(DependencyObject column, DependencyPropertyChangedEventArgs e)
        {
            // The template shows the header content as text. onHeaderClick takes a non-null
            // HeaderTemplate as the sign of a sortable column.
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding());
            ((GridViewColumn)column).HeaderTemplate = new DataTemplate { VisualTree = text };
        }

        private static void onCustomSorterChanged(DependencyObject listView, DependencyPropertyChangedEventArgs e)
        {
            ((ListView)listView).AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(onHeaderClick));
        }

        private static void onHeaderClick(object sender, RoutedEventArgs e)
        {
            ListView listView = (ListView)sender;
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            RepoFileSorter sorter = GetCustomSorter(listView);
            // A header with no column, a column without a template, or a list without ItemsSource
            // leaves the order as it is.
            if (header == null || header.Column == null || header.Column.HeaderTemplate == null || listView.ItemsSource == null)
            {
                return;
            }
            // Only a Binding carries a Path; other BindingBase kinds such as a MultiBinding are
            // ignored.
            Binding member = GetSortBindingMember(header.Column) as Binding;
            if (member == null)
            {
                return;
            }
            string sortBy = member.Path.Path;
            // Example: clicking colName gives Ascending, clicking it again gives Descending, a
            // third click gives Ascending, and clicking colModified after any of these starts at
            // Ascending.
            sorter.Direction = (sorter.SortBy == sortBy && sorter.Direction == ListSortDirection.Ascending)
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sorter.SortBy = sortBy;
            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(listView.ItemsSource);
            // Assigning CustomSort makes the view sort its items with the sorter.
            view.CustomSort = sorter;
        }
    }
}
