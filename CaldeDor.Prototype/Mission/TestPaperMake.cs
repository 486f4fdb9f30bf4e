/*
 * Prepares test data and launches an external program to build a test paper, finding the program
 * through a registry entry. MissionStart checks nine required values and turns Json and the
 * optional Xml into file paths. A value that ends in .json or .xml is used directly if the file
 * exists; otherwise the text is written to the cache folder. The program's location is read from a
 * subkey under HKEY_CLASSES_ROOT. The program is started hidden with every value wrapped by
 * QuoteArgument, and OperationCompleted is reported once the process exits.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 生成试卷
    /// </summary>
    public class TestPaperMake : IMission
    {
        /// <summary>
        /// 上传的测试Json或zip文件URL（必选）
        /// </summary>
        public String ApiPath { get; set; }
        /// <summary>
        /// 文件上传URL（必选）
        /// </summary>
        public String FileUploadPath { get; set; }
        /// <summary>
        /// 下载文件URL（必选）
        /// </summary>
        public String DownloadPath { get; set; }
        /// <summary>
        /// 令牌（必选）
        /// </summary>
        public String SchoolToken { get; set; }
        /// <summary>
        /// 学校代码（必选）
        /// </summary>
        public String SchoolCode { get; set; }
        /// <summary>
        /// 动作验证码（必选）
        /// </summary>
        public String ActionCode { get; set; }
        /// <summary>
        /// 测试ID（必选）
        /// </summary>
        public String TestId { get; set; }
        /// <summary>
        /// 测试Json（必选）
        /// </summary>
        public String Json { get; set; }
        /// <summary>
        /// 生成模式（必选）
        /// </summary>
        public String Mode;
        /// <summary>
        /// 测试Xml（非必选）
        /// </summary>
        public String Xml { get; set; }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// 构造函数
        /// </summary>
        public TestPaperMake()
            : base()
        {
            // Every value, Mode included, starts empty so that validation fails until the caller
            // sets it; Xml is not checked, so it stays optional.
            ApiPath = String.Empty;
            FileUploadPath = String.Empty;
            DownloadPath = String.Empty;
            SchoolToken = String.Empty;
            SchoolCode = String.Empty;
            ActionCode = String.Empty;
            TestId = String.Empty;
            Json = String.Empty;
            Mode = String.Empty;
            Xml = String.Empty;
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            //参数的有效性判断
            if (String.IsNullOrWhiteSpace(ApiPath))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(FileUploadPath))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(DownloadPath))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(SchoolToken))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(SchoolCode))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(ActionCode))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(TestId))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(Json))
            {
                return false;
            }
            // Mode is a public field rather than a property, but it is required like the rest and
            // is passed as the ninth argument.
            if (String.IsNullOrWhiteSpace(Mode))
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

                string jsonFilePath = String.Empty;
                string xmlFilePath = String.Empty;

                // A cache folder is taken even when both Json and Xml turn out to be paths and
                // nothing is written to it.
                string cachePath = Cache.AddItem();

                // A value ending in ".json" in any case is taken as a path to an existing file;
                // anything else is taken as JSON text. For example, C:\t\a.JSON is used as is,
                // while "{...}" is written to json.json in the cache folder.
                if (Json.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
                {
                    jsonFilePath = Json;
                    if (!File.Exists(jsonFilePath))
                    {
                        OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileNotExisted, "传入的json")))
                        });
                        return;
                    }
                }
                else
                {
                    jsonFilePath = cachePath + "json.json";
                    // The text is written with UTF-8 so the external program reads the same
                    // characters that were passed in.
                    File.WriteAllText(jsonFilePath, Json, Encoding.UTF8);
                }

                // When Xml is empty or whitespace, xmlFilePath stays empty and the tenth argument
                // is left off.
                if (!String.IsNullOrWhiteSpace(Xml))
                {
                    if (Xml.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        xmlFilePath = Xml;
                        if (!File.Exists(xmlFilePath))
                        {
                            OnMissionComplete(this, new MissionCompleteEventArgs()
                            {
                                Status = MissionStatus.Error,
                                Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileNotExisted, "传入的xml")))
                            });
                            return;
                        }
                    }
                    else
                    {
                        // Inline XML goes to xml.xml in the same cache folder as the JSON.
                        xmlFilePath = cachePath + "xml.xml";
                        File.WriteAllText(xmlFilePath, Xml, Encoding.UTF8);
                    }
                }
                string K12ScorePaperPath;
                // A missing subkey and a subkey without a "URL Protocol" value both lead to
                // ApplicationRequiredNotInstalled.
                using (RegistryKey K12ScorePaper = Registry.ClassesRoot.OpenSubKey("K12ScorePaper"))
                {
                    if (K12ScorePaper == null || K12ScorePaper.GetValue("URL Protocol") == null)
                    {
                        OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(new JProperty("message", string.Format(MissionMessage.ApplicationRequiredNotInstalled, "K12ScorePaper")))
                        });
                        return;
                    }
                    // The value of "URL Protocol" is used as the executable path, and the key is
                    // closed before the process starts.
                    K12ScorePaperPath = K12ScorePaper.GetValue("URL Protocol") as String;
                }
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = K12ScorePaperPath;

                    // The arguments are positional, so their order must match what the program
                    // expects; each value is quoted so that spaces in paths or tokens stay inside
                    // one argument.
                    process.StartInfo.Arguments = " " + QuoteArgument(ApiPath) + " " + QuoteArgument(FileUploadPath) + " " + QuoteArgument(DownloadPath) + " " + QuoteArgument(SchoolToken) + " " + QuoteArgument(SchoolCode) + " " + QuoteArgument(ActionCode) + " " + QuoteArgument(TestId) + " " + QuoteArgument(jsonFilePath) + " " + QuoteArgument(Mode);

                    if (!String.IsNullOrWhiteSpace(xmlFilePath))
                    {
                        process.StartInfo.Arguments += " " + QuoteArgument(xmlFilePath);
                    }

                    // UseShellExecute must be false for the stream redirection and CreateNoWindow
                    // to take effect.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;

                    process.Start();
                    // 读走输出，免得管道写满后程序阻塞
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // WaitForExit has no timeout, so the calling thread stays blocked until the
                    // program ends, and the success event follows whatever the process did.
                    process.WaitForExit();
                }

                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = new JObject(new JProperty("message", MissionMessage.OperationCompleted))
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
        /// 命令行参数加引号并转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteArgument(string value)
        {
            // Backslashes are counted and written only once the next character shows how they will
            // be read. Before a quote they are doubled, and one more escapes the quote. Before any
            // other character they pass through unchanged. At the end they are doubled because the
            // closing quote follows. For example, a"b becomes "a\"b", C:\dir\ becomes "C:\dir\\",
            // and null becomes "".
            StringBuilder builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? String.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // With n pending backslashes, 2n+1 are written: the first 2n give n literal
                    // backslashes and the last escapes the quote, so \" becomes \\\".
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes not followed by a quote have no special meaning, so they are
                    // copied one for one: C:\a stays C:\a.
                    builder.Append('\\', backslashes);
                }
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: a\ becomes
            // "a\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
