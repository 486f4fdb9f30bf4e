/*
 * Shows an open-file, save-file or folder-browser dialog, selected by FileDialogType, and reports
 * the outcome only through the OnMissionComplete event. MissionStart dispatches to Open, Save or
 * Folder. Each of these builds its dialog and calls ForegroundWindow.ResetCurrentWindow before
 * showing the dialog against ForegroundWindow.CurrentWindow. It then raises Success with the
 * chosen path or paths, or raises Error with a "not selected" message. The open and save dialogs
 * take their file filter from Accept, and a single Excel pick also lists the workbook's sheets.
 * Any exception thrown on the way is logged and turned into an Error event.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Utility;
using CaldeDor.Prototype.Library.Office;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 打开/保存文件对话框任务
    /// </summary>
    public class FileDialog : IMission
    {
        #region 属性

        /// <summary>
        /// 接受的文件类型
        /// </summary>
        public string Accept { get; set; }

        /// <summary>
        /// 是否允许多选
        /// </summary>
        public bool Multiselect { get; set; }

        /// <summary>
        /// 对话框类型,open/save/folder
        /// </summary>
        public string FileDialogType { get; set; }

        /// <summary>
        /// 默认文件名
        /// </summary>
        public string DefaultFileName { get; set; }

        #endregion

        #region 事件

        /// <summary>
        /// The event starts with an empty handler, so Invoke works without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        #endregion


        #region 构造函数

        /// <summary>
        /// With these defaults, a fresh instance shows a single-select open dialog using the
        /// general filter from the default branch of the Accept switch.
        /// </summary>
        public FileDialog()
        {
            Accept = string.Empty;
            Multiselect = false;
            FileDialogType = "open";
            DefaultFileName = string.Empty;
        }

        #endregion


        #region 方法

        /// <summary>
        /// Every property combination is accepted, and MissionStart never calls this check.
        /// </summary>
        public bool MissionCheckParam()
        {
            return true;
        }

        public void MissionStart()
        {
            try
            {
                // The match is exact and case-sensitive. Any other value, such as "Open", matches
                // no branch, so no dialog is shown and no event is raised.
                if (FileDialogType == "open")
                {
                    Open();
                }
                else if (FileDialogType == "save")
                {
                    Save();
                }
                else if (FileDialogType == "folder")
                {
                    Folder();
                }
            }
            catch (Exception e)
            {
                // This catches failures from the whole chosen path, including reading the file
                // size or Excel sheets after a successful pick. In that case a selected file still
                // ends as an Error event carrying ExceptionError.
                ExceptionLog.Log(e);

                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.ExceptionError)
                        ),
                });
            }
        }

        /// <summary>
        /// 打开对话框
        /// </summary>
        private void Open()
        {
            // RestoreDirectory makes the dialog put the process's current directory back after it
            // closes. FileName pre-fills the name box with DefaultFileName.
            OpenFileDialog ofd = new OpenFileDialog()
            {
                RestoreDirectory = true,
                Multiselect = Multiselect,
                FileName = DefaultFileName,
            };

            //根据Accept属性设置对话框可选择文件类型
            switch (Accept)
            {
                // Accept picks a format-specific filter. Any other value, including the default
                // empty string, falls to the parameterless GenerateDialogFilter.
                case "word":
                    ofd.Filter = FileFormat.GenerateDialogFilter<WordFormat>();
                    break;
                case "excel":
                    ofd.Filter = FileFormat.GenerateDialogFilter<ExcelFormat>();
                    break;
                case "powerpoint":
                    ofd.Filter = FileFormat.GenerateDialogFilter<PowerPointFormat>();
                    break;
                case "video":
                    ofd.Filter = FileFormat.GenerateDialogFilter<VideoFormat>();
                    break;
                case "test":
                    ofd.Filter = FileFormat.GenerateDialogFilter<TestFormat>();
                    break;
                case "audio":
                    ofd.Filter = FileFormat.GenerateDialogFilter<AudioFormat>();
                    break;
                default:
                    ofd.Filter = FileFormat.GenerateDialogFilter();
                    break;
            }

            ForegroundWindow.ResetCurrentWindow();

            if (ofd.ShowDialog(ForegroundWindow.CurrentWindow) == DialogResult.OK)
            {
                // With multiselect on, Data is a plain JArray of path strings. For example,
                // picking two files gives a two-element array with no size or sheet information.
                if (Multiselect)
                {
                    JArray data = new JArray();

                    foreach (string file in ofd.FileNames)
                    {
                        data.Add(new JValue(file));
                    }

                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = data,
                    });
                }
                else
                {
                    JObject data = new JObject();
                    data.Add("filePath", ofd.FileName);

                    // FileInfo.Length gives the size in bytes and throws if the file cannot be
                    // found, which MissionStart then reports as an error.
                    FileInfo fi = new FileInfo(ofd.FileName);
                    data.Add("fileSize", fi.Length);

                    // Sheet names are added only for a single selection with Accept exactly
                    // "excel". A multiselect Excel pick gets paths only.
                    if (Accept == "excel")
                    {
                        data.Add("sheets", ExcelSheets(ofd));
                    }

                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = data,
                    });
                }
            }
            else
            {
                // Closing or cancelling the dialog is reported as Error, not as a separate
                // cancelled status.
                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.HasNotSelectFile)
                        ),
                });
            }
        }

        /// <summary>
        /// 保存对话框
        /// </summary>
        private void Save()
        {
            // Only the chosen name is returned, and nothing is written to disk here. Multiselect
            // does not apply to this dialog.
            SaveFileDialog sfd = new SaveFileDialog()
            {
                RestoreDirectory = true,
                FileName = DefaultFileName,
            };

            //根据Accept属性设置对话框可选择文件类型
            switch (Accept)
            {
                case "word":
                    sfd.Filter = FileFormat.GenerateDialogFilter<WordFormat>();
                    break;
                case "excel":
                    sfd.Filter = FileFormat.GenerateDialogFilter<ExcelFormat>();
                    break;
                case "powerpoint":
                    sfd.Filter = FileFormat.GenerateDialogFilter<PowerPointFormat>();
                    break;
                case "video":
                    sfd.Filter = FileFormat.GenerateDialogFilter<VideoFormat>();
                    break;
                case "test":
                    sfd.Filter = FileFormat.GenerateDialogFilter<TestFormat>();
                    break;
                case "audio":
                    sfd.Filter = FileFormat.GenerateDialogFilter<AudioFormat>();
                    break;
                default:
                    sfd.Filter = FileFormat.GenerateDialogFilter();
                    break;
            }

            ForegroundWindow.ResetCurrentWindow();

            if (sfd.ShowDialog(ForegroundWindow.CurrentWindow) == DialogResult.OK)
            {
                JObject data = new JObject();
                data.Add("filePath", sfd.FileName);

                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = data,
                });
            }
            else
            {
                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.HasNotSelectFile)
                        ),
                });
            }
        }

        /// <summary>
        /// 文件夹对话框
        /// </summary>
        private void Folder()
        {
            // Accept, Multiselect and DefaultFileName are ignored here. Browsing is rooted at the
            // desktop, and the user may create a new folder.
            FolderBrowserDialog fbd = new FolderBrowserDialog()
            {
                RootFolder = Environment.SpecialFolder.Desktop,
                ShowNewFolderButton = true,
                Description = "请选择文件夹",
            };

            ForegroundWindow.ResetCurrentWindow();

            if (fbd.ShowDialog(ForegroundWindow.CurrentWindow) == DialogResult.OK)
            {
                JObject data = new JObject();
                data.Add("folderPath", fbd.SelectedPath);

                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = data,
                });
            }
            else
            {
                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.HasNotSelectFolder)
                        ),
                });
            }
        }

        /// <summary>
        /// 读取Excel表格名列表
        /// </summary>
        private JArray ExcelSheets(OpenFileDialog ofd)
        {
            // The workbook is opened through ExcelOperator, and the using block disposes it even
            // if ExcelSheetsList throws. The exception still propagates to MissionStart.
            using (ExcelOperator excelHelper = new ExcelOperator(ofd.FileName, false))
            {
                return JArray.FromObject(excelHelper.ExcelSheetsList());
            }
        }

        #endregion
    }
}
