/*
 * Chooses one of two image names by pin state and loads it through
 * StartMenuInfo.ProgramsItem.GetIcon. ConvertBack parses dates or returns its input.
 */
using System;
using System.Windows.Data;

namespace ExternalControl
{
    /// <summary>
    /// 根据是否固定返回固定/取消固定图标
    /// </summary>
    public class ImageSourceCongert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isPinned = (bool)value;
            // The unpinned name is the default and true replaces it, so each call yields one of
            // exactly two names.
            string imageName = "imageunpin";
            if (isPinned) {
                imageName = "imagepin";
            }

            // The same false flag that BitMapConverter uses for paths that are not directories is
            // passed here with a bare name.
            return StartMenuInfo.ProgramsItem.GetIcon(imageName, false);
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
