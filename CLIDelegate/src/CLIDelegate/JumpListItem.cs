/*
 * Holds the data of one jump-list entry: JumpListMode fills the internal fields when it loads a
 * shortcut's list and flips bPinned in PinRefreshList, and callers read them through the get-only
 * properties. Each item owns an AtlComHandle, which Dispose releases.
 */
using System;
using System.Runtime.InteropServices;

namespace CLIDelegate
{
    public class JumpListItem : IDisposable
    {
        [DllImport("Start/Jump.dll")]
        unsafe
        private static extern void NaviteGetSysIcon(int a);
        internal int nGroupType;
        internal string sGroupName;
        internal int nItemType;
        internal string sItemName;
        internal bool bPinned;
        unsafe internal uint nHash;
        unsafe internal bool bGroupHidden;
        unsafe internal bool bItemHidden;
        unsafe internal bool bHasArguments;
        unsafe internal string sIconPath;
        /// <summary>
        /// Created with each item and never replaced; Dispose(true) releases whatever native
        /// pointer it holds.
        /// </summary>
        internal readonly AtlComHandle pIUnKown = new AtlComHandle();
        unsafe internal string sAppId;
        unsafe internal string sParentPath;

        /// <summary>
        /// Reflects bPinned, which the loader leaves false and PinRefreshList toggles.
        /// </summary>
        public bool pinned
        {
            get
            {
                return bPinned;
            }
        }
        public int GroupType
        {
            get
            {
                return nGroupType;
            }
        }

        public string ParentPath
        {
            get
            {
                return sParentPath;
            }
        }
        public string IconPath
        {
            get
            {
                return sIconPath;
            }
        }

        public string GroupName
        {
            get
            {
                return sGroupName;
            }
        }
        public int ItemType
        {
            get
            {
                return nItemType;
            }
        }

        public string ItemName
        {
            get
            {
                return sItemName;
            }
        }
        /// <summary>
        /// Passes a fixed argument to the native export and gets nothing back; no field of the item
        /// changes.
        /// </summary>
        public void GetSysIcon()
        {

             unsafe { NaviteGetSysIcon(5);}
        }

        public void ReservedHook()
        {
        }

        #region IDisposable 成员
        /// <summary>
        /// Only the disposing path does work; the handle's own finalizer covers the case where
        /// Dispose is never called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    {
                         unsafe {pIUnKown.Dispose();}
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
            // This class declares no finalizer, so suppression matters only for a derived type
            // that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
