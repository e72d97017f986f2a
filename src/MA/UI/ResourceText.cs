namespace MA.UI
{
    /// <summary>
    /// The program's texts, read from ResourceText.resx in the thread's UI culture.
    /// </summary>
    public class ResourceText
    {
        /// <summary>
        /// Created on first use and then reused for every text.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new System.Resources.ResourceManager("MA.UI.ResourceText", typeof(ResourceText).Assembly);
                return resourceManager;
            }
        }

        /// <summary>
        /// GetString without a culture uses the thread's CurrentUICulture, falling back to the
        /// neutral resources, and gives null for a key missing there. Each property looks its text
        /// up anew, so a later change of the UI culture shows in later reads. Each key string must
        /// match its entry in ResourceText.resx exactly; renaming a property alone does not rename
        /// the entry.
        /// </summary>
        public static string Aborted { get { return ResourceManager.GetString("Aborted"); } }
        public static string Activate { get { return ResourceManager.GetString("Activate"); } }
        public static string ArchiveStatus { get { return ResourceManager.GetString("ArchiveStatus"); } }
        public static string AviVideoFiles { get { return ResourceManager.GetString("AviVideoFiles"); } }
        public static string BackupComplete { get { return ResourceManager.GetString("BackupComplete"); } }
        public static string BackupCompleted { get { return ResourceManager.GetString("BackupCompleted"); } }
        public static string BackupInProgress { get { return ResourceManager.GetString("BackupInProgress"); } }
        public static string BackupIsComplete { get { return ResourceManager.GetString("BackupIsComplete"); } }
        public static string BackupProgress { get { return ResourceManager.GetString("BackupProgress"); } }
        public static string BackupSuspended { get { return ResourceManager.GetString("BackupSuspended"); } }
        public static string ClickForProperties { get { return ResourceManager.GetString("ClickForProperties"); } }
        public static string Completed { get { return ResourceManager.GetString("Completed"); } }
        public static string Configuration { get { return ResourceManager.GetString("Configuration"); } }
        public static string ConfirmRestartBackup { get { return ResourceManager.GetString("ConfirmRestartBackup"); } }
        public static string Continuous { get { return ResourceManager.GetString("Continuous"); } }
        public static string Crawling { get { return ResourceManager.GetString("Crawling"); } }
        public static string Daily { get { return ResourceManager.GetString("Daily"); } }
        public static string ErrorCreatingBramevioVirtualDriveShortcut { get { return ResourceManager.GetString("ErrorCreatingBramevioVirtualDriveShortcut"); } }
        public static string ExcelDocuments { get { return ResourceManager.GetString("ExcelDocuments"); } }
        public static string ExtensionsNotIncludedAbove { get { return ResourceManager.GetString("ExtensionsNotIncludedAbove"); } }
        public static string FailedLoginNetworkDown { get { return ResourceManager.GetString("FailedLoginNetworkDown"); } }
        public static string FastPCSpeed { get { return ResourceManager.GetString("FastPCSpeed"); } }
        public static string FileNotInQueue { get { return ResourceManager.GetString("FileNotInQueue"); } }
        public static string Files { get { return ResourceManager.GetString("Files"); } }
        public static string FlacSongs { get { return ResourceManager.GetString("FlacSongs"); } }
        public static string Hourly { get { return ResourceManager.GetString("Hourly"); } }
        public static string Hours { get { return ResourceManager.GetString("Hours"); } }
        public static string HttpsCertificateWarning { get { return ResourceManager.GetString("HttpsCertificateWarning"); } }
        public static string InitializingBackup { get { return ResourceManager.GetString("InitializingBackup"); } }
        public static string JpegPhotos { get { return ResourceManager.GetString("JpegPhotos"); } }
        public static string LowerFilePriority { get { return ResourceManager.GetString("LowerFilePriority"); } }
        public static string LowerFilePriorityForExtension { get { return ResourceManager.GetString("LowerFilePriorityForExtension"); } }
        public static string ManualUploadingFileFromShellExtension { get { return ResourceManager.GetString("ManualUploadingFileFromShellExtension"); } }
        public static string MediumPCSpeed { get { return ResourceManager.GetString("MediumPCSpeed"); } }
        public static string MenuActivate { get { return ResourceManager.GetString("MenuActivate"); } }
        public static string MenuExit { get { return ResourceManager.GetString("MenuExit"); } }
        public static string MenuStatus { get { return ResourceManager.GetString("MenuStatus"); } }
        public static string MenuSuspend { get { return ResourceManager.GetString("MenuSuspend"); } }
        public static string Minutes { get { return ResourceManager.GetString("Minutes"); } }
        public static string Monthly { get { return ResourceManager.GetString("Monthly"); } }
        public static string Mp3Songs { get { return ResourceManager.GetString("Mp3Songs"); } }
        public static string MyLiveDrive { get { return ResourceManager.GetString("MyLiveDrive"); } }
        public static string NefPhotos { get { return ResourceManager.GetString("NefPhotos"); } }
        public static string OggSongs { get { return ResourceManager.GetString("OggSongs"); } }
        public static string Open { get { return ResourceManager.GetString("Open"); } }
        public static string OpenLocalFolder { get { return ResourceManager.GetString("OpenLocalFolder"); } }
        public static string PdfDocuments { get { return ResourceManager.GetString("PdfDocuments"); } }
        public static string PgpDocuments { get { return ResourceManager.GetString("PgpDocuments"); } }
        public static string PowerpointPresentations { get { return ResourceManager.GetString("PowerpointPresentations"); } }
        public static string ProgramName { get { return ResourceManager.GetString("ProgramName"); } }
        public static string QuicktimeVideoFiles { get { return ResourceManager.GetString("QuicktimeVideoFiles"); } }
        public static string RenewAccount { get { return ResourceManager.GetString("RenewAccount"); } }
        public static string Running { get { return ResourceManager.GetString("Running"); } }
        public static string ScanInProgress { get { return ResourceManager.GetString("ScanInProgress"); } }
        public static string ServerErrorMessage { get { return ResourceManager.GetString("ServerErrorMessage"); } }
        public static string ShowServerResponse { get { return ResourceManager.GetString("ShowServerResponse"); } }
        public static string SlowPCSpeed { get { return ResourceManager.GetString("SlowPCSpeed"); } }
        public static string Starting { get { return ResourceManager.GetString("Starting"); } }
        public static string Suspend { get { return ResourceManager.GetString("Suspend"); } }
        public static string Suspended { get { return ResourceManager.GetString("Suspended"); } }
        public static string Suspending { get { return ResourceManager.GetString("Suspending"); } }
        public static string TextDocuments { get { return ResourceManager.GetString("TextDocuments"); } }
        public static string ThrottleAuto { get { return ResourceManager.GetString("ThrottleAuto"); } }
        public static string ThrottleFastBackup { get { return ResourceManager.GetString("ThrottleFastBackup"); } }
        public static string ThrottleMediumBackup { get { return ResourceManager.GetString("ThrottleMediumBackup"); } }
        public static string ThrottleSlowBackup { get { return ResourceManager.GetString("ThrottleSlowBackup"); } }
        public static string ThrottleVeryFastBackup { get { return ResourceManager.GetString("ThrottleVeryFastBackup"); } }
        public static string ThrottleVerySlowBackup { get { return ResourceManager.GetString("ThrottleVerySlowBackup"); } }
        public static string Transferring { get { return ResourceManager.GetString("Transferring"); } }
        public static string TrayMenuSearch { get { return ResourceManager.GetString("TrayMenuSearch"); } }
        public static string TrialBackupCompleted { get { return ResourceManager.GetString("TrialBackupCompleted"); } }
        public static string TrialVersion { get { return ResourceManager.GetString("TrialVersion"); } }
        public static string UntilBackupCompletes { get { return ResourceManager.GetString("UntilBackupCompletes"); } }
        public static string WaitForProgramShuttingDown { get { return ResourceManager.GetString("WaitForProgramShuttingDown"); } }
        public static string WaitingForNewFiles { get { return ResourceManager.GetString("WaitingForNewFiles"); } }
        public static string Weekly { get { return ResourceManager.GetString("Weekly"); } }
        public static string WmaSongs { get { return ResourceManager.GetString("WmaSongs"); } }
        public static string WmvVideoFiles { get { return ResourceManager.GetString("WmvVideoFiles"); } }
        public static string WordDocuments { get { return ResourceManager.GetString("WordDocuments"); } }
        public static string WorkingOn { get { return ResourceManager.GetString("WorkingOn"); } }
        public static string NewVersionAvailable { get { return ResourceManager.GetString("NewVersionAvailable"); } }
        public static string NoNewVersion { get { return ResourceManager.GetString("NoNewVersion"); } }
        public static string WizardHaveAccount { get { return ResourceManager.GetString("WizardHaveAccount"); } }
        public static string WizardHaveScratchcard { get { return ResourceManager.GetString("WizardHaveScratchcard"); } }
        public static string WizardFreeTrial { get { return ResourceManager.GetString("WizardFreeTrial"); } }
        public static string WizardUserName { get { return ResourceManager.GetString("WizardUserName"); } }
        public static string WizardPassword { get { return ResourceManager.GetString("WizardPassword"); } }
        public static string WizardScratchcardCode { get { return ResourceManager.GetString("WizardScratchcardCode"); } }
        public static string WizardNewAccountHint { get { return ResourceManager.GetString("WizardNewAccountHint"); } }
        public static string WizardChooseFolders { get { return ResourceManager.GetString("WizardChooseFolders"); } }
        public static string WizardChecking { get { return ResourceManager.GetString("WizardChecking"); } }
        public static string WizardBack { get { return ResourceManager.GetString("WizardBack"); } }
        public static string WizardNext { get { return ResourceManager.GetString("WizardNext"); } }
        public static string WizardFinish { get { return ResourceManager.GetString("WizardFinish"); } }
        public static string WizardCancel { get { return ResourceManager.GetString("WizardCancel"); } }
        public static string ScratchcardAlreadyUsed { get { return ResourceManager.GetString("ScratchcardAlreadyUsed"); } }
        public static string ScratchcardNotValid { get { return ResourceManager.GetString("ScratchcardNotValid"); } }
        public static string UsernameAlreadyInUse { get { return ResourceManager.GetString("UsernameAlreadyInUse"); } }
        public static string Statistics { get { return ResourceManager.GetString("Statistics"); } }
        public static string FailuresReport { get { return ResourceManager.GetString("FailuresReport"); } }
        public static string StatisticName { get { return ResourceManager.GetString("StatisticName"); } }
        public static string StatisticValue { get { return ResourceManager.GetString("StatisticValue"); } }
        public static string StatFilesBackedUp { get { return ResourceManager.GetString("StatFilesBackedUp"); } }
        public static string StatFilesEverBackedUp { get { return ResourceManager.GetString("StatFilesEverBackedUp"); } }
        public static string StatBytesBackedUp { get { return ResourceManager.GetString("StatBytesBackedUp"); } }
        public static string StatSpeed { get { return ResourceManager.GetString("StatSpeed"); } }
        public static string StatSpeedIntraTransfer { get { return ResourceManager.GetString("StatSpeedIntraTransfer"); } }
        public static string StatTimeToFinish { get { return ResourceManager.GetString("StatTimeToFinish"); } }
        public static string StatBackupFolders { get { return ResourceManager.GetString("StatBackupFolders"); } }
        public static string StatExcludeFolders { get { return ResourceManager.GetString("StatExcludeFolders"); } }
        public static string StatSessionStart { get { return ResourceManager.GetString("StatSessionStart"); } }
        public static string StatFilesTransferred { get { return ResourceManager.GetString("StatFilesTransferred"); } }
        public static string StatFilesAlreadyThere { get { return ResourceManager.GetString("StatFilesAlreadyThere"); } }
        public static string StatFilesFailed { get { return ResourceManager.GetString("StatFilesFailed"); } }
        public static string StatSegmentsSent { get { return ResourceManager.GetString("StatSegmentsSent"); } }
        public static string StatSegmentsFailed { get { return ResourceManager.GetString("StatSegmentsFailed"); } }
        public static string StatCrawlingStarted { get { return ResourceManager.GetString("StatCrawlingStarted"); } }
        public static string StatCrawlingFinished { get { return ResourceManager.GetString("StatCrawlingFinished"); } }
        public static string ColumnFile { get { return ResourceManager.GetString("ColumnFile"); } }
        public static string ColumnResult { get { return ResourceManager.GetString("ColumnResult"); } }
        public static string ColumnLastAttempt { get { return ResourceManager.GetString("ColumnLastAttempt"); } }
        public static string ColumnSize { get { return ResourceManager.GetString("ColumnSize"); } }
    }
}
