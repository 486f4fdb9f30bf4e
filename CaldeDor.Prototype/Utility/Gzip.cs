/*
 * Compresses or decompresses a whole file into another file in the gzip format by copying through
 * a fixed byte buffer. The two-argument overloads only supply an 8192-byte buffer, and in every
 * case the output file is created or overwritten.
 */
using System.IO;
using System.IO.Compression;

namespace CaldeDor.Prototype.Utility
{
    public static class Gzip
    {
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inputPath">要压缩的文件</param>
        /// <param name="outputPath">压缩后的文件</param>
        public static void Compress(string inputPath, string outputPath)
        {
            Compress(inputPath, outputPath, 8192);  //2^13
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inputPath">要压缩的文件</param>
        /// <param name="outputPath">压缩后的文件</param>
        /// <param name="bufferSize">缓冲区大小</param>
        public static void Compress(string inputPath, string outputPath, int bufferSize)
        {
            var buffer = new byte[bufferSize];
            // The streams are disposed innermost first, so the GZipStream writes its final block
            // and trailer into output before output is closed.
            using (var input = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                using (var output = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                    using (var gzipStream = new GZipStream(output, CompressionMode.Compress))
                    {
                        int count;
                        // Read returns the bytes actually read, which may be fewer than
                        // bufferSize, so only count bytes are written. A return of 0 ends the
                        // loop, and a bufferSize of 0 copies nothing.
                        while ((count = input.Read(buffer, 0, bufferSize)) > 0)
                        {
                            gzipStream.Write(buffer, 0, count);
                        }
                    }
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="inputPath">要解压的文件</param>
        /// <param name="outputPath">解压后的文件</param>
        public static void Decompress(string inputPath, string outputPath)
        {
            Decompress(inputPath, outputPath, 8192);  //2^13
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="inputPath">要解压的文件</param>
        /// <param name="outputPath">解压后的文件</param>
        /// <param name="bufferSize">缓冲区大小</param>
        public static void Decompress(string inputPath, string outputPath, int bufferSize)
        {
            var buffer = new byte[bufferSize];
            using (var input = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                using (var output = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                    using (var gzipStream = new GZipStream(input, CompressionMode.Decompress))
                    {
                        int count;
                        // Loops until the decompressing stream reports the end of data by
                        // returning 0.
                        while ((count = gzipStream.Read(buffer, 0, bufferSize)) > 0)
                        {
                            output.Write(buffer, 0, count);
                        }
                    }
        }
    }
}
