/*
 * Shows two lists, pinned programs and recent programs, and fills each from its data source only
 * when ControlSetting enables that list. Right-clicking an item stores its path in a private
 * field, plus its sRot13Path for recent items, and opens a shell menu through
 * CLIDelegate.MenuShell. The menu later calls back with a command string, and the callback acts on
 * the stored fields, so they must be set before the menu opens. Every callback ends by rebuilding
 * both lists with RefreshUi. Left clicks run the item, and the jumplist button hands the item's
 * path to a delegate supplied through SetJmpDelegate.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Interop;
using Microsoft.Win32;
using ZwTranslator;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using StartMenuInfo;
using StartMenuInfo.StartPageShell;


namespace ExternalControl
{
    /// <summary>
    /// PinAndRecentControl.xaml 的交互逻辑
    /// </summary>
    public partial class PinAndRecentControl : UserControl
    {
        public delegate void JMPDELEGATE(string s);
        /// <summary>
        /// Receives the path of the pinned item whose jumplist button was clicked. It stays null
        /// until SetJmpDelegate is called, and until then onItemJumplist calls nothing.
        /// </summary>
        public JMPDELEGATE jpdelegate;


        /// <summary>
        /// Path of the item last right-clicked. Both context-menu handlers set it, and the menu
        /// callbacks read it to delete or copy the file.
        /// </summary>
        private string _path { get; set; }
        /// <summary>
        /// Registry value name of the last right-clicked recent item; RecentMenuCallback deletes
        /// this value.
        /// </summary>
        private string _Rot13Path { get; set; }
        public PinAndRecentControl()
        {
            InitializeComponent();

           
            ControlSetting ctl = ControlSetting.Instance();
            
          
            // A disabled section gets a null source, so its list shows nothing.
            if (ctl.IsPined)
            {
                ListViewPinned.ItemsSource = PinnedProgramMode.Get(-1);
            }
            else
            {
                ListViewPinned.ItemsSource = null;
            }
            if (ctl.IsRecent)
            {
                ListViewRecent.ItemsSource = RecentProgramsMode.Get(-1);
            }
            else
            {
                ListViewRecent.ItemsSource = null;
            }
        }

        /// <summary>
        /// Clears both sources, reloads the enabled lists and returns 40 per loaded item plus 2.
        /// For example, 3 pinned and 2 recent items give 5 * 40 + 2 = 202, and with both lists
        /// disabled it returns 2.
        /// </summary>
        public int RefreshUi()
        {
            // Both lists are detached before reloading, and a disabled section keeps a null source
            // afterwards.
            this.ListViewPinned.ItemsSource = null;
            this.ListViewRecent.ItemsSource = null;
            ControlSetting ctl = ControlSetting.Instance();
            ObservableCollection<ProgramsItem> pinItems = null;
            ObservableCollection<ProgramsItem> recenItems = null;
            int i = 0;
            if (ctl.IsPined)
            {
                pinItems = PinnedProgramMode.Get(-1);
                i += pinItems.Count;
            }
            if (ctl.IsRecent)
            {
                recenItems = RecentProgramsMode.Get(-1);
                i += recenItems.Count;
            }
            this.ListViewPinned.ItemsSource = pinItems;
            this.ListViewRecent.ItemsSource = recenItems;
           
            return i * 40+2;
        }

        /// <summary>
        /// Menu callback for pinned items. The delete and unpin commands both delete the file at
        /// _path if it still exists, and any other command only refreshes the lists.
        /// </summary>
        private void PinMenuCallback(string str)
        {
            if ((str == "deletefromlist") ||
                (str == "unpintostartmenu"))
            {
                if (File.Exists(this._path))
                {
                    File.Delete(this._path);
                }
            }
            this.RefreshUi();
        }

        private void RecentMenuCallback(string str)
        {
            // A recent program is removed by deleting its value from the UserAssist Count key
            // under the item's sRot13Path name; if the key is missing, the method returns before
            // refreshing.
            if ((str == "deletefromlist"))
            {
                RegistryKey subKey = MyRegistry.OpenSubKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count", true);
                if (subKey == null)
                {
                    return;
                }
                MyRegistry.DeleteValue(subKey, this._Rot13Path, false);
                subKey.Close();
                
            }
            else if ((str == "pintostartmenu"))
            {
                // Pinning copies the program's file into the user's StartMenu "User Pinned" folder
                // under the same file name, overwriting a pinned file of that name.
                StringBuilder programsPath = new StringBuilder();
                string fileName = Path.GetFileName(this._path);
                // ApplicationData is the current user's roaming application data folder, and the
                // pinned folder path is appended to it.
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                programsPath.Append(folderPath);
                programsPath.Append(@"\Microsoft\Internet Explorer\Quick Launch\User Pinned\StartMenu\");
                programsPath.Append(fileName);
                File.Copy(this._path, programsPath.ToString(), true);
                
            }
            this.RefreshUi();

        }



        /// <summary>
        /// Right-click handler on a pinned row. A menu opens only for rows bound to a
        /// PinnedProgramItem inside a window.
        /// </summary>
        private void onPinContentMenu(object sender, MouseButtonEventArgs e)
        {          
                //获取传入值
                ListViewItem lvi = sender as ListViewItem;
                if (lvi != null)
                {
                    PinnedProgramItem tag = lvi.DataContext as PinnedProgramItem;
                    if (tag != null)
                    {
                        Window window = Window.GetWindow(this);
                        if (window != null)
                        {

                            var helper = new WindowInteropHelper(window);
                            IntPtr parentHwnd = helper.Handle;
                            string deletefromlist = ZwTranslator.LanguageMode.LanguageDir["JMPDELETEFROMLIST"].ToString();
                            // _path is stored before the menu opens because PinMenuCallback reads
                            // it once a command is chosen.
                            _path = tag.strPath;
                            string unpintostartmenu = ZwTranslator.LanguageMode.LanguageDir["UNPINTOSTARTMENU"].ToString();
                            // In this call the third label is empty and the fourth holds the unpin
                            // text; the recent-item menu uses the reverse.
                            CLIDelegate.MenuShell.PopMenuByType(tag.strPath, deletefromlist, "", unpintostartmenu, (int)parentHwnd,PinMenuCallback);
                        }
                    }
                }


        }

        /// <summary>
        /// Marks the right-button event handled so it stops routing to elements further up.
        /// </summary>
        private void onMouseRightFilted(object sender, MouseButtonEventArgs e)
        {
              e.Handled = true;   

        }


        private void onItemDragEnter(object sender, DragEventArgs e)
        {
        }

        private void onItemDrop(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// Jumplist button on a pinned row. The row's PinnedProgramItem is read from the DockPanel
        /// that holds the button.
        /// </summary>
        private void onItemJumplist(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                DockPanel panel = btn.Parent as DockPanel; //找到按钮元素的Parent也就是DockPanel
                if (panel != null)
                {
                    PinnedProgramItem tag = panel.DataContext as PinnedProgramItem;
                    if (!tag.IsJumplistOpen) //考虑到按钮单击事件会连续执行两次，根据Jumplist是否打开判断
                    {
                        e.Handled = false;
                            if (jpdelegate != null)
                            {
                                jpdelegate(tag.strPath);
                            }


                        

                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
            // Whichever branch ran, the click leaves this handler marked handled.
            e.Handled = true;

        }

        public void SetJmpDelegate(JMPDELEGATE deg)
        {
            jpdelegate = deg;
        }




        /// <summary>
        /// When nothing has handled the mouse-down yet, a copy is raised on the sender's parent
        /// with the sender as its source, so the parent also sees the press.
        /// </summary>
        private void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = false;
                MouseButtonEventArgs e1 = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
                e1.RoutedEvent = UIElement.MouseDownEvent;
                e1.Source = sender;
                UIElement uie = ((Control)sender).Parent as UIElement;
                if (uie != null)
                {
                    uie.RaiseEvent(e1); 
                }
            }
        }

        /// <summary>
        /// Runs the pinned item bound to the DockPanel that holds the clicked button.
        /// </summary>
        private void onPinItemClicked(object sender, RoutedEventArgs e)
        {
            Button pitem = sender as Button;
            if (pitem != null)
            {
                DockPanel panel = pitem.Parent as DockPanel; //找到按钮元素的Parent也就是DockPanel
                if (panel != null)
                {
                    PinnedProgramItem tag = panel.DataContext as PinnedProgramItem;
                    if (tag != null)
                    {                     
                            tag.Excute(); 
                    }
                }
            }
        }

        /// <summary>
        /// Recent rows store both the file path and sRot13Path before the menu opens.
        /// RecentMenuCallback needs the path to pin the file and the sRot13Path to delete the
        /// registry value.
        /// </summary>
        private void onRecentContentMenu(object sender, MouseButtonEventArgs e)
        {
           
            ListViewItem lvi = sender as ListViewItem;
            if (lvi != null)
            {
                RecentProgramsItem tag = lvi.DataContext as RecentProgramsItem;
                if (tag != null)
                {
                    Window window = Window.GetWindow(this);
                    if (window != null)
                    {
                        var helper = new WindowInteropHelper(window);
                        IntPtr parentHwnd = helper.Handle;
                        _Rot13Path = tag.sRot13Path;
                        _path = tag.strPath;
                        string deletefromlist = ZwTranslator.LanguageMode.LanguageDir["JMPDELETEFROMLIST"].ToString();
                        string pintostartmenu = ZwTranslator.LanguageMode.LanguageDir["PINTOSTARTMENU"].ToString();
                        // Here the third slot holds the pin text and the fourth is empty, the
                        // reverse of the pinned menu.
                        CLIDelegate.MenuShell.PopMenuByType(tag.strPath, deletefromlist, pintostartmenu, "", (int)parentHwnd,RecentMenuCallback);

                    }
                }
            }
        }

        /// <summary>
        /// A recent item runs on mouse-down of its row, not on a completed click.
        /// </summary>
        private void onRecentItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem lvi = sender as ListViewItem;
            if (lvi != null)
            {
                RecentProgramsItem tag = lvi.DataContext as RecentProgramsItem;   //得到命令
                if (tag != null)
                {
                    tag.Excute(); 
                }
            }
        }

        private void onRecentItemMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Marking the wheel event handled stops it from routing further.
        /// </summary>
        private void onIgnoreListMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
    }

}
