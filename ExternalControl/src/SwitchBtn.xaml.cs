/*
 * Defines a Button with a bool dependency property bOn that is false by default. ImageCvt maps
 * that state to a relative background image path. ImageCvt.ConvertBack returns 0 whatever it
 * receives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ExternalControl
{
    /// <summary>
    /// Interaction logic for SwitchBtn.xaml
    /// </summary>
    /// 
    public partial class SwitchBtn : Button
    {
        public SwitchBtn()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The name "bOn" passed to Register must match the CLR wrapper below so that XAML bindings
        /// and styles resolve the property.
        /// </summary>
        public static readonly DependencyProperty bOnProperty = DependencyProperty.Register("bOn", typeof(bool), typeof(SwitchBtn), new PropertyMetadata(false));  

        public bool bOn
        {
            get { return (bool)GetValue(bOnProperty); }
            set { SetValue(bOnProperty, value); }
        }

        
    }
    /// <summary>
    /// 实现IValueConverter接口，根据开关状态返回按钮背景图片路径
    /// </summary>
    public class ImageCvt : System.Windows.Data.IValueConverter
    {
	    /// <summary>
        /// 开关状态转换成图片路径
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws on this cast.
            bool bOn = (bool)value;
            string strPath = "res/off_button_bg.png";
            // True selects the on image, and false keeps the off path set above.
            if (bOn != false)
            {
                strPath = "res/on_button_bg.png";
            }

            return strPath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }

        
    }
}
