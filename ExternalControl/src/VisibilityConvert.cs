/*
 * Turns an integer into a visibility name returned as a string: 2 gives "Hidden" and any other
 * value gives "Visible". ConvertBack parses dates or returns its input.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ExternalControl
{
    /// <summary>
    /// 实现IValueConverter接口，值为2时隐藏，否则可见
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class VisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "Hidden" keeps the element's layout space, unlike Collapsed. The cast needs a boxed
            // int.
            if ((int)value == 2) {
                return "Hidden";

            }
        
            return "Visible";
        }

        /// <summary>
        /// 字符串值转换成Date值
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strData = value.ToString();
            DateTime result;
            if (DateTime.TryParse(strData, out result))
            {
                return result;
            }
            else
            {
                return value;
            }
        }
    }
}
