using System.IO;

namespace MA.Tests
{
    /// <summary>
    /// Folders the tests make their files in: under the build output, not under the temporary
    /// folder, which the program never backs up.
    /// </summary>
    static class TestFolders
    {
        public static string Root
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(TestFolders).Assembly.Location), "testdata"); }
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
