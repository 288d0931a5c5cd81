/*
 * Loads a shortcut's jump-list entries into JumpListItem objects and keeps them in m_item_list for
 * callers to read and pin. The constructor converts each JumpEntry returned by JumpListStore.Load.
 * PinRefreshList flips the pinned state by name, and Dispose releases the native list handle.
 */
using System;
using System.Collections.Generic;
using Jump;

namespace CLIDelegate
{
    public class JumpListMode : IDisposable
    {
        public List<JumpListItem> m_item_list;
        public readonly JumpListHandle m_list = new JumpListHandle();

        /// <summary>
        /// Loads the jump-list entries of the program behind the shortcut lnkPath.
        /// </summary>
        public JumpListMode(string lnkPath)
        {
            m_item_list = new List<JumpListItem>();
            foreach (JumpEntry entry in JumpListStore.Load(lnkPath))
            {
                // The document path serves as both display name and icon path; item type and
                // pinned stay at 0 and false.
                m_item_list.Add(new JumpListItem
                {
                    sItemName = entry.Document,
                    sParentPath = entry.Program,
                    sIconPath = entry.Document,
                    nGroupType = entry.GroupType,
                    sGroupName = entry.GroupName,
                });
            }
        }

        public static bool IsHaveJumplist(string path)
        {
            // Loads the store again on each call rather than reusing any instance's list.
            return JumpListStore.Load(path).Count > 0;
        }

        public bool PinRefreshList(string	ItemName)
        {
            // Only the first item whose name matches is toggled, and true is returned even when
            // none matches.
            foreach (JumpListItem c in m_item_list)
            { 
                if( ItemName == c.sItemName )
                {
                    c.bPinned = !c.bPinned;
                    break;
                }
            }
            return true;
        }
        unsafe
        public CJumpList*	GetList()
        {
            // Converts through JumpListHandle's implicit operator and returns the raw pointer,
            // which is null as constructed.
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
