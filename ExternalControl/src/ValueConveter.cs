/*
 * Value converters for XAML bindings. Two map a bool to a width: 30 or 0 for a jumplist, 24 or 0
 * for an extension. One maps a bool to the translated DISPLAY or UNDISPLAY text, and one turns a
 * key into its translated text. Each ConvertBack returns a DateTime when the value's text parses
 * as one, and otherwise hands the value back unchanged.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Data;
using ZwTranslator;

namespace ExternalControl
{
    public class HaveJmpListConverttoWidth : IValueConverter
    {
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a bool, because a null or non-bool value makes this cast throw.
            bool bHave = (bool)value;
            if (bHave)
            {
                return 30;
            }
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string from = value.ToString();
            DateTime to;
            if (DateTime.TryParse(from, out to))
                return to;
            else
                return value;
        }
    }
    public class TranslateConvert : IValueConverter
    {
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The key USERNAME is replaced with the current Windows user name instead of being
            // looked up; every other key goes through LanguageDir.
            string strContent = (string)value;
            if (strContent == "USERNAME")
            {
                return Environment.UserName;
            }
            return LanguageMode.LanguageDir[strContent];
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string from = value.ToString();
            DateTime to;
            if (DateTime.TryParse(from, out to))
                return to;
            else
                return value;
        }
    }

    public class VisableConvert : IValueConverter
    {
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The text is read from LanguageDir at conversion time, so a language change shows
            // only once the binding is evaluated again.
            bool bVisable = (bool)value;
            if (bVisable)
            {
                return LanguageMode.LanguageDir["DISPLAY"];
            }
            return LanguageMode.LanguageDir["UNDISPLAY"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string from = value.ToString();
            DateTime to;
            if (DateTime.TryParse(from, out to))
                return to;
            else
                return value;
        }
    }

    public class ExtentionConvertWidth : IValueConverter
    {
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, true gives a width of 24 and false collapses the width to 0.
            bool bExtention = (bool)value;
            if (bExtention)
            {
                return 24;
            }
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string from = value.ToString();
            DateTime to;
            if (DateTime.TryParse(from, out to))
                return to;
            else
                return value;
        }
    }
}
