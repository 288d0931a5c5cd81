/*
 * A pinned Start menu entry backed by a .lnk file. Its context menu offers removal, which deletes
 * that file and then rebuilds the pinned and recent program lists.
 */
using CLIDelegate;
using System.IO;
using System.Windows;

namespace StartMenuInfo
{
    public class PinnedProgramItem : ProgramsItem
    {
        /// <summary>
        /// Returns true whether or not the file existed, so a shortcut that is already gone counts
        /// as removed.
        /// </summary>
        public override bool DeleteItemFromList()
        {
            if (File.Exists(strPath))
            {
                File.Delete(strPath);
                return true;
            }
            return true;
        }

        public override bool IsHaveJumplist(string str)
        {
            return JumpListMode.IsHaveJumplist(str);
        }

        /// <summary>
        /// Both commands act the same way; PinnedProgramMode.Get rebuilds the pinned list from the
        /// folder after the file is deleted.
        /// </summary>
        private void BtnMenuMsg(string str)
        {
            if (str == "deletefromlist" || str == "unpintostartmenu")
            {
                DeleteItemFromList();
                PinnedProgramMode.Get();
                RecentProgramsMode.GetEx();
            }
        }

        public override void PopContextMenu(int handle)
        {
            // Menu captions are looked up by key in the LanguageDir table.
            string str1 = ZwTranslator.LanguageMode.LanguageDir["JMPDELETEFROMLIST"].ToString();
            string str2 = ZwTranslator.LanguageMode.LanguageDir["UNPINTOSTARTMENU"].ToString();
            MenuShell.PopMenuByType(strPath, str1, "", str2, handle, BtnMenuMsg);

        }


        /// <summary>
        /// Routed-event wrappers that forward to the base class actions.
        /// </summary>
        private void OpenItemUi(object sender, RoutedEventArgs e)
        {
            OpenItem();
        }

        private void RunAsAdministratorUi(object sender, RoutedEventArgs e)
        {
            RunAsAdministrator();
        }

        private void LockToTaskBarUi(object sender, RoutedEventArgs e)
        {
            LockToTaskBar();
        }

        private void UnLockFromStartMenuUi(object sender, RoutedEventArgs e)
        {
            UnLockFromStartMenu();
        }

        private void DeleteItemFromListUi(object sender, RoutedEventArgs e)
        {
            DeleteItemFromList();
        }

        private void ShowPropertyUi(object sender, RoutedEventArgs e)
        {
            ShowProperty(strPath);
        }

    }
}
