/*
 * Converts one named worksheet of a spreadsheet file to HTML. The caller sets FilePath and
 * SheetName, then calls MissionStart. MissionStart runs a chain of guards in a fixed order:
 * required values, file format, file not in use, file name length, office suite present. It stops
 * at the first guard that fails and raises an error event with a matching message. Only after
 * every guard passes does an ExcelOperator open the file and produce the HTML, which is sent in
 * the "html" property of the success event; any exception is logged and reported as a generic
 * error.
 */
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// Excel转换为Html
    /// </summary>
    public class ExcelToHtml : IMission
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 工作表名称
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExcelToHtml()
            : base()
        {
            // Both values start empty rather than null, so MissionCheckParam fails until the
            // caller sets them.
            FilePath = String.Empty;
            SheetName = String.Empty;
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
                // Whitespace counts as missing: "  " is rejected just like "".
                return false;
            }
            if (String.IsNullOrWhiteSpace(SheetName))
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

                // The format is checked before the in-use and length checks, so a wrong extension
                // reports FileFormatError even when the file is also locked.
                if (!FileFormat.IsFormat<ExcelFormat>(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.FileFormatError))
                    });
                    return;
                }

                // A file that is held open elsewhere is reported with FileOpened, with the path
                // filled into the message.
                if (Misc.IsFileIsUsed(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileOpened, FilePath)))
                    });
                    return;
                }

                // 255 is both the limit passed to the check and the number shown in the message,
                // so the two must be changed together.
                if (!Misc.ValidFileNameLength(FilePath, 255))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileNameLengthExceed, 255)))
                    });
                    return;
                }

                // The suite check comes last, so bad input is reported before a missing suite.
                if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.OfficeNotInstalled))
                    });
                    return;
                }

                // The event is raised inside the using block, so the operator is disposed only
                // after the OnMissionComplete handlers return.
                using (ExcelOperator excelOperator = new ExcelOperator(FilePath, false))
                {
                    string html = excelOperator.ExcelToHtml(SheetName);
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(new JProperty("html", html))
                    });
                }
            }
            catch (Exception e)
            {
                // Any failure in the checks, in opening the file or in converting it lands here,
                // so the caller sees a generic ExceptionError message and the details go only to
                // the log.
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
