/*
 * Picks tooltip text by pin state, reading one of two keys from the static
 * LanguageMode.LanguageDir. ConvertBack parses dates where it can and otherwise returns its input.
 */
using System;
using System.Windows.Data;
using ZwTranslator;
namespace ExternalControl
{
    /// <summary>
    /// 根据是否固定返回对应的提示文字
    /// </summary>
    public class TooltipConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isPinned = (bool)value;
            // The text is looked up on every conversion, so it follows whatever language table is
            // loaded at that moment. Pinned items get JMPUNLOCKFROMLIST and unpinned items get
            // JMPLOCKTOLIST.
            if (isPinned)
            {
                return LanguageMode.LanguageDir["JMPUNLOCKFROMLIST"];
            }
            else {
                return LanguageMode.LanguageDir["JMPLOCKTOLIST"];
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
