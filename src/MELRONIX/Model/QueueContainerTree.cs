/*
 * Keeps the backup queue in two linked forms: a tree of directory and file nodes built from path
 * segments, and a score-ordered list holding the same file node objects, plus a cache of counters
 * and total size. Add, Replace and the removal methods update all three while holding the monitor
 * of the sorted list, which every locked member shares. Directory nodes carry a Crawled flag, and
 * GetNextFolderToCrawl walks the tree depth-first to hand out folders still uncrawled, resuming
 * near the last one returned. Serialize writes only the tree; DeSerialize reads it back, merges
 * the in-memory nodes into it and rebuilds the list and counters from the file nodes.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using MA;
using MA.Model;
using System.IO;
using System.Diagnostics;
using System.Threading;


namespace MELRONIX.Model
{
    /// <summary>
    /// As of version 1.2 all backup queues hold some data about items already backed up.
    /// Only the backup timestamp is stored, but that's a HUGE optimization.
    /// Previously the file validity check was expensive, but now, with
    /// states always available we can do it lighting fast.
    /// Purging should be executed periodically for the queues.
    /// </summary>
    public class QueueContainerTree : IQueueContainer, ICrawlingState
    {
        /// <summary>
        /// Top of the tree; every path lookup starts here, and DeSerialize replaces it with the
        /// node it reads.
        /// </summary>
        private PathNode root = new PathNode();
        /// <summary>
        /// Holds the same PathNodeFile objects that hang in the tree, ordered by
        /// PathNodeFileSorter; it is also the monitor object for every lock in the class.
        /// </summary>
        private SortedList<PathNodeFile, PathNodeFileSorter> sortedList = new SortedList<PathNodeFile, PathNodeFileSorter>();
        /// <summary>
        /// Running totals updated one file at a time by add, replace and remove; only
        /// ReconstructList rebuilds them from scratch.
        /// </summary>
        private BackupCache cache = new BackupCache();
        /// <summary>
        /// Father of the directory most recently returned by GetNextFolderToCrawlFrom, so the next
        /// search can begin near it instead of at root; Clear sets it back to null.
        /// </summary>
        private PathNode lastCrawledParentNode;


        /// <summary>
        /// Leaf node for a queued file; its record is stored with path null, and the path is
        /// recovered from the node's position through FullPath.
        /// </summary>
        [Serializable]
        public class PathNodeFile : PathNode
        {
            public BackupFileInfo FileInfo;
        }

        /// <summary>
        /// Folder node whose Crawled flag tells GetNextFolderToCrawl whether the folder still has
        /// to be handed out; false means it does.
        /// </summary>
        [Serializable]
        public class PathNodeDirectory : PathNode
        {
            private bool crawled = false;
            public bool Crawled
            {
                get
                {
                    return crawled;
                }
                set
                {
                    crawled = value;
                }
            }
        }


        // When cooking the fileInfo new BackupFileInfo,
        // remove path information...
        static BackupFileInfo CookFileInfo(BackupFileInfo source)
        {
            // Builds a new record from source with path dropped, because the tree position already
            // encodes the path; GetDataFromFileNode sets it again on the way out.
            return new BackupFileInfo(source) { path = null };
        }

        /// <summary>
        /// Enters the same monitor the class's lock statements use, and since Monitor is reentrant
        /// the holding thread can still call the public methods; each call must be matched by
        /// ReleaseLock on the same thread, or Monitor.Exit throws SynchronizationLockException.
        /// </summary>
        public void AcquireLock()
        {
            Monitor.Enter(sortedList);
        }

        public void ReleaseLock()
        {
            Monitor.Exit(sortedList);
        }

        /// <summary>
        /// A directory not yet in the tree is added uncrawled through AddDirectoryForCrawling with
        /// initialSeed false; an existing one has its subtree reset so the crawler walks it again.
        /// </summary>
        public void AddOrUnmarkDirectoryAndDescendants(string directory, bool forceInclusionInBackupBoostScore)
        {
            lock (sortedList)
            {
                PathNode node = PathCompositeManager.GetNodeFromPath(root, directory);
                if (node == null)
                {
                    node = AddDirectoryForCrawling(directory, false /* no initial seed */, forceInclusionInBackupBoostScore);
                    if (forceInclusionInBackupBoostScore)
	                {
                        node.ForceInclusion = true; 
	                }
                    // When adding roots for the first time, they are all processed.
                }
                else
                {
                    // Unmark all subtree
                    ((PathNodeDirectory)node).Crawled = true; // mark root
                    if (forceInclusionInBackupBoostScore)
                    {
                        node.ForceInclusion = true;
                    }
                    // VisitNodes calls the delegate on node itself before its descendants, so node
                    // and every directory below it end up uncrawled; file nodes are left as they
                    // are, and returning true keeps the walk going over the whole subtree.
                    VisitNodes(node, delegate (PathNode visited)
                    {
                        PathNodeDirectory visitedDir = visited as PathNodeDirectory;
                        if(visitedDir != null)
                        {
                            visitedDir.Crawled = false;
                            if (forceInclusionInBackupBoostScore)
                            {
                                visitedDir.ForceInclusion = true;
                            }
                        }
                        return true;
                    });
                }
            }
        }

        /// <summary>
        /// True for any node that is not a file node, the plain root included, and for a file node
        /// that has children.
        /// </summary>
        bool NodeIsFolder(PathNode node)
        {
            bool value;
            lock (sortedList)
            {
                value = !(node is PathNodeFile) || node.Children != null;
            }
            return value;
        }

        /// <summary>
        /// The path must already be in the tree as a directory node; a missing path makes the
        /// lookup give null and setting Crawled then throws.
        /// </summary>
        public void MarkDirectoryCrawled(string dir)
        {
            lock (sortedList)
            {
                PathNode node = PathCompositeManager.GetNodeFromPath(root, dir);
                ((PathNodeDirectory)node).Crawled = true;
            }
        }

        /// <summary>
        /// Pre-order search under fromRoot for the first uncrawled directory: it records that
        /// directory's father in lastCrawledParentNode and returns its full path with its
        /// ForceInclusion flag. The flag goes through the local forceInc because a ref parameter
        /// cannot be captured by an anonymous method; with no match the result is null and
        /// forceInclusion keeps the value passed in.
        /// </summary>
        string GetNextFolderToCrawlFrom(PathNode fromRoot, ref bool forceInclusion)
        {
            string next = null;
            bool forceInc = forceInclusion;

            VisitNodes(fromRoot, delegate (PathNode visited)
            {
                PathNodeDirectory directory = visited as PathNodeDirectory;
                if (directory == null )
                {
                    // files always cancel the recursion
                    return true;
                }

                if (!directory.Crawled)
                {
                    lastCrawledParentNode = directory.Father;
                    next = directory.FullPath;
                    forceInc = directory.ForceInclusion;
                    // Returning false stops the whole traversal, so only the first match in
                    // pre-order is taken.
                    return false;
                }

                return true;
            });

            forceInclusion = forceInc;
            return next;
        }

        /// <summary>
        /// Searches from the last father and climbs one ancestor per miss before falling back to a
        /// full scan from root; after handing out a\b\c the search starts at a\b, then a, then a's
        /// father, until a father is null. Nothing here marks the folder crawled, so until
        /// MarkDirectoryCrawled is called for it, every call returns the same folder.
        /// </summary>
        public string GetNextFolderToCrawl(ref bool forceInclusion)
        {
            lock (sortedList)
            {
                while (lastCrawledParentNode != null)
                {
                    string nextFolder = GetNextFolderToCrawlFrom(lastCrawledParentNode, ref forceInclusion);
                    if (nextFolder == null)
                    {
                        // Continue searching in an ancestor.
                        lastCrawledParentNode = lastCrawledParentNode.Father;
                    }
                    else
                    {
                        return nextFolder;
                    }
                }
                return GetNextFolderToCrawlFrom(root, ref forceInclusion);
            }
        }

        /// <summary>
        /// The whole batch is added under one lock, so no other thread sees it half done.
        /// </summary>
        public void AddDirectoriesForCrawling(string[] directories, bool initialSeed, bool forceInclusionInBackupBoostScore)
        {
            lock (sortedList)
            {
                foreach (string d in directories)
                {
                    AddDirectoryForCrawling(d, initialSeed, forceInclusionInBackupBoostScore);
                }
            }
        }

        /// <summary>
        /// File nodes are collected first and removed afterwards, because RemoveNode changes the
        /// Children collections the walk is enumerating; only file nodes go, and the directory
        /// nodes below n stay until n itself is detached.
        /// </summary>
        private void RemoveNodesBelow(PathNode n)
        {
            // Since visitor will later let us create new nodes, we better not attempt to delete 
            // while visiting.
            List<PathNodeFile> toDelete = new List<PathNodeFile>();
            VisitFilesNodes(n, delegate (PathNodeFile f)
            {
                toDelete.Add(f);
            });
            foreach (PathNodeFile f in toDelete)
            {
                RemoveNode(f);
            }
        }

        /// <summary>
        /// True when the directory itself or any node below it has ForceInclusion, since VisitNodes
        /// also visits the start node; an unknown path gives false.
        /// </summary>
        public bool AnyDescendantForced(string directory)
        {
            lock (sortedList)
            {
                PathNode node = PathCompositeManager.GetNodeFromPath(root, directory);
                if (node == null)
	            {
                    return false;
	            }

                bool anyForced = false;
                VisitNodes(node, delegate(PathNode visited)
                {
                    if (visited.ForceInclusion)
                    {
                        anyForced = true;
                        return false; // stop visit
                    }
                    return true; // keep visiting
                });

                return anyForced;
            }
        }

        /// <summary>
        /// File nodes below the directory are removed first so they also leave the sorted list and
        /// the counters; detaching the directory then drops the subdirectory nodes with it. An
        /// unknown path does nothing, and a node without a father is taken out of root's children
        /// directly.
        /// </summary>
        public void RemoveDirectory(string directory)
        {
            lock (sortedList)
            {
                PathNode n = PathCompositeManager.GetNodeFromPath(root, directory);
                if (n == null)
                {
                    return;
                }


                RemoveNodesBelow(n);
                if (n.Father == null)
                {
                    root.Children.Remove(n);
                    return;
                }
           
                n.Father.RemoveChild(n);
            }
        }


        /// <summary>
        /// Each node the factory builds for the path is a directory node; with dontCrawlAncestors
        /// true each of them starts crawled, with false each starts uncrawled.
        /// </summary>
        static PathNode AddDirectory(PathNode theRoot, string path, bool dontCrawlAncestors)
        {
            return PathCompositeManager.AddPath(theRoot, path, delegate(PathNode parent, string name, bool isDirectory)
            {
                PathNodeDirectory newNode = new PathNodeDirectory();
                if (dontCrawlAncestors)
                {
                    newNode.Crawled = true;
                }
                return newNode;
            });
        }

        /// <summary>
        /// Every node created for the path starts crawled, so the crawler never hands out the
        /// intermediate ancestors; unless initialSeed is set, the target itself is then flipped to
        /// uncrawled. Adding a\b\c to an empty tree leaves a and b crawled and c uncrawled.
        /// </summary>
        PathNode AddDirectoryForCrawling(string path, bool initialSeed, bool forceInclusionInBackupBoostScore)
        {
            PathNode new_node = AddDirectory(root, path, true);
            if (!initialSeed)
            {
                ((PathNodeDirectory)new_node).Crawled = false;
            }

            if (forceInclusionInBackupBoostScore)
            {
                new_node.ForceInclusion = true;
            }
            return new_node;
        }

        /// <summary>
        /// Factory for file paths: segments AddPath reports as directories become directory nodes,
        /// and the rest become file nodes.
        /// </summary>
        PathNode NodeFactory(PathNode parent, string name, bool isDirectory)
        {
            if (isDirectory)
            {
                return new PathNodeDirectory();
            }
            else
            {
                return new PathNodeFile();
            }
        }

        /// <summary>
        /// The cast assumes AddPath returned a file node for the final segment; the cooked record,
        /// whose path is null, is stored on it.
        /// </summary>
        PathNode AddToGraph(string path, BackupFileInfo fileInfoCooked)
        {
            PathNode newNode = PathCompositeManager.AddPath(root, path, NodeFactory);
            ((PathNodeFile)newNode).FileInfo = fileInfoCooked;
            return newNode;
        }

        /// <summary>
        /// The node goes into the tree before the list, and its ForceInclusion flag is taken from
        /// the record.
        /// </summary>
        void AddNode(string path, BackupFileInfo fileInfoCooked)
        {
            PathNode newNode = AddToGraph(path, fileInfoCooked);
            newNode.ForceInclusion = fileInfoCooked.ForceInclusion;
            sortedList.Add((PathNodeFile) newNode);
        }

        /// <summary>
        /// The tree stores the cooked copy with no path, while the cache is given the path
        /// separately so it can classify the file; an excluded file still enters the tree and list
        /// but adds nothing to the counters.
        /// </summary>
        public void Add(BackupFileInfo fileInfo)
        {
            lock (sortedList)
            {
                BackupFileInfo fileInfoCooked = CookFileInfo(fileInfo);
                AddNode(fileInfo.path, fileInfoCooked);
                cache.FileAdded(fileInfo.path, fileInfo);
            }
        }

        /// <summary>
        /// Linear scan of the list comparing lowercased full paths, giving the position counted
        /// from the top of the sorted list.
        /// </summary>
        public long GetFileQueuePosition(string path)
        {
            long value;
            lock (sortedList)
            {
                value = sortedList.FindIndex(delegate (PathNodeFile f)
                {
                    if (f.FullPath.ToLower().Equals(path.ToLower()))
                    {
                        return true;
                    }
                    return false;
                });
            }
            return value;
        }

        private void AssertPathNotInIndex(string path)
        {
        }

        /// <summary>
        /// Returns a record with its path filled in for a file, and null for a directory or an
        /// unknown path. When the tree lacks the path but the list's top entry has it (ignoring
        /// case), that entry is dropped so the list matches the tree again; the counters are left
        /// unchanged in that case.
        /// </summary>
        public BackupFileInfo Contains(string path)
        {
            BackupFileInfo value;
            lock (sortedList)
            {
                PathNode node = PathCompositeManager.GetNodeFromPath(root, path);
                if (node == null)
                {
                    AssertPathNotInIndex(path);
                    // Maybe in the queue: Last resource that needs it.
                    if (sortedList.Count > 0 && sortedList.Top.FullPath.ToLower().Equals(path.ToLower()))
                    {
                        // Somehow the container tree lost this record, but it knows this entry shouldn't be backed up.
                        // The following line fixes the issue.
                        sortedList.Remove(sortedList.Top);
                    }
                    value = null;
                }
                else
                {
                    value = GetDataFromNode(node, path);
                }
            }
            return value;
        }

        /// <summary>
        /// Builds a new record from the stored one and sets its path from the caller, since the
        /// stored copy has none.
        /// </summary>
        private BackupFileInfo GetDataFromFileNode(PathNodeFile node, string path)
        {
            return new BackupFileInfo(node.FileInfo) { path = path };
        }

        private BackupFileInfo GetDataFromNode(PathNode node, string path)
        {
            if (!(node is PathNodeFile))
            {
                // Directory nodes, and the root, carry no backup info, so they yield null.
                return null;
            }
            else
            {
                return GetDataFromFileNode((PathNodeFile)node, path);
            }
        }

        /// <summary>
        /// Per-class counts come from the cache, so excluded files are not part of them.
        /// </summary>
        public long GetCount(FileClass fileClass)
        {
            return cache.GetCount(fileClass);
        }

        public long GetNumItemsBackedUp(FileClass fileClass)
        {
            return cache.GetNumBackedUp(fileClass);
        }

        /// <summary>
        /// To do a bit more granular lock, we could add private and internal methods, so root is managed
        /// by a single entry point. Managing by hand would be bug prone because it is not a very public
        /// structure in a property like and nothing else in the class is affected by a change there.
        /// Private and internal methods need to be added in a second stage.
        /// </summary>
        public long Count
        {
            // Sum of the per-class counts, so excluded files are left out and the value can be
            // smaller than the sorted list's length.
            get
            {
                return cache.GetCount();
            }
        }

        /// <summary>
        /// The validator gets each file's full path; files it rejects are removed from tree, list
        /// and counters only after the scan, because removal changes the list being enumerated.
        /// </summary>
        public void ValidateAllFiles(FileValidatorDelegate validator)
        {
            lock (sortedList)
            {
                List<PathNodeFile> toDelete = new List<PathNodeFile>();
                foreach (PathNodeFile f in sortedList.List)
                {
                    if (!validator(f.FullPath))
                    {
                        toDelete.Add(f);
                    }
                }
                foreach (PathNodeFile f in toDelete)
                {
                    RemoveNode(f);
                }
            }
        }


        /// <summary>
        /// Returning false from this delegate ends the whole traversal in VisitNodes.
        /// </summary>
        delegate bool VisitDelegate(PathNode visited);

        delegate void VisitFilesDelegate(PathNodeFile visited);

        // Return true if keep visiting
        private bool VisitNodes(PathNode root, VisitDelegate visitor)
        {
            if (!visitor(root))
            {
                return false;
            }

            if (root.Children == null)
            {
                return true;
            }
            
            foreach (PathNode node in root.Children)
            {
                if (!VisitNodes(node, visitor))
                {
                    // Couldn't visit one subtree.
                    return false;
                }
            }

            return true;
        }

        // Score and item file metadata
        public void AllExtensionsMultiplyScore(string extension, double factor)
        {
            lock (sortedList)
            {
                string lowerExtension = extension.ToLower();
                foreach (PathNodeFile f in sortedList.List)
                {
                    if (Path.GetExtension(f.FullPath).ToLower().Equals(lowerExtension))
                    {
                        f.FileInfo.score *= factor;
                    }
                }
                sortedList.Sort(); // resort. Needed because score changed
            }
        }

        /// <summary>
        /// Moves each non-excluded file that was modified after its last backup or has failures
        /// into destination, which must be a QueueContainerTree or the cast throws. Each node is
        /// removed here before its score changes, then its record gets its path back, because Add
        /// reads fileInfo.path, and a fresh score from computeScore.
        /// </summary>
        public void CyclesFilesTo(IQueueContainer destination, ComputeScore computeScore)
        {
            List<PathNodeFile> toDelete = new List<PathNodeFile>();
            VisitFilesNodes(root, delegate (PathNodeFile fileNode)
            {
                if (!fileNode.FileInfo.ExcludeFromBackup )
                {
                    if (fileNode.FileInfo.lastModified > fileNode.FileInfo.lastBackup || fileNode.FileInfo.NumOfFailures > 0)
                    {
                        toDelete.Add(fileNode);
                    }
                }    
            });

            QueueContainerTree tree = (QueueContainerTree)destination;
            foreach (PathNodeFile f in toDelete)
            {
                RemoveNode(f);
                f.FileInfo.path = f.FullPath;
                f.FileInfo.score = computeScore(f.FullPath, f.FileInfo);
                tree.Add(f.FileInfo);
            }
        }

        /// <summary>
        /// Unlike VisitNodes this walk cannot stop early and calls the visitor only for file nodes;
        /// the children of a file node are not visited.
        /// </summary>
        void VisitFilesNodes(PathNode node, VisitFilesDelegate visitor)
        {
            PathNodeFile file = node as PathNodeFile;
            if (file != null)
            {
                visitor(file);
                return;
            }

            if (node.Children == null)
            {
                return;
            }

            foreach (PathNode child in node.Children)
            {
                VisitFilesNodes(child, visitor);
            }
        }

        /// <summary>
        /// Snapshot built under the lock, in list order, with each record's path filled in from its
        /// node.
        /// </summary>
        public List<BackupFileInfo> Items
        {
            get
            {
                lock (sortedList)
                {
                    List<BackupFileInfo> copy = new List<BackupFileInfo>();
                    foreach (PathNodeFile entry in sortedList.List)
                    {
                        copy.Add(GetDataFromFileNode(entry, entry.FullPath));
                    }
                    return copy;
                }
            }
        }

        /// <summary>
        /// Zero-based position from the top; any value at or beyond the list's length gives null.
        /// </summary>
        public BackupFileInfo GetItemByOrder(int orderFromTop)
        {
            BackupFileInfo value;
            lock (sortedList)
            {
                // The bound is the sorted list's own length, excluded files included.
                if (orderFromTop >= sortedList.Count)
                {
                    value = null;
                }
                else
                {
                    PathNodeFile node = sortedList.List[orderFromTop];
                    value = GetDataFromFileNode(node, node.FullPath);
                }
            }
            return value;
        }

        /// <summary>
        /// Returns a record for the list's top entry with its full path filled in; GetBottom does
        /// the same for the bottom entry.
        /// </summary>
        public BackupFileInfo GetTop()
        {
            BackupFileInfo value;
            lock (sortedList)
            {
                PathNodeFile node = sortedList.Top;
                value = GetDataFromFileNode(node, node.FullPath);
            }
            return value;
        }

        public BackupFileInfo GetBottom()
        {
            BackupFileInfo value;
            lock (sortedList)
            {
                PathNodeFile node = sortedList.Bottom;
                value = GetDataFromFileNode(node, node.FullPath);
            }
            return value;
        }

        /// <summary>
        /// Read straight from the cache, which changes only on add, remove and reset.
        /// </summary>
        public long GetTotalSize()
        {
            return cache.TotalSize;
        }

        /// <summary>
        /// A null node is ignored, so Remove can pass a failed lookup straight through; otherwise
        /// the node must be a file node with a father. The list entry is removed before the cache
        /// update, which reads the node's record.
        /// </summary>
        void RemoveNode(PathNode pathNode)
        {
            if (pathNode == null)
            {
                return;
            }

            // Remove from tree
            pathNode.Father.RemoveChild(pathNode);
            // finally remove from list

            PathNodeFile file = (PathNodeFile)pathNode;
            sortedList.Remove(file);
            cache.FileRemoved(file);
        }

        public long NumItemsBackedUp
        {
            get
            {
                return cache.NumBackedUp;
            }
        }

        /// <summary>
        /// When the tree lookup fails, a list entry with the same path ignoring case is removed,
        /// while the counters stay as they are; RemoveNode then gets null and does nothing.
        /// </summary>
        public void Remove(string filename)
        {
            lock (sortedList)
            {
                PathNode pathNode = PathCompositeManager.GetNodeFromPath(root, filename);
                if (pathNode == null)
                {
                    // not found using graph, but may not be synchronized
                    sortedList.Remove(delegate(PathNodeFile f)
                    {
                        if (f.FullPath.ToLower().Equals(filename.ToLower()))
                        {
                            return true;
                        }
                        return false;
                    }
                    );
                }

                RemoveNode(pathNode);
            }
        }

        /// <summary>
        /// An unknown path is added as new. Otherwise the cache sees the old record first, because
        /// FileReplaced compares its backup state with the new one; if the score changed, the node
        /// leaves the list before the new record is stored and re-enters after, so it lands where
        /// the new score puts it. An unchanged score, such as 10 to 10, leaves the list untouched,
        /// and ForceInclusion is only ever set here.
        /// </summary>
        public void Replace(BackupFileInfo backupInfo)
        {
            lock (sortedList)
            {
                PathNode existingNode = PathCompositeManager.GetNodeFromPath(root, backupInfo.path);
                if (existingNode == null)
                {
                    Add(backupInfo);
                    return;
                }

                PathNodeFile existingFileNode = (PathNodeFile)existingNode;
                bool recalcScoring = backupInfo.score != existingFileNode.FileInfo.score;

                cache.FileReplaced(existingFileNode, backupInfo);
                if (recalcScoring)
                {
                    sortedList.Remove(existingFileNode); // uses score
                }

                existingFileNode.FileInfo = CookFileInfo(backupInfo);
                if (backupInfo.ForceInclusion)
	            {
                    existingFileNode.ForceInclusion = true;
	            }
                if (recalcScoring)
                {
                    sortedList.Add(existingFileNode);
                }
            }
        }

        /// <summary>
        /// Empties tree, list and counters and drops the crawl resume point; the root node itself
        /// is kept.
        /// </summary>
        public void Clear()
        {
            lock (sortedList)
            {
                if (root.Children != null)
                {
                    root.Children.Clear();
                }
                sortedList.Clear();
                cache.Reset();
                lastCrawledParentNode = null;
            }
        }

        /// <summary>
        /// Does nothing unless tracing is enabled; then it walks the tree asserting that every
        /// visited node is non-null.
        /// </summary>
        void CheckConsistency()
        {
            if (!BuildConfiguration.EnableTracing)
            {
                return;
            }

            VisitNodes(root, delegate (PathNode node)
            {
                Trace.Assert(node != null);
                return true;
            });
        }

        /// <summary>
        /// Collects the full path of each uncrawled directory, each preceded by a CRLF, and
        /// overwrites a fixed file with the result.
        /// </summary>
        public void DoDumpToCrawl()
        {
            CheckConsistency();
            string dump = "";

            VisitNodes(root, delegate(PathNode visited)
            {
                PathNodeDirectory directory = visited as PathNodeDirectory;
                if (directory == null || directory.Crawled )
                {
                    return true;
                }

                dump += "\r\n" + directory.FullPath;

                return true;
            });

            System.IO.File.WriteAllText("d:\\swap\\initialdump.txt", dump );
        }

        // Files only
        void ReconstructList()
        {
            lock (sortedList)
            {
                sortedList.Clear();
                cache.Reset();

                VisitFilesNodes(root, delegate (PathNodeFile fileNode)
                {
                    sortedList.AddRaw(fileNode);
                    cache.FileAdded(fileNode.FullPath, fileNode.FileInfo);
                });

                sortedList.Sort();
            }
        }

        /// <summary>
        /// Clears the error state of every file record; scores and list order are not touched.
        /// </summary>
        public void ResetFailures()
        {
            lock (sortedList)
            {
                VisitFilesNodes(root, delegate (PathNodeFile fileNode)
                {
                    fileNode.FileInfo.ResetErrors();
                }
                );
            }
        }

        /// <summary>
        /// Reads a tree from sourceFile, installing a custom binder when version is above zero. Any
        /// FileStream failure is thrown before the try, so only the two caught exception types are
        /// reported, and in those cases the current tree is kept.
        /// </summary>
        public void DeSerialize(string sourceFile, int version)
        {
            lock (sortedList)
            {
                IFormatter formatter = new BinaryFormatter();
                using (Stream stream = new FileStream(sourceFile, FileMode.Open))
                {
                    try
                    {
                        if (version > 0)
                        {
                            // This is a Hack. We did rebuild the solution and this didnt' work out-of-the-box.
                            // We'll need to clean the code and find out what's wrong. Usually they 
                            // provide a simple solution, so I find this a bit odd.
                            formatter.Binder = new Version1ToVersion2DeserializationBinder();
                        }
                        // Every node of the current tree is then re-added to the tree just read:
                        // file nodes with their in-memory record, directories through AddDirectory
                        // so that new ones start uncrawled, and CopyFlagsFrom then applies the old
                        // node's flags.
                        PathNode newRoot = (PathNode)formatter.Deserialize(stream);

                        // New root has new PathNodeDirectory structures: just copy flags not the class
                        VisitNodes(root, delegate (PathNode f)
                        {
                            PathNode newNode;
                            if (f is PathNodeFile)
                            {
                                newNode = PathCompositeManager.AddPath(newRoot, f.FullPath, NodeFactory);
                                ((PathNodeFile)newNode).FileInfo = ((PathNodeFile)f).FileInfo;
                            }
                            else
                            {
                                newNode = AddDirectory(newRoot, f.FullPath, false);
                            }

                            newNode.CopyFlagsFrom(f);
                            return true;
                        });
                        root = newRoot;
                    }
                    catch (SerializationException exc)
                    {
                        ErrorHandling.Instance.ReportError(exc);
                    }
                    catch (InvalidDataException exc)
                    {
                        ErrorHandling.Instance.ReportError(exc);
                    }
                    finally
                    {
                        stream.Close();
                    }
                }

                CheckConsistency();
                // Runs whether or not reading succeeded, rebuilding list and counters from
                // whichever root is in place.
                ReconstructList();
            }
        }

        /// <summary>
        /// Only the tree is written, and FileMode.Create overwrites an existing file; the list, the
        /// counters and the crawl resume point are not saved, which is why DeSerialize rebuilds
        /// them.
        /// </summary>
        public void Serialize(string sourceFile)
        {
            lock (sortedList)
            {
                CheckConsistency();
                IFormatter formatter = new BinaryFormatter();

                using (Stream stream = new FileStream(sourceFile, FileMode.Create))
                {
                    formatter.Serialize(stream, root);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Orders higher scores first: x scored 5 against y scored 2 gives -1, so x comes before y,
        /// and equal scores give 0.
        /// </summary>
        class PathNodeFileSorter : IComparer<PathNodeFile>
        {
            public int Compare(PathNodeFile x, PathNodeFile y)
            {
                if (y.FileInfo.score > x.FileInfo.score)
                {
                    return 1;
                }

                if (y.FileInfo.score < x.FileInfo.score)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Counters kept only for files not excluded from backup: totals backed up and queued per
        /// file class, an overall backed-up count and the sum of sizes.
        /// </summary>
        class BackupCache
        {
            /// <summary>
            /// One slot per file class; a class value cast to int outside 0 to 2 makes the array
            /// index throw.
            /// </summary>
            const int ClassesCount = 3;

            long numBackedUp;
            long[] numBackedUpClass = new long[ClassesCount];
            long[] countClass = new long[ClassesCount];
            public long TotalSize;

            public BackupCache()
            {
                Reset();
            }
 
            public void Reset()
            {
                numBackedUp = 0;
                numBackedUpClass = new long[ClassesCount];
                countClass = new long[ClassesCount];
                TotalSize = 0;
            }

            /// <summary>
            /// Mirror of FileAdded: the node must still hold the record it was counted with, and
            /// excluded files are skipped because they were never counted.
            /// </summary>
            public void FileRemoved(PathNodeFile fileNode)
            {
                if (fileNode.FileInfo.ExcludeFromBackup)
                {
                    return;
                }
                TotalSize -= fileNode.FileInfo.size;

                int fileClass = (int) BackupFileClasses.GetClass(fileNode.FullPath);
                if (fileNode.FileInfo.WasEverBackedUp())
                {
                    numBackedUp--;
                    numBackedUpClass[fileClass]--;
                }

                countClass[fileClass]--;
            }

            // Assumes the same path and is called before
            // updating the score.
            // Assumes nodeFileExisting score is not the new score,
            // since we may have changed it afterwards.
            public void FileReplaced(PathNodeFile nodeFileExisting, BackupFileInfo replacer)
            {
                // This happens on initial crawl
                if (nodeFileExisting.FileInfo.ExcludeFromBackup)
                {
                    // An excluded existing record adds nothing, even when the replacing record is
                    // not excluded.
                    return;
                }

                // Only a file's first backup is counted: a file backed up again is already in
                // the counters.
                if (!nodeFileExisting.FileInfo.WasEverBackedUp() && replacer.WasEverBackedUp())
                {
                    // Only the change from never backed up to backed up is counted, so a file
                    // backed up a second time leaves the counters unchanged.
                    numBackedUp++;
                    numBackedUpClass[(int) BackupFileClasses.GetClass(replacer.path)]++;
                }
            }

            /// <summary>
            /// A non-excluded 100-byte file of class 1 that was backed up before adds 100 to
            /// TotalSize and 1 each to numBackedUp, numBackedUpClass[1] and countClass[1]; an
            /// excluded file changes nothing.
            /// </summary>
            public void FileAdded(string path, BackupFileInfo fileInfo)
            {
                if (fileInfo.ExcludeFromBackup)
                {
                    return;
                }
                TotalSize += fileInfo.size;

                int fileClass = (int)BackupFileClasses.GetClass(path);
                if (fileInfo.WasEverBackedUp())
                {
                    numBackedUp++;
                    numBackedUpClass[fileClass]++;
                }
                countClass[fileClass]++;
            }

            public long NumBackedUp
            {
                get
                {
                    return numBackedUp;
                }
            }
            public long GetNumBackedUp(FileClass fileClass)
            {
                return numBackedUpClass[(int)fileClass];
            }

            public long GetCount(FileClass fileClass)
            {
                return countClass[(int)fileClass];
            }

            /// <summary>
            /// Sums the three class counts, so excluded files never appear in the total.
            /// </summary>
            public long GetCount()
            {
                long count = 0;
                for (int i = 0; i < ClassesCount; i++)
                {
                    count += countClass[i];
                }
                return count;
            }
        }
    }
}
