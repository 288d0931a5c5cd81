using System;

using System.Windows;
using System.Windows.Markup;

using ConfigureWraper;
using StartMenuInfo;

namespace StartWin8
{
    /// <summary>
    /// base binding converter class which simplifies creating of new converters
    /// </summary>
    public abstract class BaseConverter : MarkupExtension
    {
        #region Overrides of MarkupExtension

        /// <summary>
        /// Returning the instance lets a derived converter be used directly as a XAML markup
        /// extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion
    }
}
