/*
 * Maps a selection flag to a border colour name, "Gray" for true and "TransParent" for false. The
 * result is a string, not a brush. ConvertBack tries a date parse and otherwise returns its input.
 */
using System;
using System.Windows.Data;

namespace ExternalControl
{
    /// <summary>
    /// 实现IValueConverter接口，选中时边框为灰色，否则透明
    /// </summary>
    public class BorderBrushConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes this unboxing cast throw.
            bool bSelect = (bool)value;
            if (bSelect)
            {
                return "Gray";
            }
            else
            {
                return "TransParent";
            }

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
