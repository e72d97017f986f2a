namespace MA.Model
{
    /// <summary>
    /// The three groups the main window counts; the values index the queue's counters (0 to 2).
    /// </summary>
    public enum FileClass
    {
        Documents = 0,
        Media = 1,
        Other = 2
    }
}
