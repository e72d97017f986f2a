using System;
using System.IO;
using System.Security.Cryptography;

namespace MA
{
    /// <summary>
    /// Identifies a file by its content: the MD5 of its bytes, in hexadecimal.
    /// </summary>
    public class MemoID
    {
        private string stringID;

        public MemoID(string path)
        {
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (MD5 md5 = MD5.Create())
            {
                stringID = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }

        public string StringID
        {
            get { return stringID; }
        }
    }
}
