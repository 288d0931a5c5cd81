/*
 * Start-menu window that is built once and then shown and hidden repeatedly: resetContentAndShow
 * resizes, restores and activates it, and restoreHide resets the search and jump list through the
 * shared Configure.Instance and minimizes it. Configure.Instance is both the data context and the
 * source of search text changes. Each change starts an asynchronous search whose callbacks marshal
 * back to the UI thread to fill a grouped SearchList. Item clicks use paired mouse-down and
 * mouse-up handlers sharing PreMouseDownControl, so an item acts only when pressed and released on
 * the same element, and a successful launch hides the menu.
 */
using ConfigureWraper;
using static StartWin8.ConfSearch;
using ExternalControl;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;
using WindowsSearch;
using CLIDelegate;
using System.Resources;
using Internationalization.Translator;
using System.Windows.Data;
using System.Timers;
using StartMenuInfo;
using StartWin8UserCtrl;

namespace StartWin8
{
    public partial class WindowStartMenuStyleWin7 : Window
    {
        public Action _tryActivate;
        /// <summary>
        /// Results of the current search; replaced whenever a search reports its Start step and
        /// filled by the result callback, which therefore relies on Start coming before any result.
        /// </summary>
        private SearchList _sl;
        /// <summary>
        /// Created on the first search text change and reused for later searches.
        /// </summary>
        private WindowsSearch.SearchManager _sm;
        /// <summary>
        /// Element that received the last item mouse-down; each mouse-up handler compares against
        /// it and clears it either way, so a press on one item and release on another does nothing.
        /// </summary>
        private object PreMouseDownControl;

        /// <summary>
        /// Whatever button function is reported, the window is only collapsed.
        /// </summary>
        private void onShutDownBtnClickDelegate(StartWin8UserCtrl.em_btn_func btnFunc)
        {
            Trace.WriteLine("onShutDownBtnClickDelegate", "OneStart");
            this.Visibility = Visibility.Collapsed;
        }
        public WindowStartMenuStyleWin7()
        {
            InitializeComponent();
            _shutDownBtn.ShutDownBtnClickEvent += onShutDownBtnClickDelegate;
            initOnce();//初始化，软件运行期间，只调用一次

            // When _zwPinAndRecent raises jpdelegate with a path, it goes to _jumpList, and the
            // shared flag mirrors whether the list actually opened.
            this._zwPinAndRecent.jpdelegate += delegate(string s)
            {
                Trace.WriteLine(String.Format("Jumplist: {0}", s), "OneStart");
                _jumpList.StrPathLnk = s;
                Configure.Instance.IsShowJumpList = _jumpList.IsJumpListOpen;
            };

        } 

