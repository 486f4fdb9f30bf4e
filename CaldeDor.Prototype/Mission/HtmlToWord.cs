/*
 * Saves an HTML string as a Word document at a caller-given path and reports the outcome through
 * OnMissionComplete. A caller sets FilePath and Html, then calls MissionStart. MissionStart checks
 * the path and cleans its characters if needed, then requires a Word format and a file name within
 * 255 characters. It also checks that an office suite is installed before WordOperator writes the
 * file. Failures, exceptions included, are reported as Error events with a message; success puts
 * the final path into the message.
 */
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Mission
{
    public class HtmlToWord : IMission
    {
        /// <summary>
        /// 保存文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// HTML 字符串
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// Empty default handler lets the event be raised with no subscribers.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        public HtmlToWord()
        {
            FilePath = string.Empty;
            Html = string.Empty;
        }

        /// <summary>
        /// 必要的任务参数检查
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            // 文件的保存路径不能为空以及不能为 Empty 或仅包含空格
            if ((FilePath == null) || String.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }
            else
            {
                // Html is never checked, so an empty Html passes.
                return true;
            }
        }

        /// <summary>
        /// 开始转换任务
        /// </summary>
        public void MissionStart()
        {
            try
            {
                if (!MissionCheckParam())
                {
                    // 必要的参数检查不通过
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)),
                    });
                    return;
                }

                // When Misc.ValidFileNameChar rejects the path, FilePath itself is replaced by the
                // filtered text. The format and length checks, the export and the success message
                // then all use the filtered path, and the property keeps it after the call.
                if (!Misc.ValidFileNameChar(FilePath))
                {
                    FilePath = Misc.FilterFileNameChar(FilePath);
                }

                // Runs on the possibly filtered path; a path that is not a WordFormat ends with
                // FileFormatError before the office check.
                if (!FileFormat.IsFormat<WordFormat>(FilePath))
                {
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.FileFormatError)),
                    });
                    return;
                }

                // 检查文件名长度是否符合windows要求
                // windows支持文件的文件名最大长度为255个Unicode字符
                if (!Misc.ValidFileNameLength(FilePath, 255))
                {
                    // The same limit, 255, is formatted into FileNameLengthExceed so the message
                    // states the number that was checked.
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileNameLengthExceed, 255))),
                    });
                    return;
                }

                // Installation is checked after the path guards, so path errors are reported even
                // on a machine with no suite.
                if (!OfficeArtisan.KingsoftOfficeInstalled
                    && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    // 计算机上一个Office都未安装
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.OfficeNotInstalled)),
                    });
                    return;
                }

                // The success event is raised inside the using block, after HtmlToWord returns and
                // before the operator is disposed. An exception from the write skips it and goes
                // to the catch.
                using (var wordOperator = new WordOperator())
                {
                    wordOperator.HtmlToWord(FilePath, Html);

                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileExportTo, FilePath))),
                    });
                }
            }
            catch (Exception e)
            {
                // Logged before the event is raised, so the exception is recorded even if a
                // handler throws.
                ExceptionLog.Log(e);

                // 保存时发生错误
                this.OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError)),
                });
            }
        }
    }
}
