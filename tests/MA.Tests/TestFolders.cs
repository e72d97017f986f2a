using System.IO;

namespace MA.Tests
{
    /// <summary>
    /// Folders the tests make their files in: in the user's home, since the program never backs up
    /// the temporary folder, where a checkout may be.
    /// </summary>
    static class TestFolders
    {
        public static string Root
        {
            get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "ma-test-data"); }
        }

        public static string Fresh(string name)
        {
            string folder = Path.Combine(Root, name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
