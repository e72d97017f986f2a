using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using MA.Utility;
using System.IO;

namespace MA
{
    public class FileSystemUtils
    {
        /// <summary>
        /// Native helper; success reports whether the query itself worked, separately from the
        /// returned answer.
        /// </summary>
        [DllImport("NativeUtility.dll", EntryPoint = "IsDeviceUSB")]
        static extern bool IsDeviceUSB(char DriveLetter, ref bool success);

        public static string GetVolumeName(string strRootPath, ref bool succeeded)
        {
            StringBuilder volumeName = new StringBuilder(256);
            StringBuilder fsName = new StringBuilder(256);
            int serialNumber = 0;
            int maxLen = 0;
            int flags = 0;

            // Buffer sizes of 256 must match the StringBuilder capacities above.
            bool ok = Kernel32Dll.GetVolumeInformation
                (strRootPath, volumeName, 256, ref serialNumber, ref maxLen, ref flags, fsName, 256);

            if (ok)
            {
                succeeded = true;
                return volumeName.ToString();
            }
            succeeded = false;
            return "";
        }

        /// <summary>
        /// inserendo un CD vuoto viene chiamato un MessageBox, e questo MessageBox fa 
        /// uscire la funzione chiamante; stesso problema per USB o Flash card vuote
        /// </summary>
        public static bool IsDriveReady(string rootPath)
        {
            // Only the success flag matters; the volume name is discarded.
            bool succeeded = false;
            GetVolumeName(rootPath , ref succeeded);

            return succeeded;
        }

