/*
 * Reverses TestExport: it extracts a test archive into a new cache folder and returns the paths of
 * its test.json and test.xml, plus the JSON text. MissionStart validates FilePath and its format,
 * then opens the zip. It extracts only if EntriesInsideFolder confirms that every entry resolves
 * inside the cache folder. After extraction both files must exist, and the JSON is read as UTF-8
 * into the success event alongside the two paths.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 测试导入
    /// </summary>
    public class TestImport : IMission
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// 构造函数
        /// </summary>
        public TestImport()
            : base()
        {
            // FilePath starts empty so that validation fails until the caller sets it.
            FilePath = String.Empty;
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            //参数的有效性判断
            if (String.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 任务开始
        /// </summary>
        public void MissionStart()
        {
            try
            {
                //参数验证
                if (!MissionCheckParam())
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty))
                    });
                    return;
                }

                if (!FileFormat.IsFormat<TestFormat>(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.FileFormatError))
                    });
                    return;
                }

                // Each import gets its own folder from Cache.AddItem, and the expected file paths
                // are built before extraction so they can be checked afterwards.
                string cachePath = Cache.AddItem();
                string jsonFilePath = cachePath + "test.json";
                string xmlFilePath = cachePath + "test.xml";

                using (ZipFile zip = new ZipFile(FilePath))
                {
                    // The whole archive is checked before anything is written; a single entry that
                    // leads outside the folder rejects the file with FileFormatError, and nothing
                    // is extracted.
                    if (!EntriesInsideFolder(zip, cachePath))
                    {
                        OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(new JProperty("message", MissionMessage.FileFormatError))
                        });
                        return;
                    }
                    // OverwriteSilently lets extraction replace files already in the folder, for
                    // example a duplicate entry name, without raising an error.
                    zip.ExtractAll(cachePath, ExtractExistingFileAction.OverwriteSilently);
                }

                // Archives that extract cleanly but lack either fixed name, such as one holding
                // data.json, fail here with FileHandleFail.
                if (!File.Exists(jsonFilePath) || !File.Exists(xmlFilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileHandleFail, String.Empty)))
                    });
                    return;
                }

                // The XML is returned only as a path, while the JSON is returned both as a path
                // and as text read with UTF-8.
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data =
                        new JObject(
                            new JProperty("jsonFilePath", jsonFilePath),
                            new JProperty("xmlFilePath", xmlFilePath),
                            new JProperty("json", File.ReadAllText(jsonFilePath, Encoding.UTF8))
                        )
                });
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError))
                });
            }
        }

        /// <summary>
        /// 检查压缩包内所有条目解压后均位于目标目录内
        /// </summary>
        /// <param name="zip"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private static bool EntriesInsideFolder(ZipFile zip, string folder)
        {
            // GetFullPath turns the folder into an absolute path; an empty or null folder falls
            // back to the current directory.
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator stops a sibling folder with the same prefix from passing:
                // with base C:\cache\a\ the path C:\cache\ab\x is rejected, while a bare
                // C:\cache\a would accept it.
                basePath += Path.DirectorySeparatorChar;
            }
            foreach (ZipEntry entry in zip)
            {
                // Leading slashes are removed so that Path.Combine does not treat the entry as
                // rooted and drop basePath: "/test.json" becomes "test.json".
                string name = (entry.FileName ?? String.Empty).TrimStart('/', '\\');
                // GetFullPath collapses ".." segments, so "../x.txt" under C:\cache\a\ resolves to
                // C:\cache\x.txt and fails the prefix test.
                string target = Path.GetFullPath(Path.Combine(basePath, name));
                // The second test accepts an entry that resolves to the base folder itself, such
                // as ".", whose full path lacks the trailing separator; the comparisons ignore
                // case.
                if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                    && !String.Equals(target + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
