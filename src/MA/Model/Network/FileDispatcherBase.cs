/*
 * Runs a background loop that takes files one at a time, sends each through a fresh FileSender,
 * and turns the outcome into queue updates, statistics and notifications. Launch starts Run on a
 * background thread. SetSleeper must be called first, because Abort and the retry back-off use the
 * sleeper. Subclasses choose the next file and whether the sender only asks if the server has it.
 * Callers steer the loop in three ways: SkipFile and SkipFileIfIsNotTheCurrent set fileSkipped and
 * abort the current send, ResyncPrepare and ResyncRestart pause the loop before the next file, and
 * Abort stops it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using MA.Utility;

namespace MA.Model.Network
{
    internal abstract class FileDispatcherBase
    {
        public delegate void OnTransferProgressDelegate(string path, float progress, string bandwidth);

        /// <summary>
        /// Cap on ServerResponseLog; AddServerResponseFor drops the oldest entries beyond it.
        /// </summary>
        private const int MaxServerResponsesToKeep = 100;
        protected Thread dispatcherThread;
        /// <summary>
        /// Set by Abort; Run then reports the file in flight as ConnectionAborted unless that file
        /// was skipped.
        /// </summary>
        protected bool suspended = false;
        protected AbortableSleep abortableSleep;
        /// <summary>
        /// 0 while a file is sending normally; AbortCurrentSend sets it to one of the FILE_SKIP
        /// constants, and Run resets it to 0 before each file.
        /// </summary>
        protected int fileSkipped = 0;
        protected FileSender fileSender = null;
        private class ServerResponseLogEntry
        {
            public string path;
            public string response;
        }
        private List<ServerResponseLogEntry> ServerResponseLog = new List<ServerResponseLogEntry>();
        private DispatcherNotifier notifier = new DispatcherNotifier();
        public event OnTransferProgressDelegate OnUploadProgress
        {
            add { notifier.OnUploadProgress += value; }
            remove { notifier.OnUploadProgress -= value; }
        }
        private BandwidthCalculatorManager bandwidthManager = new BandwidthCalculatorManager();

        /// <summary>
        /// Shares one bandwidth manager with the notifier, so progress callbacks and Run's
        /// completed-file byte counts feed the rates read through CurrentBytesPerSec.
        /// </summary>
        public FileDispatcherBase()
        {
            notifier.bandwidthManager = bandwidthManager;
        }

        public double CurrentBytesPerSec
        {
            get { return bandwidthManager.BytesPerSec; }
        }
        public double CurrentBytesPerSecIntraTransfer
        {
            get { return bandwidthManager.BytesPerSecIntraTransfer; }
        }
        protected void DoAbortCurrentSend()
        {
            // fileSender can be null if the run() thread hasn't initialized it yet
            if (fileSender != null)
            {
                fileSender.Abort();
            }
        }
        /// <summary>
        /// Path of the file being sent, or empty between files; the skip methods compare against it
        /// to decide whether to abort.
        /// </summary>
        protected string currentFilename = "";

        protected const int FILE_SKIP_WITHOUT_DOUBLE_LOG = 1;
        protected const int FILE_SKIP_WITH_DOUBLE_LOG = 2;

        /// <summary>
        /// Stores the skip kind before aborting, so fileSkipped is already non-zero when BackupFile
        /// returns in Run.
        /// </summary>
        private void AbortCurrentSend(int how)
        {
            fileSkipped = how;
            DoAbortCurrentSend();
        }

        /// <summary>
        /// Aborts only when path equals the current file, ignoring case: with current "C:\A.txt",
        /// SkipFile("c:\a.txt") aborts with FILE_SKIP_WITHOUT_DOUBLE_LOG and returns true; any
        /// other path returns false and leaves the send running.
        /// </summary>
        public bool SkipFile(string path)
        {
            if (currentFilename.ToLower().Equals(path.ToLower()))
            {
                AbortCurrentSend(FILE_SKIP_WITHOUT_DOUBLE_LOG);
                return true;
            }

            return false;
        }
        /// <summary>
        /// The reverse test: it does nothing when no file is sending or when the standardized
        /// lowercase paths match, and otherwise aborts with FILE_SKIP_WITH_DOUBLE_LOG.
        /// </summary>
        public void SkipFileIfIsNotTheCurrent(string path)
        {
            if (currentFilename.Length == 0 || FileSystemUtils.StandardizePathToLower(currentFilename).Equals(FileSystemUtils.StandardizePathToLower(path)))
            {
                return;
            }

            AbortCurrentSend(FILE_SKIP_WITH_DOUBLE_LOG);
        }

        private string GetResultMessage(FileSender sender)
        {
            return EventLog.GetResultCodeString(sender.resultCode, ErrorLevel.Green) + fileSender.errorResponseCode;
        }

        /// <summary>
        /// Stores the sender's last error response under the lowercased path; when the list passes
        /// MaxServerResponsesToKeep, for example on the 101st entry, index 0 is removed so only the
        /// newest 100 remain.
        /// </summary>
        private void AddServerResponseFor(string path)
        {
            ServerResponseLogEntry entry = new ServerResponseLogEntry();
            entry.path = path.ToLower();
            entry.response = fileSender.LastErrorResponse;
            ServerResponseLog.Add(entry);

            while (ServerResponseLog.Count > MaxServerResponsesToKeep)
            {
                ServerResponseLog.RemoveAt(0);
            }
        }
        public string GetServerResponseFor(string path)
        {
            // FindLast makes the newest response win when a path was recorded more than once; the
            // match ignores case, and null means there is no entry.
            ServerResponseLogEntry entry = ServerResponseLog.FindLast(delegate(ServerResponseLogEntry theEntry) { return theEntry.path.ToLower() == path.ToLower(); });

            if (entry == null)
            {
                return null;
            }

            return entry.response;
        }

        public void SetSleeper(AbortableSleep abortableSleep)
        {
            this.abortableSleep = abortableSleep;
        }
        /// <summary>
        /// Blocks the caller until the dispatcher thread ends. It re-aborts the sleeper on each 100
        /// ms join, so a sleep begun after the first abort also ends, and it pumps Windows messages
        /// between joins.
        /// </summary>
        public void Abort()
        {
            suspended = true;
            abortableSleep.Abort();
            DoAbortCurrentSend();

            while (dispatcherThread != null && dispatcherThread.IsAlive)
            {
                abortableSleep.Abort();
                dispatcherThread.Join(100);
                Application.DoEvents();
            }
        }
        public void Launch()
        {
            dispatcherThread = new Thread(Run);
            dispatcherThread.IsBackground = true;
            dispatcherThread.Start();
        }
        /// <summary>
        /// Run calls this before every file, replacing the sender and hooking its result and
        /// progress events to the notifier; the subclass's OnlyDoYouHaveIt sets the sender's mode.
        /// </summary>
        private void SetupFileSender()
        {
            if (fileSender != null) fileSender.Dispose();
            fileSender = new FileSender();
            fileSender.OnlyDoYouHaveIt = OnlyDoYouHaveIt();
            fileSender.NotifySendResult += notifier.NotifySendResult;
            fileSender.NotifySendProgress += notifier.NotifySendProgress;
        }

        /// <summary>
        /// Starts signalled, so Resync does not wait until ResyncPrepare resets it.
        /// </summary>
        private ManualResetEvent resyncEvent = new ManualResetEvent(true);
        public void ResyncPrepare()
        {
            resyncEvent.Reset();
        }
        public void ResyncRestart()
        {
            resyncEvent.Set();
        }
        private void Resync()
        {
            // If the event has not been re-enabled within 10 seconds something is really wrong,
            //  enable it to prevent unrecoverable deadlock
            if (!resyncEvent.WaitOne(10000, false))
            {
                resyncEvent.Set();
            }
        }

        protected abstract bool OnlyDoYouHaveIt();
        protected abstract BackupFileInfo GetNextFile();

        /// <summary>
        /// False on Run's first pass, so the first file is fetched with no sender delay; each later
        /// pass waits.
        /// </summary>
        protected bool waitDelay = false;
        /// <summary>
        /// Runs before SetupFileSender, so the delay comes from the previous pass's sender.
        /// </summary>
        private void WaitDelay()
        {
            if (fileSender != null)
            {
                fileSender.WaitDelay();
            }
        }

        protected virtual void OnLaunching()
        {
        }
        private void Run()
        {
            UI.Localization.InitializeThreadCulture();

            OnLaunching();

            while (!BackupQueueManager.Instance.Aborting)
            {

                // Cleared first, so the skip methods see no current file until the next one is
                // chosen.
                currentFilename = "";
                fileSkipped = 0;

                // Wait delay is now a sort of polite
                if (waitDelay)
                    WaitDelay();

                waitDelay = true;

                SetupFileSender();

                Resync();

                BackupFileInfo fileInfo = GetNextFile();
                if (fileInfo != null)
                {
                    if (fileInfo.ExcludeFromBackup)
                    {
                        // Se il file è listato nei file da escludere dal backup (è stato ricreato locale dopo l'elimilazione o è nestyato)
                        BackupQueueManager.Instance.PushAtTheEnd(fileInfo, false);
                        continue;
                    }

                    // computers sleeping while backing up will report wrong backup speed
                    BramevioController.Instance.BackupLog.BackupRunning();

                    currentFilename = fileInfo.path;

                    try
                    {
                        // When the sender only asks whether the server has the file, the
                        // transferring entry is held back and posted only once progress or a
                        // result arrives.
                        notifier.Prefetching = OnlyDoYouHaveIt();
                        notifier.PostLog(fileInfo);
                        if (fileSender.BackupFile(fileInfo))
                        {
                            // An Async result marks the file prefetched and drops the held entry,
                            // so nothing is posted for this file on this pass.
                            if (fileSender.resultCode == ResultCode.Async)
                            {
                                fileInfo.Prefetched = true;
                                BackupQueueManager.Instance.Update(fileInfo);

                                notifier.PrefetchMarked();
                                continue;
                            }

                            fileInfo.SetResult(fileSender.resultCode);
                            notifier.PostResult(currentFilename, fileSender.resultCode, ErrorLevel.Green);
                            Configuration.Instance.BackupStatistics.numFilesSuccess++;
                            BackupQueueManager.Instance.PushAtTheEnd(fileInfo, true);

                            bandwidthManager.TransferredBytes(BandwidthCalculatorManager.BandwidthType.InterTransfer, fileInfo.size);
                            continue;
                        }
                        else
                        {
                            // Numero file falliti: solo se il fallimento NON e' dovuto ad aborto per timeout
                            if (fileSkipped == 0)
                            {
                                Configuration.Instance.BackupStatistics.numFilesFailed++;
                            }
                        }
                    }
                    catch (FileNotFoundException ex)
                    {
                        // The exception handlers map errors to result codes and fall through to
                        // the shared handling below; these paths do not increase numFilesFailed.
                        Logger.Instance.log("Error backing up file, file not found\n" + ex.ToString());
                        fileSender.resultCode = ResultCode.FileNotFound;
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        Logger.Instance.log("Error backing up file, directory not found\n" + ex.ToString());
                        fileSender.resultCode = ResultCode.FileNotFound;
                    }
                    catch (IOException ex)
                    {
                        Logger.Instance.log("Error backing up file, can't access file: " + ex.ToString());
                        // An IOException that wraps a SocketException is reported as a socket
                        // failure rather than a file-access failure.
                        if (ex.InnerException != null && ex.InnerException is SocketException)
                        {
                            fileSender.resultCode = ResultCode.SocketException;
                        }
                        else
                        {
                            fileSender.resultCode = ResultCode.CantAccessFile;
                        }
                    }

                    AddServerResponseFor(fileInfo.path);

                    // Checked before the skip test, so a skipped file still ends as
                    // SkippedBecauseLocked even after Abort.
                    if (suspended)
                        fileSender.resultCode = ResultCode.ConnectionAborted;

                    if (fileSkipped == 0)
                    {
                        // File-level errors, or a working connection, go on to
                        // ProcessTransferResult; any other failure while connectivity is down
                        // posts NoInternet and restarts the loop without setting the file's result
                        // or updating the queue.
                        if (fileSender.resultCode == ResultCode.CantAccessFile ||
                           fileSender.resultCode == ResultCode.FileNotFound ||
                           CheckConnectivity.Check())
                        {
                        }
                        else
                        {
                            // Printing no internet here and not in filesender so that it is done only once even if the
                            // amount of files to transfer is huge
                            // Here PostResult on ErrorLevel.Yellow handles warning sound
                            notifier.PostResult(currentFilename, ResultCode.NoInternet, ErrorLevel.Yellow);
                            ResultLog.Instance.OnNetworkDown();

                            continue;
                        }
                    }
                    else
                    {
                        fileSender.resultCode = ResultCode.SkippedBecauseLocked;
                    }

                    ProcessTransferResult(fileInfo, fileSender);
                }
            }
        }
        /// <summary>
        /// Logs the outcome, stores it on the file and in the queue, and then lets
        /// FileIOErrorPolicy choose the error level and a back-off; the last argument is true only
        /// for a skip made by SkipFile.
        /// </summary>
        private void ProcessTransferResult(BackupFileInfo fileInfo, FileSender fileSender)
        {
            Logger.Instance.log(fileInfo.path + ": " + GetResultMessage(fileSender));

            fileInfo.SetResult(fileSender.resultCode);
            BackupQueueManager.Instance.Update(fileInfo);

            int sleepMillisec = 0;
            ErrorLevel errorLevel = BackupQueueManager.Instance.FileIOErrorPolicy.ProcessBackupError(fileInfo, fileSender.resultCode, ref sleepMillisec, fileSkipped == FILE_SKIP_WITHOUT_DOUBLE_LOG);
            notifier.PostResult(currentFilename, fileSender.resultCode, errorLevel);
            // Purple, the ignorable level, sends the file back to the end of the queue.
            if (errorLevel == ErrorLevel.Purple)
            {
                BackupQueueManager.Instance.PushAtTheEnd(fileInfo, false);
            }
            // The back-off uses the abortable sleeper, so Abort can cut it short.
            if (sleepMillisec > 0)
            {
                abortableSleep.Sleep(sleepMillisec);
            }
        }
    }
}
