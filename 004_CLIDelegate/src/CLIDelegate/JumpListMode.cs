using System;
using System.Collections.Generic;

namespace CLIDelegate
{
    public class JumpListMode : IDisposable
    {
        public List<JumpListItem> m_item_list;
        public readonly JumpListHandle m_list;

        /// <summary>
        /// Flips the pin flag of the first item whose name matches ordinally and case-sensitively;
        /// later duplicates are untouched. Returns true even when nothing matches.
        /// </summary>
        public bool PinRefreshList(string	ItemName)
        {
            foreach (JumpListItem c in m_item_list)
            { 
                if( ItemName == c.sItemName )
                {
                    int d = c.bPinned ==	true	? 0 : 1;
                    c.bPinned = d == 1 ? true : false;
                    break;
                }
            }
            return true;
        }
        unsafe
        public CJumpList*	GetList()
        {
            return m_list;
        }

        public void ReservedSlot()
        {
        }

                #region IDisposable 成员
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    {
                        unsafe { m_list.Dispose(); }
                    }
                        
                }
                finally
                {
                }
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
