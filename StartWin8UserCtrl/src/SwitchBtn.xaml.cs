using System.Windows;
using System.Windows.Controls;

namespace StartWin8UserCtrl
{
    /// <summary>
    /// SwitchBtn.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchBtn : Button
    {
        // Using a DependencyProperty as the backing store for bOn.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty bOnProperty =
            DependencyProperty.Register("bOn", typeof(bool), typeof(SwitchBtn), new PropertyMetadata(false));
        public SwitchBtn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain stored flag, false by default. It has no change callback, so anything that
        /// reacts to it must bind to bOn.
        /// </summary>
        public bool bOn
        {
            get { return (bool)GetValue(bOnProperty); }
            set { SetValue(bOnProperty, value); }
        }
    }
}
