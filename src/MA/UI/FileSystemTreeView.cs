/*
 * Builds a checkbox tree of the computer's drives and folders from a pair of include and exclude
 * folder maps, and reads the check state back into those maps. Populate puts a computer node over
 * every drive that GetSystemDrives returns and expands only the drives and folders under which the
 * selection policy sees selections. BeforeExpand loads one further level on demand. The populating
 * flag mutes AfterCheck while code sets Checked, and manualChecking mutes it during a cascade;
 * after a user click, Acquire rebuilds both maps from the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MA.Utility;

namespace MA.UI
{
    class FileSystemTreeView

    {
        /// <summary>
        /// Has only a setter, and Populate and Acquire use it without a null check, so it must be
        /// assigned first.
        /// </summary>
        private TreeView treeView;
        public TreeView TreeView
        {
            set
            {
                treeView = value;
            }
        }

        /// <summary>
        /// True while code rather than the user sets Checked; AfterCheck returns early then.
        /// </summary>
        private bool populating = false;
        private bool manualChecking = false;

        /// <summary>
        /// Populate stores the caller's own map objects here, so the Clear calls in Acquire empty
        /// those same objects.
        /// </summary>
        BackupFoldersMap foldersToBackup = new BackupFoldersMap();
        BackupFoldersMap foldersToExclude = new BackupFoldersMap();

        /// <summary>
        /// ricorsivamente scorre i nodi dell'albero contrassegnati come Checked o non
        /// e aggiunge a foldersToBackup o foldersToExclude a seconda che siano Checked o meno
        /// </summary>
        private void AcquireNode(TreeNode node)
        {
            // query standardpath
            string path = FileSystemUtils.StandardizePathToLower (node.Name);
            // The lowercase form is used for policy lookups, and the case-kept form is what gets
            // stored.
            string path_nocase = FileSystemUtils.StandardizePath(node.Name);

            // The maps fill parent first, so the policy test already sees the entries added for
            // ancestors in this same pass.
            if (node.Checked)
            {
                // se non ancora aggiunto
                if (!IsFolderToBackup(path))
                {
                    //    aggiungi a foldersToBackup
                    foldersToBackup.Add(path_nocase);
                }
            }
            else
            {
                // se spuntato in precedenza, rimuovi la spunta 
                if (IsFolderToBackup(path))
                {
                    //    aggiungi a foldersToExclude
                    foldersToExclude.Add (path_nocase);
                }
            }

            // processa tutti i nodi figlio
            foreach (TreeNode curr_node in node.Nodes)
            {
                AcquireNode(curr_node);
            }
        }

        /// <summary>
        /// ricorsivamente scorre i nodi dell'albero contrassegnati come Checked o non
        /// e aggiunge a foldersToBackup o foldersToExclude a seconda che siano Checked o meno
        /// </summary>
        private void Acquire()
        {
            // Clearing first keeps unchecked folders from surviving, and the walk starts below the
            // computer node, whose own check is never stored.
            foldersToBackup.Clear ();
            foldersToExclude.Clear ();

            foreach (TreeNode node in treeView.Nodes[0].Nodes)
                AcquireNode(node);
        }

        /// <summary>
        /// The ref parameters receive the instance's own map objects, not copies, so later Acquire
        /// calls change what the caller holds.
        /// </summary>
        public  void AcquireCustomFolders(ref BackupFoldersMap foldersToBackup, ref BackupFoldersMap foldersToExclude)
        {
            Acquire ();
            foldersToBackup = this.foldersToBackup;
            foldersToExclude = this.foldersToExclude;
        }

        private bool FolderUnderThisIsConsidered(string folderPath)
        {
            return FilesToBackupSelectionPolicy.FolderUnderThisIsConsidered(foldersToBackup, foldersToExclude, folderPath);
        }

        private bool IsFolderToBackup(string path)
        {
            return FilesToBackupSelectionPolicy.IsFolderToBackup (foldersToBackup, foldersToExclude, path);
        }

        // root_dir è la radice
        private TreeNode ExpandDirectory(TreeNode root_dir)
        {
            // The flag is restored in finally, so nested and recursive calls leave it as the
            // outermost caller set it.
            bool oldpopulating = populating;
            try
            {

                populating = true;

                // root in Checked o meno a seconda che sia nella lista di Checked o meno
                root_dir.Checked = IsFolderToBackup(root_dir.Name);

                // An unreadable or vanished folder yields no children instead of an exception.
                string[] folders = GetDirectoriesSafe(root_dir.Name);

                // creo i nodi di tutti i figli
                foreach (string folder in folders)
                {
                    // voglio i figli
                    TreeNode curr_node = CreateDirNode(folder);
                    root_dir.Nodes.Add(curr_node);

                    // Folders with selections below them are expanded at once so their checks
                    // show; the others get only a check state and are filled later by
                    // BeforeExpand.
                    if (FolderUnderThisIsConsidered(folder))
                    {
                        ExpandDirectory(curr_node);
                        root_dir.Expand();
                        curr_node.Expand();
                    }
                    else
                    {
                        bool oldpopulating2 = populating;
                        populating = true;
                        curr_node.Checked = IsFolderToBackup(folder);
                        populating = oldpopulating2;
                    }
                }

                return root_dir;
            }
            finally
            {
                populating = oldpopulating;
            }
        }

        private TreeNode CreateDirNode(string dir, int imagelistId, bool isDisk)
        {
            TreeNode dir_node = new TreeNode();
            if (isDisk)
            {

                // For a drive root such as C:\ the label becomes C:.
                dir_node.Text= dir.Replace("\\", "");
            }
            else
            {   
                dir_node.Text= System.IO.Path.GetFileName(dir);
            }

            // Name keeps the full path, which ExpandDirectory and AcquireNode read back as the
            // folder path.
            dir_node.Name = dir;
            dir_node.ImageIndex = imagelistId;
            dir_node.SelectedImageIndex = imagelistId;


            return dir_node;
        }

        private TreeNode CreateDirNode(string dir)
        {
            return CreateDirNode(dir, ImageIndexIdFolder, false);
        }

        private string[] GetDirectoriesSafe(string folderPath)
        {
            try
            {
                return System.IO.Directory.GetDirectories(folderPath);
            }
            catch (System.FieldAccessException) { }// e.g. "c:\\system volume information" gives this one, even if it 's metadata - skipping
            catch (System.UnauthorizedAccessException) { }// e.g. "c:\\system volume information" gives that, even if it 's metadata - skipping
            catch (System.IO.DirectoryNotFoundException) { } // drive removed

            return new string[0];
        }

        private void PopulatePath (TreeNode parent, string folderPath)
        {
            // A drive that disappeared after enumeration is logged and left out of the tree.
            if (! System.IO.Directory.Exists (folderPath))
            {
                MA.Logger.Instance.log("PopulatePath: directory not found: " + folderPath);
                return;
            }

            // voglio un nodo per ogni dir inserita
            TreeNode dir_node =
                CreateDirNode(folderPath, ImageIndexIdComputer, true);

            
            // Only drives with selections beneath them are filled here.
            if (FolderUnderThisIsConsidered(folderPath))
            {
                ExpandDirectory (dir_node);
            }

            parent.Nodes.Add (dir_node);
        }

        public  void Populate(BackupFoldersMap foldersToBackup,
            BackupFoldersMap foldersToExclude, ImageList imageList1)
        {
            // Stays true for the whole build and is cleared in finally even on error, so
            // AfterCheck ignores every Checked assignment made here.
            populating = true;
            try
            {
                treeView.Nodes.Clear();
                treeView.ImageList = imageList1;
                treeView.BeforeExpand += BeforeExpand;
                treeView.AfterCheck += AfterCheck;

                treeView.CheckBoxes = true;
                
                treeView.LineColor = System.Drawing.Color.Transparent;
                   
                TreeNode pc_node = new TreeNode ();
                pc_node.Name = Configuration.Instance.PC;
                pc_node.Text = Configuration.Instance.PC;
                pc_node.ImageIndex = ImageIndexIdComputer;
                    
                treeView.Nodes.Add (pc_node);

                this.foldersToBackup = foldersToBackup;
                this.foldersToExclude = foldersToExclude;

                List<string> drivesAndRemovables =
                    FileSystemUtils.GetSystemDrives(true);

                foreach (string drive in drivesAndRemovables)
                {
                    PopulatePath(pc_node, drive);
                }

                pc_node.Expand();

                // The computer node is checked only when every drive node is checked; with no
                // drives it stays checked.
                bool allSelected = true;
                foreach (TreeNode curr_node in pc_node.Nodes)
                {
                    if (!curr_node.Checked)
                        allSelected = false;
                }

                pc_node.Checked = allSelected;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the tree may be left partly built.
                Logger.Instance.log("Error populating Tree in PopulateTreeViewFS\n" + ex.ToString());
            }
            finally
            {
                populating = false;
            }
        }

        private void BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode rootDirNode = e.Node;
            // Loads one level ahead: each child of the node being opened gets its own children if
            // it has none yet, so it can be expanded next.
            foreach (TreeNode childDirNode in rootDirNode.Nodes)
            {
                if (childDirNode.Nodes.Count == 0)
                    ExpandDirectory(childDirNode);
            }
        }

        private const int ImageIndexIdComputer = 0;
        private const int ImageIndexIdFolder = 1;

        private const string NodeRefreshingText = "Please wait while node is refreshed";

        private void AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checks made by population or by a cascade are ignored, so only the user's own click
            // cascades and triggers a re-acquire.
            if (populating) return;

            if (manualChecking) return;
            TreeNode affectedNode = e.Node;
            
            CheckNodeAndChildren(affectedNode, affectedNode.Checked);

            Acquire ();
        }

        private TreeNode CheckNodeAndChildren
            (TreeNode root_dir, bool chk)
        {
            //General Loop for our sub tree
            foreach (TreeNode curr_node in root_dir.Nodes)
            {
                // Set around each assignment so the AfterCheck it raises returns at once instead
                // of cascading again.
                manualChecking = true;
                curr_node.Checked = chk;
                manualChecking = false;
                if (curr_node.Nodes.Count > 0)
                    CheckNodeAndChildren(curr_node, chk);
            }

            //It returns the root folder
            return root_dir;
        }
    }
}
