namespace MA.Utility
{
    class UnitsFormatting
    {
        public const long KbBytes = 1024;
        public const long MbBytes = 1048576;
        public const long GbBytes = 1073741824;

        /// <summary>
        /// Picks the largest unit the size reaches and divides by it. For example, 1610612736 bytes
        /// is 1.5 Gb and shows as "1.5 Gb".
        /// </summary>
        public static string GetFileSizeFormatted(long fileSize)
        {
            if (fileSize >= GbBytes)
            {
                double converted = fileSize / (double)GbBytes;
                return converted.ToString(".#") + " Gb";
            }
            else if (fileSize >= MbBytes)
            {
                double converted = fileSize / (double)MbBytes;
                return converted.ToString(".#") + " Mb";
            }
            else if (fileSize >= KbBytes)
            {
                double converted = fileSize / (double)KbBytes;
                return converted.ToString(".#") + " Kb";
            }
            else
            {
                return fileSize.ToString() + " bytes";
            }
        }

        /// <summary>
        /// Uses the same units as file sizes, with "/s" appended.
        /// </summary>
        public static string GetTransferSpeedFormatted(long speed)
        {
            return GetFileSizeFormatted(speed) + "/s";
        }
    }
}
