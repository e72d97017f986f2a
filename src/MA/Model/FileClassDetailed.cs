namespace MA.Model
{
    /// <summary>
    /// File types as BackupFileClasses lists them (upper case), and the score sets that
    /// BackupPriorityMetric gives them (camel case).
    /// </summary>
    public enum FileClassDetailed
    {
        POWERPOINT,
        WORDPROCESSOR,
        TEXTFILE,
        PICTUREFILE,
        PICTUREWORKFILE,
        MOVIEFILE,
        MUSICFILE,
        MUSIC_WORKFILE,
        CARTOON,
        SCRIPTFILE,
        BINARY_STUFF,
        WINDOWSLINK,
        Documents,
        CommonDocs,
        Programs,
        Audio,
        Pictures,
        Video,
        Games,
        Compressed,
        Backups,
        Torrents,
        Other,
        BackupDisabled
    }
}
