/*
 * Converts a bool binding value to a relative image path string: true gives the on-button
 * background, false gives the off-button background.
 */
using System;

namespace StartWin8UserCtrl
{
    public class ImageCvt : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes this cast throw.
            bool iIsEnable = (bool)value;
            string iEnableImgPath = "res/off_button_bg.png";
            if (iIsEnable)
            {
                iEnableImgPath = "res/on_button_bg.png";
            }
            return iEnableImgPath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }
        #endregion
    }
}
