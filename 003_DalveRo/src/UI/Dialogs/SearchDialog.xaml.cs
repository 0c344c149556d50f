/*
 * Edits a BuiltinQuery held inside a SearchInfo through a form. init, run from OnInitialized,
 * copies the query's folder, recursion flag, AND/OR choice, date and file-name operators and
 * values, and the owner, age and checkout flags into the controls; it maps operators to combo
 * items by their labels. Selection and check handlers keep the form consistent: placeholder
 * operators disable their value inputs, and each checkbox group allows one choice. btnOK_Click
 * writes every control back into the same query object and closes with DialogResult true only when
 * the query's criterion list is not empty.
 */
namespace DalveRo.UI.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using DalveRo.Search;
    using DalveRo.Search.OM;
    using DalveRo.UI.Commons;

    /// <summary>
    /// Interaction logic for SearchDialog.xaml
    /// </summary>
    public partial class SearchDialog : System.Windows.Window, IDisposable
    {
        private bool fIsDisposed;

        private SearchInfo CurrentSearch { get; set; }

        public SearchDialog(SearchInfo search)
        {
            // Set before InitializeComponent because OnInitialized, which calls init and reads
            // CurrentSearch, is raised as InitializeComponent finishes loading the XAML.
            this.CurrentSearch = search;
            this.InitializeComponent();
        }

        #region WPF Overridden methods

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.init();
        }

        #endregion

        private void init()
        {
            using (XMWaitCursor waitCursor = UIService.Instance.XMWaitCursor)
            {
                // Query must be a BuiltinQuery: otherwise the as-cast gives null and the next line
                // throws.
                BuiltinQuery search = this.CurrentSearch.Query as BuiltinQuery;

                
                tbStartFolder.Text = search.StartFolder;
                cbSearchSubFolders.IsChecked = search.Recursive;
                // An operator that is neither And nor Or leaves both radio buttons unchecked.
                rbSearchAll.IsChecked = search.CustromCriteriaOperator == AndOrOperator.And;
                rbSearchAny.IsChecked = search.CustromCriteriaOperator == AndOrOperator.Or;
                cmbDocModifiedDateOperator.SelectedItem = this.convertOperatorToComboBoxItem(search.ModifiedDateOperator, cmbDocModifiedDateOperator);
                dtDocModifiedDate.Value = search.ModifiedDate;
                cmbDocCreatedDateOperator.SelectedItem = this.convertOperatorToComboBoxItem(search.CreatedDateOperator, cmbDocCreatedDateOperator);
                dtDocCreatedDate.Value = search.CreatedDate;
                cmbFileNameOperator.SelectedItem = this.convertOperatorToComboBoxItem(search.FileNameOperator, cmbFileNameOperator);
                txtFileName.Text = search.FileName;
                
                
                cbCreatedByMe.IsChecked = search.CreatedByMe;
                cbCreatedByOthers.IsChecked = search.CreatedByOthers;
                cbLastModifiedByMe.IsChecked = search.LastModifiedByMe;
                cbLastModifiedByOthers.IsChecked = search.LastModifiedByOthers;
                cbCreatedLastMonth.IsChecked = search.AddedLastMonth;
                cbCreatedLastWeek.IsChecked = search.AddedLastWeek;

                cbCheckedOut.IsChecked = search.CheckedOut;
                cbCheckedOutByMe.IsChecked = search.CheckedOutByMe;
                cbCheckedOutByOthers.IsChecked = search.CheckedOutByOthers;
                cbNoLock.IsChecked = search.NoLock;                
            }
        }

        /// <summary>
        /// Maps the operator to its label, then returns the first item whose content equals that
        /// label ignoring case; for example, DateOperator.Before selects an item reading "Before".
        /// None, unknown values and labels missing from the list all fall back to the first item,
        /// so the combo box needs at least one item.
        /// </summary>
        private ComboBoxItem convertOperatorToComboBoxItem(DateOperator op, ComboBox cb)
        {
            string op2select = string.Empty;

            switch (op)
            {
                case DateOperator.After:
                    op2select = "after";
                    break;
                case DateOperator.Before:
                    op2select = "before";
                    break;
                case DateOperator.On:
                    op2select = "on";
                    break;
                case DateOperator.None:
                default:
                    op2select = "<select one>";
                    break;
            }

            foreach (ComboBoxItem item in cb.Items)
            {
                if (item.Content.ToString().Equals(op2select, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }

            return cb.Items[0] as ComboBoxItem;
        }

        /// <summary>
        /// Uses the same lookup as the DateOperator overload, for text operators; for example,
        /// TextOperator.StartsWith selects the item labelled "starts with".
        /// </summary>
        private ComboBoxItem convertOperatorToComboBoxItem(TextOperator op, ComboBox cb)
        {
            string op2select = string.Empty;

            switch (op)
            {
                case TextOperator.Contains:
                    op2select = "contains";
                    break;
                case TextOperator.DoesNotEqual:
                    op2select = "does not equal";
                    break;
                case TextOperator.Equals:
                    op2select = "equals";
                    break;
                case TextOperator.StartsWith:
                    op2select = "starts with";
                    break;
                case TextOperator.None:
                default:
                    op2select = "<select one>";
                    break;
            }

            foreach (ComboBoxItem item in cb.Items)
            {
                if (item.Content.ToString().Equals(op2select, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }

            return cb.Items[0] as ComboBoxItem;
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                if (!this.fIsDisposed)
                {
                    this.fIsDisposed = true;
                }
            }
            catch (Exception ex)
            {
                Module.logException(ex);
            }
        }
        #endregion

        #region event handlers

        private void cmbDocModifiedDateOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers a SelectionChanged raised before the field is assigned, such
            // as while the XAML is still loading. An empty AddedItems means the selection was
            // cleared, and the enabled state is kept.
            if (this.wfDateModified == null || e.AddedItems.Count == 0) return;

            // A label starting with "<", such as "<select one>", disables the date input; any real
            // operator enables it.
            this.wfDateModified.IsEnabled = !((e.AddedItems[0] as ComboBoxItem).Content.ToString().StartsWith("<"));
        }

        private void cmbDocCreatedDateOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.wfDateCreated == null || e.AddedItems.Count == 0) return;

            this.wfDateCreated.IsEnabled = !((e.AddedItems[0] as ComboBoxItem).Content.ToString().StartsWith("<"));
        }

        private void cmbFileName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.txtFileName == null || e.AddedItems.Count == 0) return;

            // Applies the same placeholder rule to the file-name text box.
            this.txtFileName.IsEnabled = !((e.AddedItems[0] as ComboBoxItem).Content.ToString().StartsWith("<"));
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the chosen AND/OR mode in bold. The null checks cover calls made before both
            // radio buttons are assigned.
            if (this.rbSearchAll != null)
                this.rbSearchAll.FontWeight = System.Windows.FontWeights.Bold;

            if (this.rbSearchAny != null)
                this.rbSearchAny.FontWeight = System.Windows.FontWeights.Normal;
        }

        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            if (this.rbSearchAll != null)
                this.rbSearchAll.FontWeight = System.Windows.FontWeights.Normal;

            if (this.rbSearchAny != null)
                this.rbSearchAny.FontWeight = System.Windows.FontWeights.Bold;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            
            // Every control is written into the same query object that init read, before
            // validation runs. So if validation fails and the user then cancels, the query still
            // holds these values.
            BuiltinQuery search = this.CurrentSearch.Query as BuiltinQuery;
            // IsChecked.Value throws if a checkbox or radio button is ever in the indeterminate
            // (null) state.
            search.CustromCriteriaOperator =  rbSearchAll.IsChecked.Value ? AndOrOperator.And : AndOrOperator.Or;
            search.Recursive = cbSearchSubFolders.IsChecked.Value;
            search.ModifiedDateOperator = this.convertComboBoxItemToDateOperator(this.cmbDocModifiedDateOperator.SelectedItem);
            search.ModifiedDate = this.dtDocModifiedDate.Value;
            search.CreatedDateOperator = this.convertComboBoxItemToDateOperator(this.cmbDocCreatedDateOperator.SelectedItem);
            search.CreatedDate = this.dtDocCreatedDate.Value;
            search.FileNameOperator = this.convertComboBoxItemToTextOperator(cmbFileNameOperator.SelectedItem);
            search.FileName = this.txtFileName.Text;
            search.CreatedByMe = this.cbCreatedByMe.IsChecked.Value;
            search.CreatedByOthers = this.cbCreatedByOthers.IsChecked.Value;
            search.LastModifiedByMe = this.cbLastModifiedByMe.IsChecked.Value;
            search.LastModifiedByOthers = this.cbLastModifiedByOthers.IsChecked.Value;
            search.AddedLastMonth = this.cbCreatedLastMonth.IsChecked.Value;
            search.AddedLastWeek = this.cbCreatedLastWeek.IsChecked.Value;
            search.CheckedOut = this.cbCheckedOut.IsChecked.Value;
            search.CheckedOutByMe = this.cbCheckedOutByMe.IsChecked.Value;
            search.CheckedOutByOthers = this.cbCheckedOutByOthers.IsChecked.Value;
            search.NoLock = this.cbNoLock.IsChecked.Value;

            LogicalJoinCriterion criterion = search.Criterion as LogicalJoinCriterion;
            // An empty or null criterion list shows a message and returns without setting
            // DialogResult, so the dialog stays open. The as-cast requires Criterion to be a
            // LogicalJoinCriterion.
            if (criterion.Criteria == null || criterion.Criteria.Count <= 0)
            {
                MessageBox.Show("Please specify search criteria.", "Search Repository");
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private DateOperator convertComboBoxItemToDateOperator(object item)
        {
            // Matching is exact and case-sensitive, so only the lowercase labels "before", "after"
            // and "on" map back. Any other label, including the placeholder, gives None.
            string content = (item as ComboBoxItem).Content.ToString();

            switch (content)
            {
                case "before":
                    return DateOperator.Before;
                case "after":
                    return DateOperator.After;
                case "on":
                    return DateOperator.On;
                default:
                    return DateOperator.None;
            }
        }

        private TextOperator convertComboBoxItemToTextOperator(object item)
        {
            string content = (item as ComboBoxItem).Content.ToString();

            // The label is lowercased first, so "Starts With" and "starts with" both give
            // StartsWith; unmatched labels give None.
            switch (content.ToLower())
            {
                case "equals":
                    return TextOperator.Equals;
                case "does not equal":
                    return TextOperator.DoesNotEqual;
                case "contains":
                    return TextOperator.Contains;
                case "starts with":
                    return TextOperator.StartsWith;
                default:
                    return TextOperator.None;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Makes ShowDialog return false. The query keeps any values written by an earlier OK
            // click that failed validation.
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Makes the four checkout boxes mutually exclusive; for example, checking cbCheckedOutByMe
        /// clears cbNoLock, cbCheckedOut and cbCheckedOutByOthers. Clearing a box raises Unchecked,
        /// not Checked, so this handler does not re-enter. A sender that is not a CheckBox clears
        /// all four.
        /// </summary>
        private void CheckoutGroup_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != this.cbNoLock) this.cbNoLock.IsChecked = false;
            if (cb != this.cbCheckedOut) this.cbCheckedOut.IsChecked = false;
            if (cb != this.cbCheckedOutByMe) this.cbCheckedOutByMe.IsChecked = false;
            if (cb != this.cbCheckedOutByOthers) this.cbCheckedOutByOthers.IsChecked = false;
        }

        /// <summary>
        /// Applies the same one-of rule to the created-by pair.
        /// </summary>
        private void CreatedByGroup_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != this.cbCreatedByMe) this.cbCreatedByMe.IsChecked = false;
            if (cb != this.cbCreatedByOthers) this.cbCreatedByOthers.IsChecked = false;
        }

        /// <summary>
        /// Applies the same one-of rule to the last-modified-by pair.
        /// </summary>
        private void LastModifiedByGroup_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != this.cbLastModifiedByMe) this.cbLastModifiedByMe.IsChecked = false;
            if (cb != this.cbLastModifiedByOthers) this.cbLastModifiedByOthers.IsChecked = false;
        }

        /// <summary>
        /// Applies the same one-of rule to the last-week and last-month pair.
        /// </summary>
        private void CreatedInGroup_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != this.cbCreatedLastWeek) this.cbCreatedLastWeek.IsChecked = false;
            if (cb != this.cbCreatedLastMonth) this.cbCreatedLastMonth.IsChecked = false;
        }
        #endregion
    }
}
