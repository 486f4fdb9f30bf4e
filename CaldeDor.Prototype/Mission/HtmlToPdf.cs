/*
 * Runs a mission that writes an HTML string to a PDF file at FilePath through a WordOperator, and
 * reports the outcome by raising OnMissionComplete with a status and a JSON message. MissionStart
 * checks in a fixed order: a non-blank path, the file-name characters (filtered in place), the PDF
 * format, a 255-character name limit, then an installed office suite. The first failed check
 * raises an Error event and returns. Callers set FilePath and Html before calling MissionStart,
 * and any exception is logged and reported as Error.
 */
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;
using Newtonsoft.Json.Linq;
using System;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 任务：将HTML字符串转换成PDF文件
    /// </summary>
    public class HtmlToPdf: IMission
    {
        /// <summary>
        /// 文件绝对路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// HTML字符串
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// The no-op delegate lets the event be raised with no subscribers and without a null
        /// check.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// Both properties start empty rather than null, so an unset path fails MissionCheckParam
        /// as blank.
        /// </summary>
        public HtmlToPdf()
        {
            FilePath = String.Empty;
            Html = String.Empty;
        }

        /// <summary>
        /// Only FilePath is required; an empty Html still passes.
        /// </summary>
        public bool MissionCheckParam()
        {
            if (String.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }
            return true;
        }

        public void MissionStart()
        {
            try
            {
                if (!MissionCheckParam())
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)
                        ),
                    });

                    return;
                }

                // FilePath is overwritten with the filtered value, so the later checks, the export
                // and the success message all use the filtered path.
                if (!Misc.ValidFileNameChar(FilePath))
                {
                    FilePath = Misc.FilterFileNameChar(FilePath);
                }

                if (!FileFormat.IsFormat<PdfFormat>(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.FileFormatError)
                        ),
                    });

                    return;
                }

                // The same 255 limit is passed both to the length check and into the error
                // message.
                if (!Misc.ValidFileNameLength(FilePath, 255))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", string.Format(MissionMessage.FileNameLengthExceed, 255))
                        ),
                    });

                    return;
                }

                // Having either Kingsoft or Microsoft Office installed is enough to continue.
                if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.OfficeNotInstalled)
                        ),
                    });

                    return;
                }

                using (var wordOperator = new WordOperator())
                {
                    wordOperator.HtmlToPdf(FilePath, Html);
                    // The success event is raised inside the using block, before the operator is
                    // disposed.
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(
                            new JProperty("message", string.Format(MissionMessage.FileExportTo, FilePath))
                        ),
                    });
                }
            }
            catch (Exception ex)
            {
                // The catch also covers the success event, so a handler that throws there causes a
                // second event, with Error status, after the Success one.
                ExceptionLog.Log(ex);

                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                            new JProperty("message", MissionMessage.ExceptionError)
                        ),
                });
            }
        }
    }
}
