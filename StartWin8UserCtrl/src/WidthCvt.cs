/*
 * Binding converter that widens a double by 12 and returns the result as a string; for example,
 * 240 becomes "252".
 */
using System;
using System.Windows;

namespace StartWin8UserCtrl
{
    public class WidthCvt : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null or non-double value throws here, and the catch returns the fixed "252".
                // System.Convert.ToString formats decimals in the current culture.
                Double v = (Double)value;
                v += 12;
                string sW = System.Convert.ToString(v);
                return sW;
            }
            catch (Exception e)
            {
                return "252";
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }

        #endregion
    }
}
