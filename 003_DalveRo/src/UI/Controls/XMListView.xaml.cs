/*
 * Makes a list view with a separate vertical scroll bar from its template mirror the inner
 * ScrollViewer, in both directions. On Loaded it finds the template parts and copies the current
 * offset and visibility across, then hooks the events. After that, viewer scrolls update the bar's
 * Value, and user actions on the bar are turned into ScrollViewer calls. A corner rectangle is
 * shown only while both built-in scroll bars are enabled.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Converters;
using System.Windows.Shapes;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// Interaction logic for XMListView.xaml
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class XMListView : ListView
    {
        #region Private fields
        /// <summary>
        /// The template's own bar, which stands in for the ScrollViewer's built-in vertical bar;
        /// its Value holds a vertical offset in the viewer's units.
        /// </summary>
        private ScrollBar fScrollBar;
        private ScrollBar fScrollViewVerticalScrollBar;
        private ScrollBar fScrollViewHorizontalScrollBar;
        private Rectangle fRectangle;
        private ScrollViewer fScrollViewer;
        #endregion

        #region Constructors

        public XMListView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(XMListView_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(XMListView_SizeChanged);
        }
        #endregion

        #region Private methods

        #region Event handlers

        private void XMListView_Loaded(object sender, RoutedEventArgs e)
        {
            // The template parts exist only once the control is loaded, which is why this lookup
            // is not done in the constructor. Its own bar, rectangle and viewer come from
            // GetTemplateChild, while the built-in bars are found by walking the visual tree.
            fScrollBar = (ScrollBar)GetTemplateChild("MyScrollBar");
            fScrollViewVerticalScrollBar = GetScrollBar(this, "PART_VerticalScrollBar");
            fScrollViewHorizontalScrollBar = GetScrollBar(this, "PART_HorizontalScrollBar");
            fRectangle = (Rectangle) GetTemplateChild("Rectangle");
            fScrollViewer = (ScrollViewer)GetTemplateChild("scrollViewer");
            fScrollBar.Value = fScrollViewVerticalScrollBar.Value;
            // The corner rectangle takes the horizontal bar's height, so it matches the strip that
            // bar occupies.
            fRectangle.Height = fScrollViewHorizontalScrollBar.Height;

            if (fScrollViewVerticalScrollBar.IsEnabled)
            {
                fScrollBar.Visibility = Visibility.Visible;
            } else
            {
                fScrollBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            SetRectangleVisibility();
            // Handlers are attached after the initial sync, so setting the starting values raises
            // no scroll requests back into the viewer. Those of an earlier Loaded are detached
            // first, so a control loaded again holds one of each.
            fScrollBar.Scroll -= new ScrollEventHandler(myScrollBar_Scroll);
            fScrollViewer.ScrollChanged -= new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
            fScrollViewVerticalScrollBar.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(scrollViewVerticalScrollBar_IsEnabledChanged);
            fScrollViewHorizontalScrollBar.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(scrollViewHorizontalScrollBar_IsEnabledChanged);
            fScrollBar.Scroll += new ScrollEventHandler(myScrollBar_Scroll);
            fScrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
            fScrollViewVerticalScrollBar.IsEnabledChanged += new DependencyPropertyChangedEventHandler(scrollViewVerticalScrollBar_IsEnabledChanged);
            fScrollViewHorizontalScrollBar.IsEnabledChanged += new DependencyPropertyChangedEventHandler(scrollViewHorizontalScrollBar_IsEnabledChanged);
        }

        // At startup the window size is set,
        // because of this the linked scrollbars `sync' here.
        private void XMListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // SizeChanged can fire before Loaded has filled these fields, so the sync is skipped
            // until both bars are known.
            if (fScrollBar != null && fScrollViewVerticalScrollBar != null)
            {
                fScrollBar.Value = fScrollViewVerticalScrollBar.Value;
            }
        }

        private void scrollViewHorizontalScrollBar_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetRectangleVisibility();
        }

        // Sync the buddy if the linked one is hidden / unhidden.
        private void scrollViewVerticalScrollBar_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The mirror bar follows the built-in vertical bar's enabled state, which it turns
            // into collapsed or visible, and it also copies that bar's current value.
            if (!((bool)e.NewValue))
            {
                fScrollBar.Visibility = Visibility.Collapsed;
            } else
            {
                fScrollBar.Visibility = Visibility.Visible;
            }
            fScrollBar.Value = fScrollViewVerticalScrollBar.Value;
            SetRectangleVisibility();
        }

        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only vertical movement is mirrored. Setting Value in code does not raise
            // ScrollBar.Scroll, which is raised only for user input, so this does not loop back
            // into myScrollBar_Scroll.
            if (e.VerticalChange != 0)
            {
                fScrollBar.Value = e.VerticalOffset;
            }
        }

        private void myScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Each user action maps to the matching ScrollViewer call. ThumbTrack falls to default
            // and is ignored, so the content moves only when the drag ends. For example, a thumb
            // dragged to 120 leaves the view in place until EndScroll calls
            // ScrollToVerticalOffset(120).
            switch (e.ScrollEventType)
            {
                default: return;
                case ScrollEventType.EndScroll:
                    {
                        fScrollViewer.ScrollToVerticalOffset(e.NewValue);
                        break;
                    }
                case ScrollEventType.First:
                    {
                        fScrollViewer.ScrollToHome();
                        break;
                    }
                case ScrollEventType.LargeDecrement:
                    {
                        fScrollViewer.PageUp();
                        break;
                    }
                case ScrollEventType.LargeIncrement:
                    {
                        fScrollViewer.PageDown();
                        break;
                    }
                case ScrollEventType.Last:
                    {
                        fScrollViewer.ScrollToEnd();
                        break;
                    }
                case ScrollEventType.SmallDecrement:
                    {
                        fScrollViewer.LineUp();
                        break;
                    }
                case ScrollEventType.SmallIncrement:
                    {
                        fScrollViewer.LineDown();
                        break;
                    }
                case ScrollEventType.ThumbPosition:
                    {
                        fScrollViewer.ScrollToVerticalOffset(e.NewValue);
                        break;
                    }
            }
        }

        #endregion

        #region Helpers

        #region `Detachable' scrollbar

        /// <summary>
        /// Before Loaded, fScrollViewer is null and nothing happens. Afterwards, the scroll to top
        /// raises ScrollChanged, which moves the mirror bar to zero.
        /// </summary>
        public void refreshScrollBar()
        {
            if (fScrollViewer != null)
            {
                fScrollViewer.ScrollToTop();
            }
            return;
        }
        #endregion

        private void SetRectangleVisibility()
        {
            // Nothing happens until Loaded has found all three parts.
            if (fScrollViewVerticalScrollBar != null && fScrollViewHorizontalScrollBar != null && fRectangle != null)
            {
                // For example, if the vertical bar is enabled but the horizontal one is not, the
                // rectangle collapses.
                if (fScrollViewVerticalScrollBar.IsEnabled && fScrollViewHorizontalScrollBar.IsEnabled)
                {                    
                    fRectangle.Visibility = Visibility.Visible;
                } else
                {
                    fRectangle.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// A depth-first search that returns the first ScrollBar with the given Name, checking each
        /// child before its descendants. It returns null if none is found, so Loaded would then
        /// fail when it reads the bar.
        /// </summary>
        private ScrollBar GetScrollBar(DependencyObject depObj, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                ScrollBar scrollBar = child as ScrollBar;
                if(scrollBar != null && scrollBar.Name == name)
                {
                    return scrollBar;
                }
                ScrollBar childItem = GetScrollBar(child, name);
                if (childItem != null) return childItem;
            }
            return null;
        }

        #endregion
        #endregion

    }
}
