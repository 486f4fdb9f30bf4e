/*
 * Builds a zip export of a test by downloading its JSON and XML data files and packing them
 * together. MissionStart validates the three settings and replaces FilePath with a filtered
 * version if it holds characters Misc rejects. It then checks the target against the test format
 * and downloads both URLs into a fresh cache folder under fixed names. Both files are zipped into
 * FilePath, and the success message names the output path.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;

using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 测试导出
    /// </summary>
    public class TestExport : IMission
    {
        /// <summary>
        /// 测试数据xml文件URL
        /// </summary>
        public String XmlFileUrl { get; set; }
        /// <summary>
        /// 测试数据json文件
        /// </summary>
        public String JsonFileUrl { get; set; }
        /// <summary>
        /// 保存的文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// 构造函数
        /// </summary>
        public TestExport()
            : base()
        {
            // All values start empty, so MissionCheckParam fails until the caller sets the two
            // URLs and the target path.
            XmlFileUrl = String.Empty;
            JsonFileUrl = String.Empty;
            FilePath = String.Empty;
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            //参数的有效性判断
            if (String.IsNullOrWhiteSpace(XmlFileUrl))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(JsonFileUrl))
            {
                return false;
            }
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

                //过滤特殊字符
                if (!Misc.ValidFileNameChar(FilePath))
                {
                    // The property itself is overwritten, so after MissionStart the caller sees
                    // the filtered path, and the format check below runs on it.
                    FilePath = Misc.FilterFileNameChar(FilePath);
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

                // The cache path is joined to the file names by plain concatenation, so it must
                // already end with a directory separator.
                string cachePath = Cache.AddItem();
                // The fixed names test.json and test.xml are the ones TestImport looks for after
                // extracting, so the two classes must stay in step.
                string jsonFilePath = cachePath + "test.json";
                string xmlFilePath = cachePath + "test.xml";

                WebClient client = new WebClient();
                // DownloadFile throws on network or HTTP failures, which lands in the catch block;
                // the exists check below covers files still missing after the calls return.
                client.DownloadFile(JsonFileUrl, jsonFilePath);
                client.DownloadFile(XmlFileUrl, xmlFilePath);

                if (!File.Exists(jsonFilePath) || !File.Exists(xmlFilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileDownloadFail, String.Empty)))
                    });
                    return;
                }

                using (ZipFile zip = new ZipFile())
                {
                    // "/" places both files at the archive root under their own names, which is
                    // where TestImport expects them.
                    zip.AddFile(jsonFilePath, "/");
                    zip.AddFile(xmlFilePath, "/");
                    zip.Save(FilePath);
                }

                // The message carries the path actually used, which may differ from the one passed
                // in because of the filtering above.
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileExportTo, FilePath)))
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
    }
}
