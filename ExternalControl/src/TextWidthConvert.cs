/*
 * Turns an integer into a width: 2 gives 0 and any other value gives 26. ConvertBack parses dates
 * when possible and otherwise returns its input.
 */
using System;
using System.Windows.Data;

namespace ExternalControl
{
    /// <summary>
    /// 实现IValueConverter接口，值为2时宽度为0，否则为26
    /// </summary>
    [ValueConversion(typeof(int), typeof(int))]
    public class TextWidthConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 2 gives 0, while 3 or -1 gives 26. A null or a boxed long would throw
            // on this cast.
            if ((int)value == 2) {
                return 0;
            }

            return 26;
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
