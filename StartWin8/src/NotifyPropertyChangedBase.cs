/*
 * Reusable INotifyPropertyChanged base: derived classes call NotifyPropertyChanged with a property
 * name, and its empty default name is the conventional signal that every property may have
 * changed.
 */
namespace StartWin8
{
    using System.ComponentModel;

    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性被改变
        /// </summary>
        /// <param name="propertyName">需要通知属性的名称</param>
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
