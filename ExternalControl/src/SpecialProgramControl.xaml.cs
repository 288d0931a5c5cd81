/*
 * Shows the special programs as a grouped, filtered list and handles clicks on them. The
 * constructor binds a default view of SpecialProgramsMode.Get(true), grouped by GroupName and
 * showing only items whose bVisible is true, and it re-applies the view on language or
 * default-setting changes. The load handler stores the window handle in MainHwnd, and the
 * right-click handler passes that handle to the item's own shell menu. Items of other menu types
 * get a WPF menu with a single open entry, which runs the item stored in ControlpanelItem. Left
 * clicks run ordinary items, while extension items open a menu of recent files that each start
 * their file.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Diagnostics;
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
    /// SpecialProgramControl.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialProgramControl : UserControl
    {

        /// <summary>
        /// Window handle stored as an int. It stays 0 until onbtnload runs.
        /// </summary>
        public int MainHwnd { get; set; }

        public SpecialProgramControl()
        {
            InitializeComponent();
            CollectionView view = CollectionViewSource.GetDefaultView(
                 SpecialProgramsMode.Get(true)) as CollectionView;
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            // The filter is evaluated again each time the view is refreshed, so changes to
            // bVisible take effect on the next refresh.
            view.Filter = delegate(object o)
            {
                return (o as ProgramsItem).bVisible;
            };
            this.SpListview.DataContext =view;
            
            ZwTranslator.LanguageMode ctl = ZwTranslator.LanguageMode.Instance();
            // Both events call LanguageChange, which refreshes the view and re-runs its filter and
            // grouping.
            ctl._RefreshTranslater += LanguageChange;
            SpecialDefaultSetting._SetDefaultRefresh += LanguageChange;
            
       }

        /// <summary>
        /// Does nothing when the list's DataContext is not a CollectionView.
        /// </summary>
        public void LanguageChange()
        {
            CollectionView view = this.SpListview.DataContext as CollectionView;
            if (view != null)
            {
                view.Refresh();
            }
        }

       private void onbtnload(object sender, RoutedEventArgs e)
       {
           Window window = Window.GetWindow(this);
           if (window != null)
           {

               var helper = new WindowInteropHelper(window);
               IntPtr mHandle = helper.Handle;
               MainHwnd = (int)mHandle;
           }    
       }

       /// <summary>
       /// Runs the item remembered by the last right-click. If no item has been stored, the click
       /// does nothing.
       /// </summary>
       private void pItem_open_Click(object sender, RoutedEventArgs e)
       {
           if (ControlpanelItem != null)
           {
               ControlpanelItem.Excute();
           }
       }
       /// <summary>
       /// OnMouseRightBtnUp sets this just before its menu opens, and the open entry reads it when
       /// clicked. It keeps the last item until another right-click replaces it.
       /// </summary>
       private SpecialProgramsItem ControlpanelItem;
       private void OnMouseRightBtnUp(object sender, MouseButtonEventArgs e)
       {
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            DockPanel panel = btn.Parent as DockPanel; //找到按钮元素的Parent也就是DockPanel
            if (panel != null)
            {
               
                SpecialProgramsItem tag = panel.DataContext as SpecialProgramsItem;
                if (tag != null)
                {
                    if (tag.PopMenuType == MenuType.NORMAL_MENU_TYPE) //弹出windows标准菜单
                    {
                        // Standard menus are shown by the item itself and are owned by the window
                        // handle in MainHwnd.
                        tag.PopMenuExUnDelete(this.MainHwnd);
                        return;
                    }
                    else
                    {
                        ControlpanelItem = tag;
                        ContextMenu contextMenu = new ContextMenu();

                        MenuItem openItem = new MenuItem();
                        openItem.Header = ZwTranslator.LanguageMode.LanguageDir["JMPOPEN"];
                        openItem.Click += pItem_open_Click;
                        contextMenu.Items.Add(openItem);
                        contextMenu.IsOpen = true;
                    }
                }
            }

       }

       /// <summary>
       /// Starts the file stored on the clicked menu item. A missing file is ignored, and an
       /// exception from Process.Start is caught and its text discarded.
       /// </summary>
       private void pItem_Click(object sender, RoutedEventArgs e)
       {
           MyMenuItem pItem = sender as MyMenuItem;
           if (!File.Exists(pItem.strPath))
           {
               return;
           }
           try
           {
               Process.Start(pItem.strPath);
           }
           catch (Exception exm)
           {
               exm.ToString();
           }
       }

       /// <summary>
       /// Left-click handler for a special program button. Ordinary items run directly, and
       /// extension items show a menu of their recent files.
       /// </summary>
       private void OnBtnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if(btn == null)
            {
                return;
            }

            DockPanel panel = btn.Parent as DockPanel; //找到按钮元素的Parent也就是DockPanel
            if (panel != null)
            {
                SpecialProgramsItem tag = panel.DataContext as SpecialProgramsItem;
                if (tag != null)
                {
                   
                    if (!tag.IsExtention)
                    {
                        tag.Excute();    
                       
                    }
                    else
                    {
                        ContextMenu contextMenu = new ContextMenu();
                        contextMenu.PlacementTarget = panel;
                        // The menu opens to the right of the item's DockPanel.
                        contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                        ObservableCollection<RecentFileItem> menuitems = RecentFileMode.GetMenu();
                        // With no recent files, no menu is shown at all.
                        if (menuitems.Count == 0)
                            return;
                        foreach (RecentFileItem mi in menuitems)
                        {
                            int iconSize = 16;  //这个字段代表菜单大小 和快捷启动菜单里的图片等比缩放
                            // Each entry shows a 16 by 16 icon and keeps the file path in strPath
                            // for pItem_Click.
                            MyMenuItem _MenuItem = new MyMenuItem();
                            _MenuItem.Header = mi.FileName;
                            Image _MenuImg = new Image();
                            _MenuImg.Width = iconSize;
                            _MenuImg.Height = iconSize;
                            _MenuImg.Source = mi.IconSource;
                            _MenuItem.Icon = _MenuImg;
                            _MenuItem.strPath = mi.FilePath;
                            _MenuItem.Click += new RoutedEventHandler(pItem_Click);
                            contextMenu.Items.Add(_MenuItem);
                        }
                        contextMenu.IsOpen = true;
                    }
                }
            }

        }

    }
}
