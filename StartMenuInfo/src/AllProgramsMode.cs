/*
 * Keeps one shared observable list of the Start menu programs, merged from the all-users and the
 * current-user Programs folders. The static initializer returns an empty collection at once and
 * starts a task. That task resolves both folders and scans them. It then starts one watcher per
 * folder on the UI dispatcher. The scan puts visible files first and folders after, each group
 * sorted by name. Later watcher events insert, remove or re-insert single entries at the position
 * that keeps that layout, and every such change is marshaled onto Application.Current's dispatcher
 * before _mode is touched.
 */
using CLIDelegate;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace StartMenuInfo
{
    public class AllProgramsMode
    {
        /// <summary>
        /// Paths of the all-users and current-user Programs folders; set by Init on the background
        /// task and read by GetDirInfo and task_Completed.
        /// </summary>
        static string m_path_1;
        static string m_path_2;
        /// <summary>
        /// Shared list handed out by Get; it starts empty and is filled asynchronously, so a caller
        /// sees its contents arrive through change notifications rather than at first read.
        /// </summary>
        public static ObservableCollection<AllProgramsItem> _mode = NEW();
        public static string strEmptyName;
        /// <summary>
        /// Returns the empty collection immediately. The task runs Init, then GetDirInfo, whose
        /// dispatcher Invoke blocks until the initial items are added. Only then does it start the
        /// watchers, so watcher events are applied on top of the finished initial list.
        /// </summary>
        static ObservableCollection<AllProgramsItem> NEW()
        {
            ObservableCollection<AllProgramsItem> cret = new ObservableCollection<AllProgramsItem>();

            Task task = new Task(() =>
            {
                Init();
                GetDirInfo();

                Application.Current.Dispatcher.Invoke((System.Action)(() =>
                {
                    task_Completed(null, null);
                }));
            });
            task.Start();

            return cret;
        }

        public static void SetEmptyName(string strName)
        {
            strEmptyName = strName;
        }

        /// <summary>
        /// Both folders are created if absent, so the paths later given to FileSystemWatcher exist.
        /// </summary>
        private static void Init()
        {
            m_path_1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms);

            if (Directory.Exists(m_path_1) == false)
            {
                Directory.CreateDirectory(m_path_1);
            }

            m_path_2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
            if (Directory.Exists(m_path_2) == false)
            {
                Directory.CreateDirectory(m_path_2);
            }


        }

        /// <summary>
        /// Removes the first entry whose path equals sPath ignoring case; if none matches, the list
        /// is unchanged.
        /// </summary>
        private static void DelFileFromMode(string sPath)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                int index = 0;
                foreach (AllProgramsItem i in _mode)
                {
                    if ((string.Compare(i.strPath, sPath, true) == 0))
                    {

                        // Breaking right after RemoveAt is required: continuing a foreach over a
                        // modified ObservableCollection would throw.
                        _mode.RemoveAt(index);
                        break;
                    }
                    index++;
                }
            }));
        }

        /// <summary>
        /// A rename is handled as remove plus add, so the entry moves to the position matching its
        /// new name and gets a freshly looked-up icon.
        /// </summary>
        private static void RenameFileFormMode(string oldPath, string strNewName, string strNewPath, bool bDir)
        {
            DelFileFromMode(oldPath);

            AllProgramsItem nItem = new AllProgramsItem()
            {
                strPath = strNewPath,
                strIcon = ProgramsItem.GetIcon(strNewPath, bDir),
                bDir = bDir,
                strName = strNewName
            };

            AddFile2Mode(nItem);
        }

        /// <summary>
        /// Inserts item so the list stays files first, then folders, each ascending by
        /// string.Compare. A folder is compared only with folders and goes before the first larger
        /// name, else to the end. A file goes before the first larger file name, or at the first
        /// folder it meets. Example with [file "Beta", file "Zeta", folder "Games"]: file "Gamma"
        /// goes to index 1, file "Zulu" to index 2 ahead of "Games", and folder "Apps" to index 2.
        /// </summary>
        private static void AddFile2Mode(AllProgramsItem item)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                int index = 0;
                bool bInserted = false;
                if (item.bDir)
                {
                    foreach (AllProgramsItem i in _mode)
                    {
                        if (i.bDir)
                        {
                            if (string.Compare(item.strName, i.strName) < 0)
                            {
                                _mode.Insert(index, item);
                                bInserted = true;
                                break;
                            }
                        }
                        index++;
                    }
                }
                else
                {
                    foreach (AllProgramsItem i in _mode)
                    {
                        if (i.bDir == false)
                        {
                            if (string.Compare(item.strName, i.strName) < 0)
                            {
                                _mode.Insert(index, item);
                                bInserted = true;
                                break;
                            }
                        }
                        else
                        {
                            _mode.Insert(index, item);
                            bInserted = true;
                            break;
                        }
                        index++;
                    }
                }

                // Reached when no larger name was found and, for a file, no folder either; an
                // empty list always ends here.
                if (!bInserted)
                {
                    _mode.Add(item);
                }

            }));

        }

        /// <summary>
        /// Handles Created and Deleted for both watched folders; e.Name is a bare name because
        /// subfolders are not watched.
        /// </summary>
        static void fileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            string strEvent = e.ChangeType.ToString();
            string strPath = e.FullPath;
            string strName = e.Name;
            if (strEvent == "Created")
            {
                // Folders keep their full name as label while files drop the extension, matching
                // how GetDirInfo labels them.
                if (Directory.Exists(strPath))
                {
                    AllProgramsItem nItem = new AllProgramsItem()
                    {
                        strPath = e.FullPath,
                        strIcon = ProgramsItem.GetIcon(e.FullPath, true),
                        bDir = true,
                        strName = e.Name
                    };

                    AddFile2Mode(nItem);
                }
                else
                {
                    AllProgramsItem rItem = new AllProgramsItem()
                    {
                        strPath = e.FullPath,
                        strIcon = ProgramsItem.GetIcon(e.FullPath, false),
                        bDir = false,
                        strName = Path.GetFileNameWithoutExtension(e.Name),
                    };
                    AddFile2Mode(rItem);
                }
            }
            else if (strEvent == "Deleted")
            {
                // A deleted path can no longer be tested as file or folder, so removal goes by
                // path alone.
                DelFileFromMode(e.FullPath);
            }
        }

        /// <summary>
        /// Directory.Exists on the new path decides whether the renamed entry is labeled with or
        /// without its extension.
        /// </summary>
        static void fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (Directory.Exists(e.FullPath))
            {
                RenameFileFormMode(e.OldFullPath, e.Name, e.FullPath, true);
            }
            else
            {
                RenameFileFormMode(e.OldFullPath, Path.GetFileNameWithoutExtension(e.Name), e.FullPath, false);
            }
        }

        /// <summary>
        /// Starts watching both folders; NEW's task calls it through the dispatcher after the
        /// initial scan has been applied.
        /// </summary>
        public static void task_Completed(object sender, System.EventArgs e)
        {
            WatcherDir(m_path_1);
            WatcherDir(m_path_2);
        }

        /// <summary>
        /// Only name changes of direct children are reported (create, delete, rename). Attribute or
        /// content changes raise nothing here.
        /// </summary>
        static void WatcherDir(string sPath)
        {
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
            fileSystemWatcher.Path = sPath;
            fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
            fileSystemWatcher.IncludeSubdirectories = false;

            fileSystemWatcher.Created += new FileSystemEventHandler(fileSystemWatcher_EventHandle);
            fileSystemWatcher.Deleted += new FileSystemEventHandler(fileSystemWatcher_EventHandle);
            fileSystemWatcher.Renamed += new RenamedEventHandler(fileSystemWatcher_Renamed);

            fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Returns the shared _mode collection itself, not a copy.
        /// </summary>
        public static ObservableCollection<AllProgramsItem> Get(int nMax = -1)
        {
            return _mode;
        }

        /// <summary>
        /// Appends at the end, without sorting and without going through the dispatcher. The label
        /// drops everything after the last dot even for folders, so a folder "My.Tools" is labeled
        /// "My".
        /// </summary>
        public static void AddFolderEntry(string str, bool bDir)
        {
            AllProgramsItem aItem = new AllProgramsItem()
            {
                strPath = str,
                strIcon = ProgramsItem.GetIcon(str, bDir),
                bDir = bDir,
                strName = System.IO.Path.GetFileNameWithoutExtension(str)
            };
            _mode.Add(aItem);
        }

        /// <summary>
        /// Builds the initial list off the UI thread. Visible files of both folders are sorted by
        /// name, then visible folders of both folders are sorted by name, and both groups are
        /// appended to _mode in one dispatcher call. Entries from the two folders are not merged by
        /// name, so a name present in both appears twice.
        /// </summary>
        static void GetDirInfo()
        {
            DirectoryInfo dir1 = new DirectoryInfo(m_path_1);
            DirectoryInfo dir2 = new DirectoryInfo(m_path_2);
            ObservableCollection<AllProgramsItem> File_mode = new ObservableCollection<AllProgramsItem>();
            // Init has just created both folders, so this only returns if one disappeared in
            // between; _mode then stays empty.
            if (Directory.Exists(m_path_1) == false || Directory.Exists(m_path_2) == false)
            {
                return;
            }
            foreach (FileInfo fi in dir1.GetFiles())
            {
                // Hidden test: if the attribute text, e.g. "Hidden, System", contains "Hidden",
                // removing it shortens the string and the entry is skipped; "Archive" keeps its
                // length and passes.
                string sA = fi.Attributes.ToString().Replace("Hidden", "");

                if (fi.Attributes.ToString().Length == sA.Length)
                {
                    AllProgramsItem f_item = new AllProgramsItem()
                    {
                        strPath = fi.FullName,
                        strIcon = ProgramsItem.GetIcon(fi.FullName, false),
                        bDir = false,
                        strName = Path.GetFileNameWithoutExtension(fi.Name)
                    };
                    // Case-insensitive name filter; a file desktop.ini, for example, yields the
                    // name "desktop" and is dropped.
                    if (string.Compare(f_item.strName, "Desktop", true) != 0)
                    {
                        File_mode.Add(f_item);
                    }

                }
            }
            foreach (FileInfo fi in dir2.GetFiles())
            {
                string sA = fi.Attributes.ToString().Replace("Hidden", "");

                if (fi.Attributes.ToString().Length == sA.Length)
                {
                    AllProgramsItem f_item = new AllProgramsItem()
                    {
                        strPath = fi.FullName,
                        strIcon = ProgramsItem.GetIcon(fi.FullName, false),
                        bDir = false,
                        strName = Path.GetFileNameWithoutExtension(fi.Name)
                    };
                    if (string.Compare(f_item.strName, "Desktop", true) != 0)
                    {
                        File_mode.Add(f_item);
                    }

                }
            }

            // OrderBy is stable, so equal names keep all-users-before-current-user order.
            File_mode = new ObservableCollection<AllProgramsItem>(File_mode.OrderBy(p => p.strName));


            ObservableCollection<AllProgramsItem> tempMode = new ObservableCollection<AllProgramsItem>();

            foreach (DirectoryInfo fi in dir1.GetDirectories())
            {
                string sA = fi.Attributes.ToString().Replace("Hidden", "");

                if (fi.Attributes.ToString().Length == sA.Length)
                {
                    AllProgramsItem f_item = new AllProgramsItem()
                    {
                        strPath = fi.FullName,
                        strIcon = ProgramsItem.GetIcon(fi.FullName, true),
                        bDir = true,
                        strName = fi.Name
                    };
                    tempMode.Add(f_item);
                }
            }
            foreach (DirectoryInfo fi in dir2.GetDirectories())
            {
                string sA = fi.Attributes.ToString().Replace("Hidden", "");

                if (fi.Attributes.ToString().Length == sA.Length)
                {
                    AllProgramsItem f_item = new AllProgramsItem()
                    {
                        strPath = fi.FullName,
                        strIcon = ProgramsItem.GetIcon(fi.FullName, true),
                        bDir = true,
                        strName = fi.Name
                    };
                    tempMode.Add(f_item);
                }
            }
            tempMode = new ObservableCollection<AllProgramsItem>(tempMode.OrderBy(p => p.strName));


            // Files are added before folders, the layout AddFile2Mode relies on when inserting
            // later.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                foreach (AllProgramsItem f in File_mode)
                {
                    _mode.Add(f);
                }

                foreach (AllProgramsItem f in tempMode)
                {
                    _mode.Add(f);
                }

            }));
        }

        /// <summary>
        /// Each entry that EnumFloder reports for strPath is passed to AddFolderEntry and appended
        /// unsorted.
        /// </summary>
        public static void ComGetDirInfo(string strPath)
        {
            MenuShell shell = new MenuShell();
            shell.EnumFloder(strPath, AddFolderEntry);
        }
    }
}
