using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CLIDelegate;

namespace ExternalControl
{
    /// <summary>
    /// The jump list of one program, its entries grouped by GroupName.
    /// </summary>
    public partial class JumplistControl : UserControl
    {
        private JumpListMode _mode;
        private string _strPathLnk = "";

        public JumplistControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting a shortcut's path loads that program's jump list; "" or a program without
        /// entries clears it.
        /// </summary>
        public string StrPathLnk
        {
            get { return _strPathLnk; }
            set
            {
                _strPathLnk = value;
                _listJump.ItemsSource = null;
                if (_mode != null)
                {
                    _mode.Dispose();
                    _mode = null;
                }
                if (string.IsNullOrEmpty(value))
                    return;
                _mode = new JumpListMode(value);
                if (_mode.m_item_list.Count > 0)
                {
                    ListCollectionView view = new ListCollectionView(_mode.m_item_list);
                    view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                    _listJump.ItemsSource = view;
                }
            }
        }

        public bool IsJumpListOpen
        {
            get { return _listJump.ItemsSource != null; }
        }

        private void onPinClicked(object sender, RoutedEventArgs e)
        {
            JumpListItem item = ((FrameworkElement)sender).DataContext as JumpListItem;
            if (item == null || _mode == null)
                return;
            _mode.PinRefreshList(item.ItemName);
            // pinned raises no change notification, so the view is rebuilt to show the new state.
            ((ICollectionView)_listJump.ItemsSource).Refresh();
        }

        private void onItemClicked(object sender, RoutedEventArgs e)
        {
            JumpListItem item = ((FrameworkElement)sender).DataContext as JumpListItem;
            if (item == null)
                return;
            try
            {
                Process.Start(item.ItemName);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
