/*
 * Code-behind for a repository browser control with a folder tree and a file list. It registers
 * the bindable properties and bubbling routed events the control exposes, and hands most work to a
 * RepoViewController, which it also sets as DataContext. It builds the file list's context menu in
 * code and shows or hides menu items on load and on right-click, depending on settings and the
 * Shift key. A context menu is hidden when all its items are invisible. File list columns are
 * hidden by setting their width to zero and later restored to their remembered width.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Generic;

namespace DalveRo.UI.Controls {
	///<summary>
	/// Interaction logic for RepoView.xaml
	///</summary>
	public partial class RepoView : UserControl, IDisposable {

		private RepoViewController fController;
		
		/// <summary>
		/// Values are used as column indices into the file list's GridView, so their order must
		/// match the column order: Lock is column 0, Name 1, Modified 2 and Created 3.
		/// </summary>
		public enum FileViewColumnName {
			Lock,
			Name,
			Modified,
			Created,
		}

		/// <summary>
		/// Registered without metadata, so each property starts at its type's default value; for
		/// ShowCommandStrip that is Visible.
		/// </summary>
		public static readonly DependencyProperty CurrentFileListProperty = DependencyProperty.Register("CurrentFileList", typeof(Object), typeof(RepoView));
		public static readonly DependencyProperty SelectedFileItemProperty = DependencyProperty.Register("SelectedFileItem", typeof(Object), typeof(RepoView));
		public static readonly DependencyProperty SelectedFolderItemProperty = DependencyProperty.Register("SelectedFolderItem", typeof(Object), typeof(RepoView));
		public static readonly DependencyProperty ShowCommandStripProperty = DependencyProperty.Register("ShowCommandStrip", typeof(Visibility), typeof(RepoView));

		/// <summary>
		/// All events bubble, so a parent element can handle them for any RepoView inside it.
		/// </summary>
		public static readonly RoutedEvent LoadingFailedEvent = EventManager.RegisterRoutedEvent("LoadingFailed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));
		public static readonly RoutedEvent DoubleClickFileItemEvent = EventManager.RegisterRoutedEvent("DoubleClickFileItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));
		public static readonly RoutedEvent SelectedFileItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedFileItemChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));
		public static readonly RoutedEvent FileItemsRefreshedEvent = EventManager.RegisterRoutedEvent("FileItemsRefreshed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));
		public static readonly RoutedEvent SelectedFolderItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedFolderItemChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));
		public static readonly RoutedEvent SearchStartedEvent = EventManager.RegisterRoutedEvent("SearchStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepoView));

		/// <summary>
		/// The three menu items are field initialisers, so they already exist when they are added
		/// here. In design mode the method returns before the controller is created and DataContext
		/// is set.
		/// </summary>
		public RepoView() {
			InitializeComponent();
			FileView.ContextMenu = new ContextMenu();
			FileView.ContextMenu.Items.Add(mnuCheckInFiles);
			FileView.ContextMenu.Items.Add(mnuUndoCheckoutFiles);
			FileView.ContextMenu.Items.Add(mnuDocumentProperties);

			if (DesignerProperties.GetIsInDesignMode(this)) {
				return;
			}
			
			fController = new RepoViewController(this);
			this.DataContext = fController;
        }

		public Object CurrentFileList {
			get { return GetValue(CurrentFileListProperty); }
			set { SetValue(CurrentFileListProperty, value); }
		}

		public Object SelectedFileItem {
			get { return GetValue(SelectedFileItemProperty); }
			set { SetValue(SelectedFileItemProperty, value); }
		}

		public Object SelectedFolderItem {
			get { return GetValue(SelectedFolderItemProperty); }
			set { SetValue(SelectedFolderItemProperty, value); }
		}

		public Visibility ShowCommandStrip {
			get { return (Visibility)GetValue(ShowCommandStripProperty); }
			set { SetValue(ShowCommandStripProperty, value); }
		}

		public event RoutedEventHandler LoadingFailed {
							add { AddHandler(LoadingFailedEvent, value); }
							remove { RemoveHandler(LoadingFailedEvent, value); }
		}

		public event RoutedEventHandler DoubleClickFileItem {
							add { AddHandler(DoubleClickFileItemEvent, value); }
							remove { RemoveHandler(DoubleClickFileItemEvent, value); }	
						}

		public event RoutedEventHandler SelectedFileItemChanged {
							add { AddHandler(SelectedFileItemChangedEvent, value); }
							remove { RemoveHandler(SelectedFileItemChangedEvent, value); }
						}

		public event RoutedEventHandler FileItemsRefreshed {
							add { AddHandler(FileItemsRefreshedEvent, value); }
							remove { RemoveHandler(FileItemsRefreshedEvent, value); }	
						}

		public event RoutedEventHandler SelectedFolderItemChanged {
							add { AddHandler(SelectedFolderItemChangedEvent, value); }
							remove { RemoveHandler(SelectedFolderItemChangedEvent, value); }
						}

		/// <summary>
		/// Write-only; the value goes straight to the controller, as do the filter and the two path
		/// getters below.
		/// </summary>
		public bool UseLatch {
			set { fController.UseLatch = value; }
		}

		public Predicate<Object> FileFilter {
			set { fController.FileFilter = value; }
		}

		public string SelectedFolderPath {
			get { return fController.SelectedFolderPath; }
		}

		public string SelectedFilePath {
			get { return fController.SelectedFilePath; }
		}

		public event RoutedEventHandler SearchStarted {
							add { AddHandler(SearchStartedEvent, value); }
							remove { RemoveHandler(SearchStartedEvent, value); }
						}

		public bool IsSearchable {
			get;
			set;
		}

		/// <summary>
		/// Showing restores the width saved when the column was last hidden, or Double.NaN, which
		/// lets the GridView size the column to its content. Hiding sets the width to 0 and saves
		/// the previous width only when it is above zero, so hiding an already hidden column keeps
		/// the earlier width.
		/// </summary>
		public void ShowColumn(FileViewColumnName fileViewColumnName, bool show) {
			if (show) {
				if (fileViewLastColumnWidthMap.ContainsKey(fileViewColumnName)) {
					((FileView.View as GridView).Columns[(int)fileViewColumnName]).Width = fileViewLastColumnWidthMap[fileViewColumnName];
				} else {
					((FileView.View as GridView).Columns[(int)fileViewColumnName]).Width = Double.NaN;
				}
			} else {
				// Explicitly disable sorting when hiding a column, since clicking the invisible 
				// header is very easy to do.
				((FileView.View as GridView).Columns[(int)fileViewColumnName]).HeaderTemplate = null;
				if ((((FileView.View as GridView).Columns[(int)fileViewColumnName]).Width > 0)) {
					fileViewLastColumnWidthMap[fileViewColumnName] = ((FileView.View as GridView).Columns[(int)fileViewColumnName]).Width;
				}				
				((FileView.View as GridView).Columns[(int)fileViewColumnName]).Width = 0;
			}			
		}

		internal MenuItem mnuCheckInFiles = new MenuItem();
		internal MenuItem mnuUndoCheckoutFiles = new MenuItem();
		internal MenuItem mnuDocumentProperties = new MenuItem();

		/// <summary>
		/// Last visible width per column, written by ShowColumn when hiding and read when showing
		/// again.
		/// </summary>
		private Dictionary<FileViewColumnName, double> fileViewLastColumnWidthMap = new Dictionary<FileViewColumnName, double>();

		/// <summary>
		/// Hides the refresh-all item and clears its command when the repository cache is off. It
		/// also hides the search item unless IsSearchable was set before the control loaded.
		/// </summary>
		private void repoView_Loaded(object sender, RoutedEventArgs e) {
            if (!Module.Instance.EnableRepoCache) {
				mnuRefreshAll.Visibility = Visibility.Collapsed;
				mnuRefreshAll.Command = null; 
			}

			if (!this.IsSearchable) {
				mnuStartSearch.Visibility = Visibility.Collapsed;
			}
		}

		private void FolderView_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			SetTreeViewVisibility(e);
		}

		/// <summary>
		/// Focus goes to the clicked item. Marking the event handled stops the bubbling press from
		/// reaching enclosing tree items, which would otherwise focus themselves instead.
		/// </summary>
		private void TreeViewItem_MouseRightButtonDown(object sender, MouseEventArgs e) {
			SetTreeViewVisibility(e);
			var w = sender as TreeViewItem;
			if (w!=null) {
				w.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// On release the item is focused only while the tree context menu is hidden or collapsed.
		/// </summary>
		private void TreeViewItem_MouseRightButtonUp(object sender, MouseEventArgs e) {
			var w = sender as TreeViewItem;
			if (TreeContextMenu.Visibility == Visibility.Hidden ||
				TreeContextMenu.Visibility == Visibility.Collapsed) {
					if (w != null) {
						w.Focus();
						e.Handled = true;
					}
				}
		}

		/// <summary>
		/// Holding either Shift key while right-clicking reveals the maintenance item; the menu is
		/// then shown or hidden depending on whether any item remains visible.
		/// </summary>
		private void SetTreeViewVisibility(RoutedEventArgs e) {
			bool showMaintainesRows = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
			if (showMaintainesRows) {
				mnuMaintenance.Visibility = Visibility.Visible;
			} else {
				mnuMaintenance.Visibility = Visibility.Collapsed;
			}

			ShowOrHideContextMenu(TreeContextMenu);
		}

		/// <summary>
		/// Marked handled so the press does not bubble further once the file menu has been set up.
		/// </summary>
		private void FileViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			setFileViewContenxtMenuVisibility(e);
			ShowOrHideContextMenu(FileView.ContextMenu);
			e.Handled = true;
		}

		// Haven't attached this method to anything, but we'd just use this if we decide to show the context menu the first time only within the same repository.
		private void FileView_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {			
			setFileViewContenxtMenuVisibility(e);
			ShowOrHideContextMenu(FileView.ContextMenu);
		}

		private void setFileViewContenxtMenuVisibility(MouseEventArgs e) {
			bool showMaintainesRows = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
		}

		/// <summary>
		/// The menu becomes Visible when at least one item is Visible and Hidden otherwise, so a
		/// menu whose items are all collapsed is hidden rather than shown. A null menu is ignored.
		/// </summary>
		private void ShowOrHideContextMenu(ContextMenu contextMenu) {
			if (contextMenu == null) return;
			bool hasVisibleMenuItems = false;
			if (contextMenu.Items != null) {
				foreach (MenuItem item in contextMenu.Items) {
					if (item.Visibility == Visibility.Visible) {
						hasVisibleMenuItems = true;
						break;
					}
				}
			}

			if (hasVisibleMenuItems) {
				contextMenu.Visibility = Visibility.Visible;
			} else {
				contextMenu.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// The shorter overloads pass null for the start path and start folder they omit, and all
		/// of them end in the controller's initialize.
		/// </summary>
		internal void initialize(RepoViewMemento memento, RepoDataItemList folderViewModel, bool isSearchable) {
			initialize(null, null, memento, folderViewModel, isSearchable);
		}

		internal void initialize(string startFolderPath, RepoViewMemento memento, RepoDataItemList folderViewModel, bool isSearchable) {
			initialize(startFolderPath, null, memento, folderViewModel, isSearchable);
		}

		internal void initialize(string startFolderPath, RepoFolder startFolder, RepoViewMemento memento, RepoDataItemList folderViewModel, bool isSearchable) {
			fController.initialize(startFolderPath, startFolder, memento, folderViewModel, isSearchable);
		}

		/// <summary>
		/// Moves focus to the folder tree and clears the file selection by setting index -1.
		/// </summary>
		public void setFocusToFolderView() {
			this.FolderView.Focus();
			FileView.SelectedIndex = -1;
		}

		/// <summary>
		/// Moves focus to the file list and selects its first entry, index 0.
		/// </summary>
		public void setFocusToFileView() {
			this.FileView.Focus();
			FileView.SelectedIndex = 0;
		}

		public bool isFileNameInRepoFileList(string filename) {
			return fController.isFileNameInRepoFileList(filename);
		}

		internal RepoDataItemList FolderViewModel {
			get { return fController.FolderViewModel; }
		}

		public RepoViewMemento createMemento() {
			return fController.createMemento();
		}

		public void updateFileViewSelection(RepoFile repoFile) {
			fController.updateFileViewSelection(repoFile);
		}

		public void refreshWithoutInvalidatingMementos() {
			fController.OnRefreshAll(false);
		}

		public RepoFolder RootFolder {
			get { return fController.RootFolder; }
		}
	
		internal bool setMemento(RepoViewMemento memento) {
			return false;
		}

		/// <summary>
		/// Disposal is delegated to the controller.
		/// </summary>
		public void Dispose() {
			fController.Dispose();
		}

		public void reinitStates() {
			fController.reinitStates();
		}

		public void resetStates() {
			fController.resetStates();
		}
	}
}
