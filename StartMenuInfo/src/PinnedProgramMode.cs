/*
 * Lists the .lnk files in the current user's pinned Start menu folder as one shared observable
 * collection. Get rebuilds that collection in place from the folder. On its first successful call,
 * Get also starts a watcher. After that, creations and deletions of .lnk files are applied to the
 * same collection on the UI dispatcher. GetComparer lists the same folder into a separate new
 * collection, returning the shared one only if the folder is missing.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;
using System.Windows;
namespace StartMenuInfo
{
    public class PinnedProgramMode
    {

        /// <summary>
        /// Single instance returned by Get and edited by the watcher; it is cleared and refilled
        /// rather than replaced, so every holder of it sees the changes.
        /// </summary>
        static ObservableCollection<ProgramsItem> obs_list = new ObservableCollection<ProgramsItem>();
        static string m_path_1;
        /// <summary>
        /// Ensures only one watcher is started, however often Get is called.
        /// </summary>
        private static bool m_is_watching = false;


        /// <summary>
        /// Builds the folder path under the roaming application data folder and creates the folder
        /// if absent; both listing methods call it first.
        /// </summary>
        private static void Init()
        {
            m_path_1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            m_path_1 += "\\Microsoft\\Internet Explorer\\Quick Launch\\User Pinned\\StartMenu";

            if (Directory.Exists(m_path_1) == false)
            {
                Directory.CreateDirectory(m_path_1);
            }
        }
        /// <summary>
        /// nMax is fixed at -1 here, so every .lnk file is added to the new list.
        /// </summary>
        public static ObservableCollection<ProgramsItem> GetComparer()
        {
            int nMax = -1;
            Init();

            ObservableCollection<ProgramsItem> list = new ObservableCollection<ProgramsItem>();
            DirectoryInfo dir = new DirectoryInfo(m_path_1);
            if (Directory.Exists(m_path_1) == false)
                return obs_list;

            foreach (FileInfo fi in dir.GetFiles("*.lnk"))
            {
                PinnedProgramItem aItem = new PinnedProgramItem()
                {
                    strIcon = ProgramsItem.GetIcon(fi.FullName, false),
                    strName = Path.GetFileNameWithoutExtension(fi.Name),
                    strPath = fi.FullName,
                    bDir = false,
                };

                if (nMax == -1)
                {
                    list.Add(aItem);
                    continue;
                }
                else if (list.Count >= nMax)
                {
                    break;
                }
                obs_list.Add(aItem);
            }
            return list;
        }

        /// <summary>
        /// nMax of -1 means no limit; otherwise listing stops once nMax entries are in. Example:
        /// nMax 2 with five links adds the first two, and the third sees Count 2 and breaks.
        /// </summary>
        public static ObservableCollection<ProgramsItem> Get(int nMax = -1)
        {
            Init();
            if (obs_list != null)
            {
                obs_list.Clear();
            }

            DirectoryInfo dir = new DirectoryInfo(m_path_1);
            // Returning here skips starting the watcher, so a later call tries again.
            if (Directory.Exists(m_path_1) == false)
                return obs_list;

            foreach (FileInfo fi in dir.GetFiles("*.lnk"))
            {
                PinnedProgramItem aItem = new PinnedProgramItem()
                {
                    strIcon = ProgramsItem.GetIcon(fi.FullName, false),
                    strName = Path.GetFileNameWithoutExtension(fi.Name),
                    strPath = fi.FullName,
                    bDir = false,
                };

                if (nMax == -1)
                {
                    obs_list.Add(aItem);
                    continue;
                }
                else if (obs_list.Count >= nMax)
                {
                    break;
                }
                obs_list.Add(aItem);
            }

            if (m_is_watching == false)
            {
                StartWatchFolder();
                m_is_watching = true;
            }

            return obs_list;
        }

        /// <summary>
        /// Subscribes only to creations and deletions of .lnk files directly in the folder.
        /// </summary>
        private static void StartWatchFolder()
        {
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
            fileSystemWatcher.Path = m_path_1;
            fileSystemWatcher.Filter = "*.lnk";
            fileSystemWatcher.NotifyFilter = NotifyFilters.FileName;
            fileSystemWatcher.IncludeSubdirectories = false;

            fileSystemWatcher.Deleted += new FileSystemEventHandler(fileSystemWatcher_EventHandle);
            fileSystemWatcher.Created += new FileSystemEventHandler(fileSystemWatcher_EventHandle);

            fileSystemWatcher.EnableRaisingEvents = true;
        }

        static void fileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on a worker thread, so the collection is changed on the
            // dispatcher.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
              {
                  string sType = e.ChangeType.ToString();
                  if (sType == "Created")
                  {
                      // Skips a Created event for a path already listed, for example one that Get
                      // has just read from the folder; the comparison is case-sensitive.
                      for (int index = 0; index < obs_list.Count; index++)
                      {
                          if (obs_list[index].strPath == e.FullPath)
                          {
                              return;
                          }
                      }
                      PinnedProgramItem aItem = new PinnedProgramItem()
                      {
                          strIcon = ProgramsItem.GetIcon(e.FullPath, false),
                          strName = Path.GetFileNameWithoutExtension(e.Name),
                          strPath = e.FullPath,
                          bDir = false,
                      };
                      obs_list.Add(aItem);
                  }
                  else
                  {
                      // Only Created and Deleted are subscribed, so this branch handles deletion
                      // and removes the first entry with exactly that path.
                      for (int index = 0; index < obs_list.Count; index++)
                      {
                          if (obs_list[index].strPath == e.FullPath)
                          {
                              obs_list.Remove(obs_list[index]);
                              break;
                          }
                      }
                  }

              }));
        }
    }
}
