/*
 * Produces uppercase hexadecimal MD5 or SHA1 digests of UTF-8 strings, of files and of the current
 * clock tick, all formatted by ByteArrayToHexString. Files larger than 1 MiB are digested from
 * their first and last kilobyte only, so a file result is a sampled fingerprint rather than a
 * digest of the full content.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CaldeDor.Prototype.Utility
{
    public static class Hash
    {
        public static string MD5File(string filePath, bool withMinus = false)
        {
            return HashFile(filePath, MD5.Create(), withMinus);
        }

        public static string SHA1File(string filePath, bool withMinus = false)
        {
            return HashFile(filePath, SHA1.Create(), withMinus);
        }

        public static string MD5String(string str, bool withMinus = false)
        {
            return HashString(str, MD5.Create(), withMinus);
        }

        public static string SHA1String(string str, bool withMinus = false)
        {
            return HashString(str, SHA1.Create(), withMinus);
        }

        /// <summary>
        /// Hashes the decimal text of DateTime.Now.Ticks, so two reads within the same tick return
        /// the same string.
        /// </summary>
        public static string MD5TickHash
        {
            get
            {
                return HashString(DateTime.Now.Ticks.ToString(), MD5.Create());
            }
        }

        public static string SHA1TickHash
        {
            get
            {
                return HashString(DateTime.Now.Ticks.ToString(), SHA1.Create());
            }
        }

        private static string HashString(string str, HashAlgorithm algorithm, bool withMinus = false)
        {
            // UTF-8 bytes are used, so the result does not depend on the system's default code
            // page.
            byte[] buf = Encoding.UTF8.GetBytes(str);
            return ByteArrayToHexString(algorithm.ComputeHash(buf), withMinus);
        }

        private static string HashFile(string filePath, HashAlgorithm algorithm, bool withMinus)
        {
            // A missing file yields an empty string instead of a digest.
            if (!File.Exists(filePath)) { return string.Empty; }

            FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            byte[] buf;

            // Example: a 5 MiB file of 5242880 bytes is hashed over bytes 0 to 1023 followed by
            // bytes 5241856 to 5242879. A file of exactly 1048576 bytes is still hashed in full.
            if (file.Length > 1024 * 1024)
            {
                byte[] headBuf = new byte[1024];
                byte[] tailBuf = new byte[1024];
                file.Read(headBuf, 0, 1024);
                file.Position = file.Length - 1024;
                file.Read(tailBuf, 0, 1024);
                MemoryStream ms = new MemoryStream();
                ms.Write(headBuf, 0, 1024);
                ms.Write(tailBuf, 0, 1024);
                ms.Position = 0;
                buf = algorithm.ComputeHash(ms);
                ms.Close();
            }
            else
            {
                buf = algorithm.ComputeHash(file);
            }

            file.Close();

            return ByteArrayToHexString(buf, withMinus);
        }

        private static string ByteArrayToHexString(byte[] buf, bool withMinus)
        {
            // BitConverter gives uppercase pairs joined by hyphens. An MD5 digest is 47 characters
            // with the hyphens and 32 without; a SHA1 digest is 59 and 40.
            if (withMinus)
            {
                return BitConverter.ToString(buf);
            }
            else
            {
                return BitConverter.ToString(buf).Replace("-", "");
            }
        }
    }
}
