/*
 * Converts an in-memory Office document to an HTML string and reports the outcome through the
 * OnMissionComplete event instead of a return value. A caller sets Bytes and MimeType, then calls
 * MissionStart. MissionStart validates them, checks that an office suite is installed and maps the
 * MIME type to an extension. It may then ask the user to confirm a Word conversion, writes the
 * bytes to a cache file and hands that file to WordOperator, ExcelOperator or PowerPointOperator.
 * Every way out of MissionStart, exceptions included, raises the event with either an html or a
 * message property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    public class FileToHtml : IMission
    {
        public byte[] Bytes { get; set; }

        public string MimeType { get; set; }

        /// <summary>
        /// Initialised with an empty handler so the event can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        /// <summary>
        /// Only these six MIME types are supported. MissionStart indexes this map directly, so any
        /// other MimeType throws KeyNotFoundException, which its catch reports as ExceptionError.
        /// The mapped extension picks both the converter branch and the cache file's suffix.
        /// </summary>
        private Dictionary<string, string> mimeTypeToExtension = new Dictionary<string, string>
        {
            { "application/msword", ".doc" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx" },
            { "application/vnd.ms-excel", ".xls" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx" },
            { "application/vnd.ms-powerpoint", ".ppt" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx" },
        };

        /// <summary>
        /// Starts with an empty array and an empty string so MissionCheckParam fails until both are
        /// set, instead of meeting null.
        /// </summary>
        public FileToHtml()
        {
            Bytes = new byte[] { };
            MimeType = string.Empty;
        }

        /// <summary>
        /// Returns true only when Bytes holds at least one byte and MimeType is non-empty; whether
        /// MimeType is in the map is not checked here. A null Bytes makes the Length access throw,
        /// which MissionStart's catch turns into ExceptionError.
        /// </summary>
        public bool MissionCheckParam()
        {
            // 转换文件 Bytes 不能为空集合
            if (Bytes.Length == 0)
            {
                return false;
            }

            // 文件MIME类型不能为 null 或 Empty
            if (string.IsNullOrEmpty(MimeType))
            {
                return false;
            }

            return true;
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

                // Passes when at least one of the two installation flags is set.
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

                var extension = this.mimeTypeToExtension[MimeType];

                // 如果MimeType是Word文档格式那么视情况显示用户注意对话框
                if (extension == ".doc" || extension == ".docx")
                {
                    // 选择的厂商为WPS或者选中厂商为Microsoft Office并且Microsoft Office版本低于Microsoft Office 2007
                    if ((OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice) || (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice && OfficeArtisan.MicrosoftOfficeVersion < MicrosoftOfficeVersion.V2007))
                    {
                        // The user's choice gates the work. Cancel ends with OperationCanceled
                        // before anything is written to the cache, while any other result
                        // continues. The box is owned by ForegroundWindow.CurrentWindow.
                        if (MessageBox.Show(ForegroundWindow.CurrentWindow, MissionNotification.MissionWordToHtml, "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                        {
                            // 操作已取消
                            this.OnMissionComplete(this, new MissionCompleteEventArgs()
                            {
                                Status = MissionStatus.Error,
                                Data = new JObject(new JProperty("message", MissionMessage.OperationCanceled)),
                            });
                            return;
                        }
                    }
                }

                // The file gets a fresh GUID name plus the mapped extension, e.g. <guid>.docx,
                // under the path returned by Cache.AddItem. The operators therefore get a file
                // whose suffix matches its format, and repeated missions do not overwrite each
                // other.
                var path = Path.Combine(Cache.AddItem(), Guid.NewGuid() + this.mimeTypeToExtension[MimeType]);

                // The stream is closed before any operator opens the path, so the file is complete
                // and no longer held open for writing.
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    file.Write(Bytes, 0, Bytes.Length);
                }

                string result = string.Empty;

                if (extension == ".doc" || extension == ".docx")
                {
                    // retry must be assigned before being passed by ref. WordToHtml writes it
                    // back, and true means the attempt is to be repeated.
                    bool retry = false;
                    int retryCount = 0;

                    using (var wordOperator = new WordOperator(path, false))
                    {
                        result = wordOperator.WordToHtml(ref retry);
                    }

                    // 最大重试3次
                    while (retry && retryCount < 3)
                    {
                        using (var wordOperator = new WordOperator(path, false))
                        {
                            result = wordOperator.WordToHtml(ref retry);
                        }

                        retryCount++;
                    }

                    // 重试后仍未转换成功
                    if (retry)
                    {
                        this.OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(new JProperty("message", MissionMessage.ExceptionError)),
                        });

                        return;
                    }

                    // 转换完成
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(new JProperty("html", result)),
                    });

                    return;
                }
                else if (extension == ".xls" || extension == ".xlsx")
                {
                    // Unlike the Word branch, there is no retry, and the event is raised inside
                    // the using block, so handlers run before the operator is disposed.
                    using (var xlsOperator = new ExcelOperator(path, false))
                    {
                        result = xlsOperator.ExcelToHtml();

                        // 转换完成
                        this.OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Success,
                            Data = new JObject(new JProperty("html", result)),
                        });
                    }

                    return;
                }
                else if (extension == ".ppt" || extension == ".pptx")
                {
                    // Same shape as the Excel branch: a single attempt, with the event raised
                    // before the operator is disposed.
                    using (var pptOperator = new PowerPointOperator(path, false))
                    {
                        result = pptOperator.PowerPointToHtml();

                        // 转换完成
                        this.OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Success,
                            Data = new JObject(new JProperty("html", result)),
                        });
                    }

                    return;
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown above, such as an unmapped MimeType, a cache write
                // failure or an operator failure; it is logged and then reported as
                // ExceptionError.
                ExceptionLog.Log(e);

                // 转换失败
                this.OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError)),
                });
            }
        }
    }
}
