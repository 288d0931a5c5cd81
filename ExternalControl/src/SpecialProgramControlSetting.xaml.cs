/*
 * Shows the list of special programs by binding SettingView to SpecialProgramsMode.Get(false).
 * Language changes and default-setting resets both end in LanguageChange, which reassigns each
 * item's name and visibility. Each switch button flips an item's visibility, writes it out and
 * refreshes the default view of SpecialProgramsMode.Get(true). Mouse-wheel events are raised again
 * on SettingView so that scrolling reaches the list.
 */
using StartMenuInfo;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ZwTranslator;

namespace ExternalControl
{
    public partial class SpecialProgramControlSetting : UserControl
    {
        public SpecialProgramControlSetting()
        {
            this.InitializeComponent();

            // The instance is fetched once before the ItemsSource is set, and the result is
            // discarded.
            LanguageMode.Instance();
            this.SettingView.ItemsSource = SpecialProgramsMode.Get(false);

            LanguageMode.Instance()._RefreshTranslater += LanguageChange;
            SpecialDefaultSetting._SetDefaultRefresh += LanguageChange;
        }

        public void LanguageChange() {
            // If ItemsSource is not an ObservableCollection<ProgramsItem>, the cast yields null
            // and nothing is reassigned.
            System.Collections.ObjectModel.ObservableCollection<ProgramsItem> temp = this.SettingView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ProgramsItem>;
            if (temp != null)
            {
                foreach (ProgramsItem item in temp) {
                    // Assigning each property its own value runs its setter once more while
                    // leaving the data as it was.
                    item.strName = item.strName;
                    item.bVisible = item.bVisible;
                }
            }
            
        }

        private void btn_clicked(object sender, RoutedEventArgs e) {
            SwitchBtn temp = sender as SwitchBtn;
            if (temp != null) {
                SpecialProgramsItem item = temp.DataContext as SpecialProgramsItem;
                if (item != null) {
                    // Order matters here: the value is toggled, then written, and only then is the
                    // view refreshed, so the refresh sees the new state.
                    item.bVisible = !item.bVisible;
                    item.WriteVisibleAttribute();
                    // The refreshed view belongs to the Get(true) collection, not to the
                    // Get(false) collection bound in the constructor.
                    CollectionView view = CollectionViewSource.GetDefaultView(SpecialProgramsMode.Get(true)) as CollectionView;
                    view.Refresh();
                }
            }
            
        }


        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e) {

            // The copy keeps the device, timestamp and delta. Because e is not marked handled, the
            // original event still continues along its own route.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            this.SettingView.RaiseEvent(eventArg);
        }

        private void OnBtnLoaded(object sender, RoutedEventArgs e) {
            
        }

    }
}
