/*
 * Convert turns a bool into the int 1 for true and 0 for false. ConvertBack parses its input as a
 * DateTime when it can and otherwise returns the input as it came.
 */
using System;
using System.Windows.Data;

namespace ExternalControl
{
    /// <summary>
    /// 实现IValueConverter接口，布尔值转换为1或0
    /// </summary>
    [ValueConversion(typeof(bool), typeof(int))]
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed bool. Null throws NullReferenceException, and any other type
            // throws InvalidCastException.
            bool bInvisble = (bool)value;
            if (bInvisble)
            {
                return 1;
            }
            else
            {
                return 0;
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
