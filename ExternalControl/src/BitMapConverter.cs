/*
 * Turns a path string into an icon for WPF binding by calling StartMenuInfo.ProgramsItem.GetIcon,
 * telling it whether the path names an existing directory. ConvertBack tries to read its input as
 * a date and otherwise hands the input back unchanged.
 */
using System;
using System.Windows.Data;
using System.IO;

namespace ExternalControl
{
    /// <summary>
    /// 实现IValueConverter接口，路径转换为图标
    /// </summary>
    [ValueConversion(typeof(string), typeof(System.Windows.Media.Imaging.BitmapSource))]
    public class BitMapConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string makes this cast throw. A null value reaches
            // Directory.Exists, which returns false for it, so GetIcon is called with false.
            string strData = (string)value;
            if (Directory.Exists(strData))
            {
                return StartMenuInfo.ProgramsItem.GetIcon(strData, true);
            }
            else
            {
                return StartMenuInfo.ProgramsItem.GetIcon(strData, false);
            }
            
        }

        /// <summary>
        /// 字符串值转换成Date值
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strData = value.ToString();
            DateTime result;
            // When parsing fails, the original object is returned as it came, not its ToString
            // text.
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
