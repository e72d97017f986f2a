using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace MA
{
    /// <summary>
    /// Filters candidate files for the backup. The exclude maps are static, so all instances share
    /// them, and SetupExcludedFolders must run before IsToBackup gives meaningful results.
    /// </summary>
    public class FilesToBackupSelectionPolicy
    {
        static string[] PathEndsWithExclude = new string[0];
        /// <summary>
        /// Matched with Contains on the lowercased path, so a hit anywhere in the path excludes the
        /// file, even in a folder name such as "thumbs.db.old".
        /// </summary>
        static string[] PathContainsExclude = new string[] { "thumbs.db", "pagefile.sys", "hiberfile.sys", "hiberfil.sys"  }; 

        #region exclude folders

        private static BackupFoldersMap FixedExcludeFolders = new BackupFoldersMap();
        /// <summary>
        /// Rebuilt by SetupExcludedFolders as the fixed entries followed by the user-configured
        /// exclusions.
        /// </summary>
        public static BackupFoldersMap ExcludeFolders_Working = new BackupFoldersMap();
        
        /// <summary>
        /// Returns false for an empty map, so nothing is treated as inside it.
        /// </summary>
        static bool MatchPath(BackupFoldersMap dirs, string path)
        {
            foreach (string s in dirs)
            {
                if (FileSystemUtils.IsPathInsideFolder(path, s))
                {
                    return true;
                }
            }
            return false;
        }
  
        // Note that the construct should be "<drive>:\recycled" for filesystem drives
        // or "<drive>:\recycler" for removable drives
        // in both cases we must check for the Hidden/System attributes in order to
        // make sure the folder is the actual recycle bin
        private static bool CheckRecycleBinPath(string folderPath)
        {
            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(folderPath);
            return ((d.Attributes & System.IO.FileAttributes.Hidden) != 0) &&
                   ((d.Attributes & System.IO.FileAttributes.System) != 0);
        }
       
        private static void AddExludeFolder(string s)
        {
            FixedExcludeFolders.Add(FileSystemUtils.StandardizePath(s));
        }

        /// <summary>
        /// Prepares the default set of folders to backup;
        /// it is presented to the user in the preferences
        /// dialog edit box.
        /// The core of the backup code makes use of this
        /// configuration internally
        /// </summary>
        public static void ConfigureEntireSystemBackupFolders()
        {
            BackupFoldersMap basedirs = new BackupFoldersMap();
            // Whole drives become the default selection, and removable drives are included only
            // when the configuration enables them.
            string[] drives = FileSystemUtils.GetSystemDrives(Configuration.Instance.BackupRemovableDevices).ToArray();
            foreach (string drive in drives)
            {
                basedirs.Add(FileSystemUtils.StandardizePath(drive));
            }
            Configuration.Instance.FoldersToBackup = basedirs;
        }

        /// <summary>
        /// Prepares the default set of folders to exclude from the backup job.
        /// Folders obtained this way will be presented to the user in the settings
        /// and will be applied by the backup code
        /// </summary>
        public static void SetupExcludedFolders()
        {
            // Cleared first so repeated calls do not pile up duplicate entries.
            FixedExcludeFolders.Clear();

            AddExludeFolder(Configuration.UserDataFolder);
            AddExludeFolder(System.IO.Path.GetTempPath());
     
            //Exclude Windows\system32\config
            string windowsDir = Environment.GetEnvironmentVariable("SystemRoot") +
                                MA.Utility.Paths.DirectorySeparator + "system32" +
                                MA.Utility.Paths.DirectorySeparator + "config";
            if (windowsDir.Length > 0)
            {
                AddExludeFolder(windowsDir);
            }

            if (BuildConfiguration.InternalBuild)
            {
                AddExludeFolder("C:\\Devel");
                AddExludeFolder("D:\\Devel");
            }

            //Exclude applications local cache
            string cachePath = System.Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            if (cachePath.Length > 0)
            {
                AddExludeFolder(cachePath);
            }

            //Exclude system volume additional folders and recycle bins
            string[] systemDrives = FileSystemUtils.GetSystemDrives(true).ToArray();
            foreach (string drive in systemDrives)
            {
                string drivePath = drive.TrimEnd(MA.Utility.Paths.DirectorySeparator) + MA.Utility.Paths.DirectorySeparator;

                AddExludeFolder(drivePath + "System Volume Information");

                // A candidate is excluded only when the folder carries both the Hidden and the
                // System attributes, so an ordinary folder with one of these names is still backed
                // up.
                string[] possibleRecycleBinPaths = new string[] {"$recycle.bin","recycled", "recycler"};
                foreach(string recycleBinName in possibleRecycleBinPaths)
                {
                    string recycleBinPath = drivePath + recycleBinName;
                    if (CheckRecycleBinPath(recycleBinPath))
                    {
                        AddExludeFolder(recycleBinPath);
                    }
                }
            }

            //add now the fixed and varying exclude paths and intitialize the ExcludeFolders_Working
            ExcludeFolders_Working.Clear();
            ExcludeFolders_Working.AddRange(FixedExcludeFolders);

            ExcludeFolders_Working.AddRange(Configuration.Instance.ExcludeFolders);
        }
        #endregion

        /// <summary>
        /// Returns true if the specified path belongs to an existing folder that matches one of the folder provided in the two lists
        /// either starting with the the folder as a prefix or being a child of one of the folders
        /// Note that paths in either list may contain pattern that should be resolved
        /// Folder may or may not end with terminating separator.
        /// </summary>
        public static bool FolderUnderThisIsConsidered(BackupFoldersMap foldersToBackup, BackupFoldersMap foldersToExclude, string folderPath)
        {

            // True when any folder to back up or to exclude lies below folderPath, so the caller
            // knows the folder holds something relevant even when the folder itself is not
            // selected.
            MA.Model.PathNode pToCheck = MA.Model.PathCompositeManager.ConstructPath(folderPath);
            foreach (string s in foldersToBackup)
            {
                MA.Model.PathNode p = MA.Model.PathCompositeManager.ConstructPath(s);
                if (MA.Model.PathCompositeManager.IsFolderBelow(p, pToCheck) > 0)
                {
                    return true;
                }
            }

            foreach (string s in foldersToExclude)
            {
                MA.Model.PathNode p = MA.Model.PathCompositeManager.ConstructPath(s);
                if (MA.Model.PathCompositeManager.IsFolderBelow(p, pToCheck) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if the provided path is inside a folder to backup or below the user folder to backup.
        /// Folders in the foldersToBackup and foldersToExclude lists may contain patterns that need to be resolved
        /// Folder may or may not end with terminating separator.
        /// </summary>
        public static bool IsFolderToBackupOrAnyBelow(BackupFoldersMap foldersToBackup, BackupFoldersMap foldersToExclude, string folderPath)
        {
            // A folder selected directly, or through an ancestor, answers true without scanning
            // its descendants.
            if (IsFolderToBackup(foldersToBackup, foldersToExclude, folderPath))
            {
                return true;
            }

            MA.Model.PathNode pToCheck = MA.Model.PathCompositeManager.ConstructPath(folderPath);
            foreach (string s in foldersToBackup)
            {
                MA.Model.PathNode p = MA.Model.PathCompositeManager.ConstructPath(s);
                if (MA.Model.PathCompositeManager.IsFolderBelow(p, pToCheck) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// Returns true if a folder is within the backup folders and (at least one of the items
        /// to backup is the folder or one of its subfolders)
        public static bool IsFolderToBackup(BackupFoldersMap foldersToBackup, BackupFoldersMap foldersToExclude, string path)
        {
            // -1 means no entry matched. Otherwise the smallest index returned by IsFolderBelow is
            // kept for each list.
            int excluIdx = -1;
            int tobackIdx = -1;

            MA.Model.PathNode pToCheck = MA.Model.PathCompositeManager.ConstructPath(path);

            //Check to find the minimum index given exclude list
            foreach (string s in foldersToExclude)
            {
                MA.Model.PathNode p = MA.Model.PathCompositeManager.ConstructPath(s);
                int idx = MA.Model.PathCompositeManager.IsFolderBelow(pToCheck, p);
                if (idx != -1)
                {
                    if (excluIdx == -1)
                    {
                        excluIdx = idx;
                    }
                    else
                    {
                        excluIdx = Math.Min(excluIdx, idx);
                    }
                }
            }

            //Check to find the minimum index given tobackup list
            foreach (string s in foldersToBackup)
            {
                MA.Model.PathNode p = MA.Model.PathCompositeManager.ConstructPath(s);
                // An exact match with a folder to back up returns true at once, whatever the
                // exclude list found.
                if (MA.Model.PathCompositeManager.PathsAreEqual(p, pToCheck))
                {
                    return true;
                }
                int idx = MA.Model.PathCompositeManager.IsFolderBelow(pToCheck, p);
                if (idx != -1)
                {
                    if (tobackIdx == -1)
                    {
                        tobackIdx = idx;
                    }
                    else
                    {
                        tobackIdx = Math.Min(tobackIdx, idx);
                    }
                }
            }
            // Without any matching backup entry, the exclusions are irrelevant.
            if (tobackIdx == -1)
            {
                //All folders to backup are after the pToCheck
                return false;
            }
            if (excluIdx == -1)
            {
                //No exclusions, and the file is to be backed up
                return true;
            }

            //If in the index list positions we find before the exclusion then 
            //we have to backup
            return tobackIdx <= excluIdx;
        }

        /// <summary>
        /// Takes an absolute filename and then apply the filtering selection depending on folder to exclude
        /// and max file size.
        /// </summary>
        /// <param name="fn"></param>
        /// <returns></returns>
        public bool IsToBackup(string fn)
        {
            string FilenameLowercase = FileSystemUtils.StandardizePathToLower(fn);
            /* This function is a hot spot because has to take care also
                * of checking the files comparing their directory with folders to excude
                */
            try
            {
                BackupFoldersMap foldersToBackup = MA.Configuration.Instance.FoldersToBackup;

                // UNC paths are rejected before GetPathRoot and DriveInfo, which are only meant
                // for lettered drive roots here.
                if (FileSystemUtils.IsPathUNC(fn))
                {
                    return false;
                }
                string root = System.IO.Path.GetPathRoot(fn);
                System.IO.DriveInfo di = new System.IO.DriveInfo(root);
                if (di.DriveType == System.IO.DriveType.Network)
                {
                    return false;
                }
                // Drives whose type cannot be determined are skipped rather than risk reading from
                // them.
                if (di.DriveType == System.IO.DriveType.Unknown)
                {
                    return false;
                }

                System.IO.FileInfo fi = new System.IO.FileInfo(fn);

                // The exclude check uses the lowercased path, while the selection check below uses
                // the directory name exactly as given.
                if (FileIsInExludeFolders(FilenameLowercase)) return false;
                if (fi.Extension.ToLower() == ".tmp") return false;
                // A file is only considered when its directory lies inside one of the configured
                // folders to back up.
                if (!MatchPath(foldersToBackup, fi.DirectoryName)) return false;//references to foldersToBackup implicitly

                foreach (string excludedEnding in PathEndsWithExclude)
                    if (FilenameLowercase.EndsWith(excludedEnding))
                    {
                        return false;
                    }

                foreach (string excludedPart in PathContainsExclude)
                    if (FilenameLowercase.Contains(excludedPart))
                    {
                        return false;
                    }

                if (fn.Contains("Temporary Internet Files"))
                {
                    return false;
                }
                
                if (fn.Contains("Documents and Settings") && fn.Contains("\\Cookies\\"))
                {
                    return false;
                }

                #region filter for microsoft office tmp files and open docs
                // These patterns are case-sensitive and match in the file name alone, not in its
                // folders. For example, "WRL0001.doc" matches "WR.*?\.doc" and "C:\WRk\a.docx"
                // does not.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("WR.*?\\.doc");
                if (r.IsMatch(fi.Name)) return false;
                r = new System.Text.RegularExpressions.Regex("WR.*?\\.tmp");
                if (r.IsMatch(fi.Name)) return false;
                r = new System.Text.RegularExpressions.Regex("~\\$.*?\\.doc");
                if (r.IsMatch(fi.Name)) return false;
                #endregion

                //Check against backup space file limit
                long filelimit = Configuration.Instance.GetFileLimit();
                // A limit of zero or less disables the size check.
                if (filelimit > 0)
                {
                    // fi.Length throws FileNotFoundException when the file has disappeared since
                    // it was listed, and the catch below turns that into false.
                    if (fi.Length > filelimit) return false;
                }

                return true;
            }

            catch (System.IO.FileNotFoundException fnfe)
            {
                Logger.Instance.log("File not found while deciding if file is to backup: " + fnfe.ToString());
                return false;
            }
            catch (System.UnauthorizedAccessException uae)
            {
                Logger.Instance.log("UnauthorizedAccessException while deciding if file is to backup: " + uae.ToString());
                return false;
            }
        }

        private bool FileIsInExludeFolders(string filenameLowercase)
        {
            return MatchPath(FilesToBackupSelectionPolicy.ExcludeFolders_Working,
                    filenameLowercase);
        }
    }
}
