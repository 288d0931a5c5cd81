/*
 * Builds, once, the nineteen fixed special start-menu entries and keeps them in two static
 * collections. On its first call Get adds the same item objects, in the same order, to both
 * spe_mode_filter and spe_mode_setting. Each item reads its visible attribute before it is added.
 * Later calls find spe_mode_filter non-empty and return a collection without rebuilding, and
 * bFilter only picks which of the two is returned. Each entry's path, group, icon file and
 * PopMenuType decide how SpecialProgramsItem.Excute starts it and where it is grouped.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Threading;
using IWshRuntimeLibrary;

namespace StartMenuInfo
{
    /// <summary>
    /// GetIconIndex uses the member names, not their values. Each name becomes an icon file name
    /// under res/, so renaming a member changes the file looked up, and the spellings id_docment
    /// and id_pictrue are part of those names.
    /// </summary>
    public enum ICON_INDEX
    {
        id_user = 0,
        id_docment,
        id_pictrue,
        id_music,
        id_famliy,
        id_video,
        id_download,
        id_tv,
        id_game,
        id_faurate,
        id_recent,
        id_computer,
        id_network,
        id_connect,
        id_controlpane,
        id_printing,
        id_defalut,
        id_help,
        id_run
    }
    public class SpecialProgramsMode
    {

        // 特殊栏初始化
        public static ObservableCollection<ProgramsItem> spe_mode_filter = new ObservableCollection<ProgramsItem>();
        /// <summary>
        /// Both collections hold the same SpecialProgramsItem objects, so a change made to an item
        /// through one shows through the other. SpecialDefaultSetting.SetDefaultConfig walks
        /// spe_mode_filter.
        /// </summary>
        public static ObservableCollection<ProgramsItem> spe_mode_setting = new ObservableCollection<ProgramsItem>();

        public static ObservableCollection<ProgramsItem> Get(bool bFilter = true)
        {
            // A non-empty spe_mode_filter marks the lists as built, so the rest of the method runs
            // only on the call that first fills them.
            if (spe_mode_filter.Count != 0)
            {
                if (bFilter)
                    return spe_mode_filter;
                else
                {
                    return spe_mode_setting;
                }
            }

      

            #region 常用栏
            //---------- ==> 常用栏
            bool isShellExtension = false;
            // These are the defaults for every entry. Only the recent-items entry sets IsExtention
            // to true, and only the printing, default-programs and help entries override
            // PopMenuType.
            MenuType menuType = MenuType.NORMAL_MENU_TYPE;

            // The user entry alone takes its icon from the system through GetSystemIcon. Every
            // other entry uses a res/ file from GetIconIndex.
            String strIcon = CLIDelegate.MenuShell.GetSystemIcon(@"", 9);

            SpecialProgramsItem part_first_user = new SpecialProgramsItem
            {
                strPath = "::{59031a47-3f72-44a7-89c5-5595fe6b30ee}",
                strName = "USERNAME",
                strIconPath = strIcon,
                GroupName = "first",
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            // Each item reads its visible attribute right after construction and before it is
            // added to both lists, and the same three steps repeat for every entry below.
            part_first_user.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_user);
            spe_mode_setting.Add(part_first_user);

            // Paths that start with :: are passed unchanged to Process.Start by Excute, because
            // these entries are NORMAL_MENU_TYPE.
            SpecialProgramsItem part_first_documnet = new SpecialProgramsItem
            {
                strPath = "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}\\{7b0db17d-9cd2-4a93-9733-46cc89022e7c}",
                strName = "DOCLIB",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_docment),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };

            part_first_documnet.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_documnet);
            spe_mode_setting.Add(part_first_documnet);

            SpecialProgramsItem part_first_pictures = new SpecialProgramsItem
            {
                strPath = "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}\\{A990AE9F-A03B-4e80-94BC-9912D7504104}",
                strName = "PICTURE",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_pictrue),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_pictures.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_pictures);
            spe_mode_setting.Add(part_first_pictures);

            SpecialProgramsItem part_first_music = new SpecialProgramsItem
            {
                strPath = "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}\\{2112AB0A-C86A-4ffe-A368-0DE96E47012E}",
                strName = "MUSICL",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_music),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_music.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_music);
            spe_mode_setting.Add(part_first_music);

            SpecialProgramsItem part_first_family = new SpecialProgramsItem
            {
                strPath = "::{B4FB3F98-C1EA-428d-A78A-D1F5659CBA93}",
                strName = "FAMLIY",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_famliy),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_family.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_family);
            spe_mode_setting.Add(part_first_family);

            SpecialProgramsItem part_first_video = new SpecialProgramsItem
            {
                strPath = "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}\\{491E922F-5643-4af4-A7EB-4E7A138D8174}",
                strName = "VIDEO",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_video),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_video.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_video);
            spe_mode_setting.Add(part_first_video);

            SpecialProgramsItem part_first_download = new SpecialProgramsItem
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\" + "Downloads",
                strName = "DOWNLOADS",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_download),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_download.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_download);
            spe_mode_setting.Add(part_first_download);


            // GetTvPath derives a library file path from the common pictures folder.
            SpecialProgramsItem part_first_tv = new SpecialProgramsItem
            {
                strPath = GetTvPath(),
                strName = "TVLIB",
                GroupName = "first",
                strIconPath = GetIconIndex(ICON_INDEX.id_tv),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_first_tv.ReadVisibleAttribute();
            spe_mode_filter.Add(part_first_tv);
            spe_mode_setting.Add(part_first_tv);
            #endregion

            #region 功能栏
            //---------- ==> 功能栏
            SpecialProgramsItem part_second_game = new SpecialProgramsItem
            {
                strPath = "::{ED228FDF-9EA8-4870-83b1-96b02CFE0D52}",
                strName = "GAMES",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_game),
                IsExtention = isShellExtension,
                PopMenuType = menuType

            };
            part_second_game.ReadVisibleAttribute();
            spe_mode_filter.Add(part_second_game);
            spe_mode_setting.Add(part_second_game);

            SpecialProgramsItem part_second_fourite = new SpecialProgramsItem
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites),
                strName = "FAVORITIES",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_faurate),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_second_fourite.ReadVisibleAttribute();
            spe_mode_filter.Add(part_second_fourite);
            spe_mode_setting.Add(part_second_fourite);

            SpecialProgramsItem part_second_recent = new SpecialProgramsItem
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.Recent),
                strName = "RECENTUSE",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_recent),
                IsExtention = true,
                PopMenuType = menuType
            };
            // The only entry with IsExtention set to true.
            part_second_recent.ReadVisibleAttribute();
            spe_mode_filter.Add(part_second_recent);
            spe_mode_setting.Add(part_second_recent);
            #endregion

            #region 系统栏
            // ---------- ==> 系统栏


            SpecialProgramsItem part_third_computer = new SpecialProgramsItem
            {
                strPath = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}",
                strName = "COMPUTER",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_computer),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_third_computer.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_computer);
            spe_mode_setting.Add(part_third_computer);


            SpecialProgramsItem part_third_network = new SpecialProgramsItem
            {
                strPath = "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}",
                strName = "NETWORK",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_network),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_third_network.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_network);
            spe_mode_setting.Add(part_third_network);


            SpecialProgramsItem part_third_connect = new SpecialProgramsItem
            {
                strPath = "::{26EE0668-A00A-44D7-9371-BEB064C98683}\\0\\" + "::{7007ACC7-3202-11D1-AAD2-00805FC1270E}",
                strName = "CONNECT",
                GroupName = "second",
                strIconPath = GetIconIndex(ICON_INDEX.id_connect),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_third_connect.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_connect);
            spe_mode_setting.Add(part_third_connect);



            SpecialProgramsItem part_third_controller = new SpecialProgramsItem
            {
                strPath = "::{26EE0668-A00A-44D7-9371-BEB064C98683}\\0",
                strName = "CONTROLPANEL",
                GroupName = "third",
                strIconPath = GetIconIndex(ICON_INDEX.id_controlpane),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_third_controller.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_controller);
            spe_mode_setting.Add(part_third_controller);

            // For CONTROL_PANEL_TYPE items, strPath holds a name rather than a file path, and
            // Excute passes it to MenuShell.ExcuteControlPanelItem. The same holds for the
            // default-programs entry below.
            SpecialProgramsItem part_third_printing = new SpecialProgramsItem
            {
                strPath = "Microsoft.DevicesAndPrinters",
                strName = "PRINTING",
                GroupName = "third",
                strIconPath = GetIconIndex(ICON_INDEX.id_printing),
                IsExtention = isShellExtension,
                PopMenuType = MenuType.CONTROL_PANEL_TYPE
            };
            part_third_printing.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_printing);
            spe_mode_setting.Add(part_third_printing);


            SpecialProgramsItem part_third_defalut = new SpecialProgramsItem
            {
                strPath = "Microsoft.DefaultPrograms",
                strName = "DEFAULTITEM",
                GroupName = "third",
                strIconPath = GetIconIndex(ICON_INDEX.id_defalut),
                IsExtention = isShellExtension,
                PopMenuType = MenuType.CONTROL_PANEL_TYPE
            };
            part_third_defalut.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_defalut);
            spe_mode_setting.Add(part_third_defalut);

            // For EXECUTE_ARGUMENT, Excute passes strPath and ExeArgument to
            // MenuShell.ExcuteArgumentItem. ExeArgument is set only on this entry.
            SpecialProgramsItem part_third_help = new SpecialProgramsItem
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\HelpPane.exe",
                ExeArgument = "-Embedding",
                strName = "HELP",
                GroupName = "third",
                strIconPath = GetIconIndex(ICON_INDEX.id_help),
                IsExtention = isShellExtension,
                PopMenuType = MenuType.EXECUTE_ARGUMENT
            };
            part_third_help.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_help);
            spe_mode_setting.Add(part_third_help);

            // Uses a shell: prefix, unlike the bare :: paths above. As a NORMAL_MENU_TYPE item, it
            // goes to Process.Start as it stands.
            SpecialProgramsItem part_third_run = new SpecialProgramsItem
            {
                strPath = @"shell:::{2559a1f3-21d7-11d4-bdaf-00c04f60b9f0}",
                strName = "RUNCOMMAND",
                GroupName = "third",
                strIconPath = GetIconIndex(ICON_INDEX.id_run),
                IsExtention = isShellExtension,
                PopMenuType = menuType
            };
            part_third_run.ReadVisibleAttribute();
            spe_mode_filter.Add(part_third_run);
            spe_mode_setting.Add(part_third_run);

            #endregion

            // Reached only on the call that built the lists, and both branches return collections
            // holding identical items.
            if (bFilter)
                return spe_mode_filter;
            else
            {
                
                return spe_mode_setting;
            }
        }

     


        /// <summary>
        /// Drops the last path segment of the common pictures folder and appends the library file.
        /// Example: "C:\Users\Public\Pictures" gives
        /// "C:\Users\Public\Libraries\RecordedTV.library-ms".
        /// </summary>
        private static String GetTvPath()
        {
            String str = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
            int index = str.LastIndexOf("\\");
            str = str.Substring(0, index);
            str += "\\Libraries\\RecordedTV.library-ms";
            return str;
        }


        /// <summary>
        /// Maps a member to a relative icon path by its name. For example, ICON_INDEX.id_game gives
        /// "res/id_game.ico".
        /// </summary>
        private static String GetIconIndex(ICON_INDEX op)
        {

            String strValue = op.ToString();
            return @"res/" + strValue + ".ico";
        }

    }
}