        /// <summary>
        /// Activate returns false when the window could not be brought to the foreground; the
        /// fallback focuses it and queues a native activation with BeginInvoke, so that attempt
        /// runs after the current message is handled.
        /// </summary>
        protected void doActivate()
        {
            if (this.Activate() == false)
            {
                this.Focus();
                Trace.WriteLine("OneStart: Activate Failed");
                this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        IntPtr wndHwnd = new WindowInteropHelper(this).Handle;
                        if( DllImports.ActivateWindow(wndHwnd) == false)
                        {
                            Trace.WriteLine(String.Format("OneStart: Activate Failed..."));
                        }
                    }
                ));
            }
        }

        /// <summary>
        /// The subscription is made once the window handle exists, and the all-programs tree is
        /// bound to the list AllProgramsMode.Get(-1) returns.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            Configure.Instance.SearchTextChanged += onSearchTextChanged;
            base.OnSourceInitialized(e);
            _treeViewAllPrograms.ItemsSource = StartMenuInfo.AllProgramsMode.Get(-1);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            // While the pointer is on the Windows button, losing activation is undone and the menu
            // stays up; any other deactivation hides it through restoreHide.
            if (HookInstance.HookExplorer.isMouseOnWinButton())
            {
                this.Activate();
                return;
            }

            base.OnDeactivated(e);
            restoreHide();
        }

        /// <summary>
        /// The menu is shown again and again, so a user's close (Alt+F4) hides it instead.
        /// Application.Shutdown ignores the cancel, so the program still ends.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            restoreHide();
            base.OnClosing(e);
        }

        private void onLostFocus(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("onLostFocus", "OneStart");
        }

        private void onGotFocus(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("onGotFocus", "OneStart");
        }

        private void onLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            Trace.WriteLine("onLostKeyboardFocus");
        }

        /// <summary>
        /// Clears the shared search text, unchecks the page switcher, closes the jump list and
        /// minimizes; the window stays Visible, which is why isVisiable also checks WindowState.
        /// </summary>
        public void restoreHide()
        {
            //跳转页重置
            Configure.Instance.SearchText = "";
            _pagesSwitcher.IsChecked = false;
            _jumpList.StrPathLnk = "";
            Configure.Instance.IsShowJumpList = false;

            //最小化显示
            this.WindowState = WindowState.Minimized;
        }

        public bool isVisiable()
        {
            // Counts a minimized window as not shown, matching how restoreHide hides the menu.
            return this.IsVisible && ((this.WindowState == WindowState.Minimized) == false);
        }

        private void initOnce()
        {
            _root.DataContext = Configure.Instance;
        }

        /// <summary>
        /// Height is RefreshUi's content height plus 80, capped at the work area height minus 120
        /// and raised to at least 550, with the cap checked first. With a 1040-pixel work area and
        /// RefreshUi returning 300: cap 920, auto 380, result 550; returning 900 gives 980, cut to
        /// 920. If the work area is under 670 pixels the cap is below 550 and still wins when auto
        /// exceeds it.
        /// </summary>
        private void initContent()
        {
            Configure.Instance.resetSyscolors();
            Configure.Instance.UserPicture = ProgramsItem.GetUserIcon();
            int defheight, minHeight, autoHeight, realShowHeight;
            Rect appdesktop = SystemParameters.WorkArea;
            defheight = (int)(appdesktop.Height - 120);
            minHeight = 550;
            autoHeight = _zwPinAndRecent.RefreshUi() + 80;
            realShowHeight = autoHeight > defheight ? defheight : (autoHeight < minHeight ? minHeight : autoHeight);
            Height = realShowHeight;
            // The window sits at the left edge with its bottom at y = WorkArea.Height.
            Left = 0;
            Top = (SystemParameters.WorkArea.Height - this.Height);
        }

        /// <summary>
        /// Content and size are set before the window is shown, then it is restored from the
        /// minimized state left by restoreHide, activated, and the search box focused so keystrokes
        /// go there.
        /// </summary>
        public void resetContentAndShow()
        {
            initContent();
            this.Visibility = Visibility.Visible;
            this.WindowState = WindowState.Normal;

            doActivate();
            _searchInput.Focus();
        }

        /// <summary>
        /// Each text change starts a new search on the shared SearchManager with the configured
        /// filter. Icons are loaded in the result callback itself, and only the list update and
        /// step change run through Dispatcher.Invoke, which waits until the UI thread has done
        /// them.
        /// </summary>
        private void onSearchTextChanged(string text)
        {
            if (_sm == null)
            {
                _sm = new SearchManager();
            }

            _sm.doSearchAsy(text, Configure.Instance.SearchConfig.SearchFilter,
                delegate(string name, string path, WindowsSearch.ResultTypes type)
                {
                    string pathset = path;
                    // Strips a leading "file:" so the icon lookup gets a plain path:
                    // "file:C:/a.txt" becomes "C:/a.txt"; the list item still stores the
                    // unmodified path.
                    if (path.IndexOf("file:") == 0)
                    {
                        pathset = pathset.Remove(0, 5);
                    }

                    BitmapSource icon = ProgramsItem.GetIcon(pathset, Directory.Exists(pathset));
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        Configure.Instance.SearchConfig.SearchingStep = SearchingSteps.Searching;
                        _sl.add(name, path, icon, type);

                    }));
                    return true;
                },
                delegate(WindowsSearch.SearchSteps st)
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        // Start makes a fresh SearchList, binds it and groups its default view by
                        // TypeName; because the list is new each time, grouping is added to a new
                        // view on every search.
                        if (st == WindowsSearch.SearchSteps.Start)
                        {
                            Configure.Instance.SearchConfig.SearchingStep = SearchingSteps.Begin;
                            _sl = new SearchList();
                            _listSearch.ItemsSource = _sl;
                            //add group
                            System.Windows.Data.CollectionView view = (System.Windows.Data.CollectionView)CollectionViewSource.GetDefaultView(_listSearch.ItemsSource);
                            PropertyGroupDescription groupDescription = new PropertyGroupDescription("TypeName");
                            view.GroupDescriptions.Add(groupDescription);
                        }
                        else if(st == WindowsSearch.SearchSteps.End)
                        {
                            // End shows results, or the no-result state when nothing was added.
                            if (_sl.Count > 0)
                            {
                                Configure.Instance.SearchConfig.SearchingStep = SearchingSteps.Normal;
                            }
                            else
                            {
                                Configure.Instance.SearchConfig.SearchingStep = SearchingSteps.NoResult;
                            }
                        }

                    }));
                }
            );
        }

        private void onSearchTextClean(object sender, RoutedEventArgs e)
        {
            _searchInput.Text = "";
        }

        private void onDisableTreeViewDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Opens the item's shell menu owned by this window; the handle is passed as a 32-bit
        /// integer.
        /// </summary>
        private void onPopupItemContextMenu(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pg = ui.DataContext as ProgramsItem;
                if (pg != null)
                {
                    IntPtr wndHwnd = new WindowInteropHelper(this).Handle;
                    pg.PopMenuExCallback(wndHwnd.ToInt32());
                }
            }            
        }

        /// <summary>
        /// Directory entries step into their folder on release; other items are ignored here.
        /// </summary>
        private void onTreeItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                AllProgramsItem program = ui.DataContext as AllProgramsItem;
                if (program != null)
                {
                    if (program.bDir)
                    {
                        program.NextDir();
                    }
                }
            }
        }

        private void onAllProgramsItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            PreMouseDownControl = sender;
        }

        /// <summary>
        /// Runs only when the release matches the recorded press. A directory opens its next level;
        /// otherwise a ProgramsItem is executed, and the menu hides only when Excute reports
        /// success.
        /// </summary>
        private void onAllProgramsItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != PreMouseDownControl) 
            {
                PreMouseDownControl = null;
                return;
            }
            PreMouseDownControl = null;

            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                AllProgramsItem program = ui.DataContext as AllProgramsItem;
                if (program != null)
                {
                    if (program.bDir)
                    {
                        program.NextDir();
                        return;
                    }
                }

                //程序执行
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    if (pu.Excute())
                    {
                        restoreHide();
                    }
                }
                
            }
        }

        private void onTreeViewItemSelected(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                tvi.Focus();
            }
        }

        /// <summary>
        /// Shows the item's context menu and marks the event handled, so the right click is not
        /// routed on to parent elements.
        /// </summary>
        private void onPinContentMenu(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    IntPtr wndHwnd = new WindowInteropHelper(this).Handle;
                    pu.PopContextMenu(wndHwnd.ToInt32());
                }
            }
            e.Handled = true;
        }
        private void onMouseRightFilted(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void onPinItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            PreMouseDownControl = sender;
        }
        /// <summary>
        /// Same press/release match as onAllProgramsItemMouseUp, without the directory case.
        /// </summary>
        private void onPinItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != PreMouseDownControl)
            {
                PreMouseDownControl = null;
                return;
            }
            PreMouseDownControl = null;

            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    if (pu.Excute())
                    {
                        restoreHide();
                    }
                }
            }
        }

        private void onRecentItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            PreMouseDownControl = sender;
        }
        /// <summary>
        /// Recent items follow the same rule: a matching press, then a hide on a successful Excute.
        /// </summary>
        private void onRecentItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != PreMouseDownControl)
            {
                PreMouseDownControl = null;
                return;
            }
            PreMouseDownControl = null;

            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    if (pu.Excute())
                    {
                        restoreHide();
                    }
                }
            }
        }

        private void onRecentContentMenu(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    IntPtr wndHwnd = new WindowInteropHelper(this).Handle;
                    pu.PopContextMenu(wndHwnd.ToInt32());
                }
            }
        }

        private void onStartMenuClosed(object sender, EventArgs e)
        {
        }

        private void onSearchMoreResult(object sender, RoutedEventArgs e)
        {
            // Opens Windows Search results for the search box text through the search-ms protocol;
            // the text is escaped, so "my file" is passed as "my%20file".
            string searchUrl = String.Format("search-ms:displayname=Search%20Results&crumb=System.Generic.String:{0}", Uri.EscapeDataString(_searchInput.Text));
            Process.Start(searchUrl);
        }

        private void onSearchItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            PreMouseDownControl = sender;
        }
        /// <summary>
        /// Search results run through their own Excute and, unlike program items, leave the menu
        /// open.
        /// </summary>
        private void onSearchItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != PreMouseDownControl)
            {
                PreMouseDownControl = null;
                return;
            }
            PreMouseDownControl = null;

            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                SearchItem si = ui.DataContext as SearchItem;
                if (si != null)
                {
                    si.Excute();
                }
            }
        }

        /// <summary>
        /// Needs a preceding mouse-down on the same element to have set PreMouseDownControl; then
        /// the shell menu for the result's Path opens, owned by this window.
        /// </summary>
        private void onSearchItemRightMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != PreMouseDownControl)
            {
                PreMouseDownControl = null;
                return;
            }
            PreMouseDownControl = null;

            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                SearchItem si = ui.DataContext as SearchItem;
                if (si != null)
                {
                    IntPtr wndHwnd = new WindowInteropHelper(this).Handle;
                    MenuShell.PopMenuEx(si.Path, wndHwnd.ToInt32());
                }
            }
        }
        private void onItemDragEnter(object sender, DragEventArgs e)
        {
            // A drag is refused unless it carries "myFormat" data and comes from another element.
            if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }
        private void onItemDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] paths = e.Data.GetData("FileNameW") as string[];
                foreach (string path in paths)
                {
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Nothing opens for empty text. The escaped text goes into the URL fragment, so "c# wpf"
        /// becomes "#q=c%23%20wpf".
        /// </summary>
        private void onSearchGoogle(object sender, RoutedEventArgs e)
        {
            if (Configure.Instance.SearchText.Length > 0)
            {
                string googleUrl = "http://www.google.com/#q={0}";
                string strUrl = String.Format(googleUrl, Uri.EscapeDataString(Configure.Instance.SearchText));
                Process.Start(strUrl);
            }
        }
        
        /// <summary>
        /// Same empty check; here the escaped text is a query-string value.
        /// </summary>
        private void onSearchBing(object sender, RoutedEventArgs e)
        {
            if (Configure.Instance.SearchText.Length > 0)
            {
                string strUrl = "http://www.bing.com/search?q=" + Uri.EscapeDataString(Configure.Instance.SearchText);
                Process.Start(strUrl);
            }
        }

        private void onSearchDuckDuckGo(object sender, RoutedEventArgs e)
        {
            if (Configure.Instance.SearchText.Length > 0)
            {
                string strUrl = "http://duckduckgo.com/?q=" + Uri.EscapeDataString(Configure.Instance.SearchText);
                Process.Start(strUrl);
            }
        }




        private void onPinItemClicked(object sender, RoutedEventArgs e)
        {
            // Clearing the recorded press means a mouse-up handler that checks it will not act on
            // the same press.
            PreMouseDownControl = null;
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    if (pu.Excute())
                    {
                        restoreHide();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the jump list for the item's path; the shared flag follows whether it actually
        /// opened.
        /// </summary>
        private void onItemJumplist(object sender, RoutedEventArgs e)
        {
            FrameworkElement ui = sender as FrameworkElement;
            if (ui != null)
            {
                ProgramsItem pu = ui.DataContext as ProgramsItem;
                if (pu != null)
                {
                    _jumpList.StrPathLnk = pu.strPath;
                    Configure.Instance.IsShowJumpList = _jumpList.IsJumpListOpen;
                }
            }
        }

        /// <summary>
        /// An unhandled mouse-down is re-raised as a new MouseDown event on the parent, with this
        /// element as Source. sender must be a Control, or the cast throws.
        /// </summary>
        private void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled == false)
            {
            e.Handled = false;
            MouseButtonEventArgs eventArg = new MouseButtonEventArgs
                   (e.MouseDevice, e.Timestamp, e.ChangedButton);
            eventArg.RoutedEvent = Control.MouseDownEvent;
            eventArg.Source = sender;
                UIElement parent = ((Control)sender).Parent as UIElement;
                if (parent != null)
                   parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Switching to all programs closes any open jump list.
        /// </summary>
        private void onShowAllProgramsChecked(object sender, RoutedEventArgs e)
        {
            _jumpList.StrPathLnk = "";
            Configure.Instance.IsShowJumpList = false;
        }

        /// <summary>
        /// Marking the wheel event handled stops handlers further along its route from seeing it.
        /// </summary>
        private void onIgnoreListMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void onUserAccountImageClicked(object sender, RoutedEventArgs e)
        {
            // "Microsoft.UserAccounts" is the Control Panel canonical name of the user accounts
            // page.
            MenuShell.ExcuteControlPanelItem("Microsoft.UserAccounts");
        }

        private void onShowAllProgramsMouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