        public static bool AnySystemDriveRemovable()
        {
            foreach (DriveInfo drive in GetAllDrives())
            {
                if (drive.DriveType == DriveType.Removable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// un drive è floppy se è di tipo Removable e contiene A:
        /// </summary>
        /// <returns></returns>
        public static bool IsDriveFloppy(DriveInfo drive)
        {
            // Any removable drive whose root contains "a:" counts as a floppy.
            return drive.DriveType == DriveType.Removable 
                && drive.RootDirectory.ToString().ToLower().Contains ("a:");
        }

        /// <summary>
        /// Il controllo dell'accessibilità del disco
        /// 
        /// <code>drive.IsReady</code>
        /// non funziona più con i Directory Handles
        /// In pratica continua a mostrare lo stesso risultato che aveva all'avvio del Programma
        /// Si suppone che una nuova istanza qualcosa di recentemente chiuso/aperto
        /// Ciò accade quando nel programma si sono aperte directory o file ad esempio chiamare
        /// <code>     
        /// Directory.GetFiles(drive);
        /// </code>
        /// Dunque è necessario utilizzare un controllo alternativo per essere sicuri che il Drive
        /// sia veramente accessibile
        /// 
        /// Abbiamo visto che nemmeno utilizzare qualcosa di simile per controllare che il drive sia accessibile
        /// <code>
        /// Directory.Exists(drive.RootDirectory.FullName)
        /// </code>
        /// non va bene; Exists fornisce risultati non affidabili
        /// 
        /// Per ora la soluzione è verificare che il drive sia sensato ossia abbia dimensione totale maggiore di 0
        /// in questo modo pare di essere in grado di identificare i Drives nuovi e fornire una risposta affidabile
        /// 
        /// </summary>
        public static bool IsDriveConsistent(DriveInfo drive)
        {
            // Suppresses the system error dialog for drives with no media while the checks below
            // run; the previous mode is restored on dispose.
            using (new AvoidFileSystemMessageBoxes())
            {
                // la Root directory deve essere accessibile
                if (!IsDriveReady(drive.RootDirectory.Name))
                    return false;

                // il drive deve essere pronto
                if (!drive.IsReady)
                    return false;

                // la Root directory deve essere accessibile
                if (!drive.RootDirectory.Exists)
                    return false;

                // A zero total size is treated as a drive without usable media.
                if (drive.TotalSize <= 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// tutti i drive
        /// </summary>
        public static DriveInfo[] GetAllDrives()
        {
            return DriveInfo.GetDrives(); 
        }
        
        /// <summary>
        /// tutti i drive installati correttamente e funzionanti sul PC
        /// razionalizzati con tanto di path
        /// </summary>
        public static List<string> GetSystemDrives (bool includeRemovable)
        {
            List<string> driveList = new List<string>();
            DriveInfo[] drives = GetAllDrives();

            foreach (DriveInfo drive in drives)
            {
                try
                {
                    // IOException from any of these checks, such as a drive ejected mid-scan, just
                    // skips that drive.
                    if (drive.DriveType == DriveType.Network) continue;
                    if (IsDriveFloppy(drive)) continue;
                    if (!IsDriveConsistent(drive))
                        continue;
                }
                catch (System.IO.IOException)
                {
                    continue;
                }

                bool removable = includeRemovable && drive.DriveType == DriveType.Removable;
                if (  removable 
                    || drive.DriveType == DriveType.Fixed )
                {
                    // When removables are excluded, fixed drives the native check reports as USB
                    // are dropped too; if the check fails, the drive is kept.
                    if (!includeRemovable)
                    {
                        bool succeeded = false;
                        bool result = IsDeviceUSB(drive.Name[0], ref succeeded);
                        if (succeeded)
                        {
                            if (result)
                            {
                                continue;
                            }
                        }
                    }

                    driveList.Add(drive.RootDirectory.FullName);
                }

            }

            return driveList;
        }


        /// <summary>
        /// controlla se un path è dentro una folder 
        /// assumendo che siano entrambi minuscoli
        /// </summary>
        public static bool IsPathInsideFolderAssumeAllLowercase(string path, string folder)
        {
            return path.StartsWith (folder);
        }

        /// <summary>
        /// controlla se un path è dentro una folder 
        /// </summary>
        public static bool IsPathInsideFolder(string path, string folder)
        {
            bool res= path.ToLower().StartsWith(folder.ToLower());

            if (res)
            {
                // A prefix match counts only on a separator boundary: "c:\data" is inside "c:\da"
                // only if it is followed by a separator, so "c:\database" is not.
                if (path.Length == folder.Length) 
                    return true;
                if (folder [folder.Length-1] == Paths.DirectorySeparator)
                    return true;
                if (path [folder.Length] == Paths.DirectorySeparator)
                    return true;
                else
                    return false ;

            }
            return false;
        }

        /// <summary>
        /// controlla se un path è dentro una folder o coincide con essa
        /// </summary>
        public static bool IsPathInsideFolderOrSame (string path, string folder)
        {
            string pl = path.ToLower ();
            string fl = folder.ToLower ();

            // As in IsPathInsideFolder, a prefix counts only on a separator boundary, so
            // "c:\database" does not match folder "c:\data".
            return pl.Equals(fl) || IsPathInsideFolder(pl, fl);
        }


        /// <summary>
        /// Ogni "\\" diventa "\" a parte la prima
        /// a finali
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string StandardizePath(string path)
        {
            while (true)
            {
                // A leading "\\" at index 0, as in a UNC prefix, stops the loop. Any other double
                // backslash is collapsed by Replace, which skips the first character so that a
                // leading pair is kept.
                int n = path.LastIndexOf("\\\\");

                if (n == -1 || n == 0)
                    break;

                path = path.Substring(0, 1) + path.Substring(1).Replace ("\\\\", "\\");
            }

            return path;
        }

        public static string StandardizePathToLower (string path)
        {
            return StandardizePath(path).ToLower ();
        }

        public static bool IsPathUNC(string path)
        {
            return path.StartsWith ("\\");
        }


        /// <summary>
        /// Use this class to disable error mode
        /// via a using clause in the critical code section
        /// </summary>
        class AvoidFileSystemMessageBoxes : IDisposable
        {
            int errorModeBack;
            public AvoidFileSystemMessageBoxes()
            {
                // The first call is only there to read the previous mode; the second combines it
                // with the flag so that other bits already set are kept.
                errorModeBack = MA.Utility.Kernel32Dll.SetErrorMode(
                    (int)MA.Utility.ErrorModeFlags.SEM_FAILCRITICALERRORS);
                MA.Utility.Kernel32Dll.SetErrorMode(
                     errorModeBack | (int)MA.Utility.ErrorModeFlags.SEM_FAILCRITICALERRORS
                    );
            }
            public void Dispose()
            {
                MA.Utility.Kernel32Dll.SetErrorMode(errorModeBack);
            }
        }

    }
}
