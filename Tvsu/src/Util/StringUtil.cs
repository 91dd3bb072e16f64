using System;
using System.IO;
using System.Security.Cryptography;

namespace Tvsu.Util
{
    public class StringUtil
    {
        /// <summary>
        /// True when the file's SHA-1, in hex, is crc; case is ignored.
        /// </summary>
        public static bool CheckFileCRC(string path, string crc)
        {
            using (FileStream stream = File.OpenRead(path))
            using (SHA1 sha1 = SHA1.Create())
            {
                string hash = BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "");
                return string.Equals(hash, crc, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
