/*
 * Runs one edit session for a remote document as a modal dialog. MissionStart checks the
 * parameters, the file name, the installed suites and the cache path, then shows the form. Its
 * Load handler downloads the file into a cache directory. On success, OfficeEdit opens the file in
 * the editor chosen by its extension and records the file's write time and size. When that
 * document closes, the close hook waits for the file to be free, reads the new write time and
 * size, and WhetherUploadOrNot either uploads the file in chunks or ends the session. Each outcome
 * is reported through OnMissionComplete, and timerClose then closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using CaldeDor.Prototype.Library.ChunkedUpload;
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// Form that carries shared state between the download, the editor session and the upload; UI
    /// updates from their callbacks go through Invoke.
    /// </summary>
    public class OfficeOnlineEdit : Form, IMission
    {
        /// <summary>
        /// Local copy path, the cache directory joined with FileName; set in MissionStart before
        /// the form loads and used by the download, the editor and the uploader.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Component key chosen from the extension; OfficeEdit compares it against the exact same
        /// strings, and its lower-case form is the image resource key, so both places must stay in
        /// step.
        /// </summary>
        private string component;

        private WebClient wc;
        private ChunkedUploader cu;
        /// <summary>
        /// Write time and length are captured before the editor opens and after it closes;
        /// WhetherUploadOrNot compares the two pairs.
        /// </summary>
        private DateTime beforeLastWriteTime;
        private DateTime afterLastWriteTime;
        private long beforeLength;
        private long afterLength;

        /// <summary>
        /// Only the operator matching component is created; FormClosing refuses to close while any
        /// created operator is not yet disposed.
        /// </summary>
        private WordOperator wo;
        private ExcelOperator eo;
        private PowerPointOperator po;

        public string FileName { get; set; }
        public string FileUrl { get; set; }
        public string UploadUrl { get; set; }
        public string UploadToken { get; set; }
        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        /// <summary>
        /// Properties start empty rather than null, so MissionCheckParam sees blank strings on an
        /// unset request.
        /// </summary>
        public OfficeOnlineEdit()
        {
            InitializeComponent();

            FileName = string.Empty;
            FileUrl = string.Empty;
            UploadUrl = string.Empty;
            UploadToken = string.Empty;
        }

        /// <summary>
        /// Requires a non-blank FileUrl and an absolute, well-formed UploadUrl; FileUrl is only
        /// tested for blankness here.
        /// </summary>
        public bool MissionCheckParam()
        {
            if (string.IsNullOrWhiteSpace(FileUrl))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(UploadUrl) || !Uri.IsWellFormedUriString(UploadUrl, UriKind.Absolute))
            {
                return false;
            }

            return true;
        }

        public void MissionStart()
        {
            try
            {
                // Each failing check raises OnMissionComplete with an error message and returns
                // before any file is cached or the form is shown.
                if (!MissionCheckParam())
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)
                        )
                    });

                    return;
                }

                // Check Union
                if (FileFormat.IsFormat<WordFormat>(FileName))
                {
                    component = "Word";
                }
                else if (FileFormat.IsFormat<ExcelFormat>(FileName))
                {
                    component = "Excel";
                }
                else if (FileFormat.IsFormat<PowerPointFormat>(FileName))
                {
                    component = "PowerPoint";
                }
                else
                {
                    // Any extension outside the three format families stops here.
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.FileFormatError)
                        )
                    });

                    return;
                }

                // The limit 255 appears both in the call and in the message, so both must change
                // together.
                if (!Misc.ValidFileNameLength(FileName, 255))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", string.Format(MissionMessage.FileNameLengthExceed, 255))
                        )
                    });

                    return;
                }

                // Either installed suite is enough to continue.
                if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.OfficeNotInstalled)
                        )
                    });

                    return;
                }

                // 缓存
                var cd = Cache.AddItem();
                // Path.Combine returns FileName alone when it is rooted, and a name with ..
                // segments can climb out of cd; the check below rejects both cases.
                filePath = Path.Combine(cd, FileName);

                if (!IsInsideDirectory(filePath, cd))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", "文件名不合法")
                        )
                    });

                    return;
                }

                // 显示界面
                this.labelFileName.Text = string.Format("文件名称 : {0}", FileName);
                ResourceManager rm = new ResourceManager("CaldeDor.Prototype.Properties.Resource", Assembly.GetExecutingAssembly());
                // The resource key is the lower-cased component, e.g. Excel becomes excel; a
                // missing key gives null through the as cast, and the box stays empty.
                this.pictureBoxOfficeComponent.Image = rm.GetObject(component.ToLower()) as Image;

                // 使用当前窗体为父窗体
                ForegroundWindow.ResetCurrentWindow();

                // 设置ICON
                Icon = ForegroundWindow.CurrentWindowIcon;
                // ShowDialog blocks until the form closes, so MissionStart returns only after the
                // whole session has ended; the download begins in the Load handler as the dialog
                // opens.
                ShowDialog(ForegroundWindow.CurrentWindow);
            }
            catch (Exception x)
            {
                // Exceptions thrown before or during the dialog are logged and reported as an
                // internal error.
                ExceptionLog.Log(x);

                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.ExceptionError)
                    )
                });
            }
        }

        /// <summary>
        /// Normalises both paths, then requires the file to start with the directory plus one
        /// separator (case-insensitive) and to be longer than that prefix. E.g. directory C:\c\1
        /// gives the prefix C:\c\1\; C:\c\1\a.docx passes, C:\c\1x\a.docx fails because of the
        /// separator, and C:\c\1\ itself fails the length test, as an empty FileName would.
        /// </summary>
        private static bool IsInsideDirectory(string path, string directory)
        {
            var baseDir = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && fullPath.Length > baseDir.Length;
        }

        /// <summary>
        /// Runs as the dialog loads, so the progress handlers update controls that already exist;
        /// the modal timer starts only after the download has begun.
        /// </summary>
        private void OfficeOnlineEditLoad(object sender, EventArgs e)
        {
            DownLoadFile();

            // 将窗口设置为模式窗口，方式用户切换到其他窗口
            timerModal.Enabled = true;
        }

        /// <summary>
        /// Armed by the final status paths, so the dialog closes after one 1000 ms interval with
        /// its last message still visible.
        /// </summary>
        private void TimerCloseTick(object sender, EventArgs e)
        {
            timerModal.Enabled = false;
            ForegroundWindow.EnableCurrentWindow(true);
            Close();
        }

        /// <summary>
        /// Fires every 10 ms for the whole session, calling EnableCurrentWindow(false) and focusing
        /// this form again so the user stays on this dialog.
        /// </summary>
        private void TimerModalTick(object sender, EventArgs e)
        {
            // 将窗口设置为模式窗口，方式用户切换到其他窗口
            ForegroundWindow.EnableCurrentWindow(false);
            Focus();
        }

        /// <summary>
        /// Two guards run in order. A transfer in progress asks for confirmation, and a confirmed
        /// exit reports a cancellation error. Then any operator that is not yet disposed blocks the
        /// close, whatever the first answer was.
        /// </summary>
        private void OfficeOnlineEditFormClosing(object sender, FormClosingEventArgs e)
        {
            if ((wc != null && wc.IsBusy)
                || (cu != null && cu.IsWorking))
            {
                if (MessageBox.Show("正在下载/上传文档，确定要退出么", "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                    == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    e.Cancel = false;

                    // The modal timer stops before the parent is re-enabled, so no later tick
                    // disables the parent again.
                    timerModal.Enabled = false;
                    ForegroundWindow.EnableCurrentWindow(true);

                    if (wc != null)
                    {
                        wc.CancelAsync();
                        wc.Dispose();
                    }

                    if (cu != null)
                    {
                        cu.Dispose();
                    }

                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.OperationCanceled)
                        )
                    });
                }
            }

            if ((wo != null && !wo.Disposed)
                || (eo != null && !eo.Disposed)
                || (po != null && !po.Disposed))
            {
                MessageBox.Show("正在编辑文档，请先退出文档编辑", "注意", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
        }

        private void OfficeEdit()
        {
            // Must run after the download finishes, because FileInfo reads the downloaded file;
            // the close hook captures fi and refreshes it to read the saved state.
            var fi = new FileInfo(filePath);

            //记录原始文档修改时间
            beforeLastWriteTime = fi.LastWriteTime;

            //记录原始文档大小
            beforeLength = fi.Length;

            this.labelBefore.Text = string.Format("编辑前： {0},{1}", beforeLastWriteTime, beforeLength);

            if (component == "Word")
            {
                // Word 编辑
                wo = new WordOperator(filePath, true);
                // The hook fires for every document that closes in the editor, so it compares full
                // paths and ignores other documents.
                wo.DocumentBeforeClose += (object Doc, ref bool Cancel) =>
                {
                    if ((Doc as dynamic).FullName == filePath)
                    {
                        // Waits until the editor releases the file before reading its metadata;
                        // the operator is disposed first so the FormClosing check on Disposed can
                        // pass.
                        Misc.AsyncWaitForFileAvailable(filePath, (path) =>
                        {
                            // 移除事件
                            if (wo != null && !wo.Disposed)
                            {
                                wo.RemoveEvents();
                                wo.Dispose();
                            }

                            fi.Refresh();
                            afterLastWriteTime = fi.LastWriteTime;

                            afterLength = fi.Length;

                            WhetherUploadOrNot();
                        });
                    }
                };
                // Events are attached only after the handler is added; each branch returns, so
                // only one component runs.
                wo.AddEvents();

                return;
            }

            if (component == "Excel")
            {
                // Excel 编辑
                eo = new ExcelOperator(filePath, true);
                // Same close flow as the first branch, for workbooks.
                eo.WorkbookBeforeClose += (object Wbk, ref bool Cancel) =>
                {
                    if ((Wbk as dynamic).FullName == filePath)
                    {
                        Misc.AsyncWaitForFileAvailable(filePath, (path) =>
                        {
                            // 移除事件
                            if (eo != null && !eo.Disposed)
                            {
                                eo.RemoveEvents();
                                eo.Dispose();
                            }

                            fi.Refresh();
                            afterLastWriteTime = fi.LastWriteTime;

                            afterLength = fi.Length;

                            WhetherUploadOrNot();
                        });
                    }
                };
                eo.AddEvents();

                return;
            }

            if (component == "PowerPoint")
            {
                // PowerPoint 编辑
                po = new PowerPointOperator(filePath, true);
                // Same close flow, for presentations.
                po.PresentationBeforeClose += (object Pre, ref bool Cancel) =>
                {
                    if ((Pre as dynamic).FullName == filePath)
                    {
                        Misc.AsyncWaitForFileAvailable(filePath, (path) =>
                        {
                            // 移除事件
                            if (po != null && !po.Disposed)
                            {
                                po.RemoveEvents();
                                po.Dispose();
                            }

                            fi.Refresh();
                            afterLastWriteTime = fi.LastWriteTime;

                            afterLength = fi.Length;

                            WhetherUploadOrNot();
                        });
                    }
                };
                po.AddEvents();

                return;
            }
        }

        /// <summary>
        /// Called from the file-available callback, so the label update goes through Invoke. Upload
        /// needs a later write time or a changed length: a later save uploads even when the file is
        /// still 2048 bytes, while a file neither saved nor resized reports as unmodified.
        /// </summary>
        private void WhetherUploadOrNot()
        {
            this.Invoke(new Action(() =>
            {
                this.labelAfter.Text = string.Format("编辑后： {0},{1}", afterLastWriteTime, afterLength);
            }));

            if (System.DateTime.Compare(afterLastWriteTime, beforeLastWriteTime) > 0 || afterLength != beforeLength)
            {
                //文档已被修改并保存
                UploadFile();
            }
            else
            {
                //文档没有被修改过
                this.Invoke(new Action(() =>
                {
                    this.labelUpload.Text = "文件无修改，退出...";
                    this.timerClose.Enabled = true;
                }));

                // Raised after the close timer is armed; the caller gets Success with a message
                // and no url.
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = new JObject(
                        new JProperty("message", MissionMessage.FileNotModified)
                    )
                });
            }
        }

        private void DownLoadFile()
        {
            wc = new WebClient();
            // Both handlers are attached before DownloadFileAsync, so no event is missed; the
            // download writes straight to filePath.
            wc.DownloadProgressChanged += (sender, e) =>
            {
                this.Invoke(new Action(() =>
                {
                    // ProgressPercentage is an integer from 0 to 100, matching the bar's default
                    // range; the label appends a fixed .00%.
                    this.progressBarDownload.Value = e.ProgressPercentage;
                    this.labelDownload.Text = string.Format("正在下载文件....{0}", e.ProgressPercentage + ".00%");
                }));
            };

            wc.DownloadFileCompleted += (sender, e) =>
            {
                // 退出时取消的下载，取消已经报告过
                if (e.Cancelled)
                    return;

                if (e.Error != null)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.labelDownload.Text = "文件下载失败，退出...";
                        this.timerClose.Enabled = true;
                    }));

                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileDownloadFail, string.Empty)))
                    });

                    return;
                }

                // Editing starts only after a successful download, on the UI thread.
                this.Invoke(new Action(() =>
                {
                    this.labelDownload.Text = "文件下载成功";

                    wc.Dispose();

                    OfficeEdit();
                }));
            };

            wc.DownloadFileAsync(new Uri(FileUrl, UriKind.Absolute), filePath);
        }

        private void UploadFile()
        {
            // The third argument is 1024 * 1024 * 4 = 4194304 bytes; the token is set before the
            // upload starts.
            cu = new ChunkedUploader(filePath, UploadUrl, 1024 * 1024 * 4);
            cu.Token = this.UploadToken;

            cu.OnUploadProgress += (sender, e) =>
            {
                this.Invoke(new Action(() =>
                {
                    // E.g. 1048576 of 4194304 bytes sent gives 25.00% in the label, and
                    // Convert.ToInt32(25.0) = 25 on the bar.
                    this.labelUpload.Text = string.Format("正在上传({0}/{1})....{2}",
                        e.CurrentChunk, e.TotalChunks,
                        Math.Round((double)e.BytesSent / e.TotalBytesToSend * 100, 2).ToString("F2") + "%");

                    progressBarUpload.Value = Convert.ToInt32((double)e.BytesSent / e.TotalBytesToSend * 100);
                }));
            };

            cu.OnUploadComplete += (sender, e) =>
            {
                // The reply must be JSON with msg; on success, data.url is returned together with
                // the current local file size, which is the edited size just uploaded.
                JObject jo = null;
                try
                {
                    jo = JsonConvert.DeserializeObject<JObject>(e.Result);
                }
                catch (JsonException)
                {
                }
                if (jo != null && jo["msg"] != null && jo["msg"].ToString() == "success")
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(
                            new JProperty("url", jo["data"]["url"].ToString()),
                            new JProperty("fileSize", (new FileInfo(filePath)).Length)
                        )
                    });
                }
                else
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileUploadFail, string.Empty)))
                    });
                }

                // After either outcome, the bar is forced to 100 and the close timer is armed.
                this.Invoke(new Action(() =>
                {
                    progressBarUpload.Value = 100;
                    this.labelUpload.Text = "上传完毕";
                    this.timerClose.Enabled = true;
                }));
            };

            cu.UploadAsync();
        }

        #region 组件设计器生成的代码
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns both timers.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.labelAfter = new System.Windows.Forms.Label();
            this.labelBefore = new System.Windows.Forms.Label();
            this.labelFileName = new System.Windows.Forms.Label();
            this.pictureBoxOfficeComponent = new System.Windows.Forms.PictureBox();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.labelUpload = new System.Windows.Forms.Label();
            this.labelDownload = new System.Windows.Forms.Label();
            this.progressBarUpload = new System.Windows.Forms.ProgressBar();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.timerModal = new System.Windows.Forms.Timer(this.components);
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOfficeComponent)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.labelAfter);
            this.groupBox.Controls.Add(this.labelBefore);
            this.groupBox.Controls.Add(this.labelFileName);
            this.groupBox.Controls.Add(this.pictureBoxOfficeComponent);
            this.groupBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBox.Location = new System.Drawing.Point(10, 10);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(510, 110);
            this.groupBox.TabIndex = 4;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "文档信息";
            // 
            // labelAfter
            // 
            this.labelAfter.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelAfter.Location = new System.Drawing.Point(110, 84);
            this.labelAfter.Name = "labelAfter";
            this.labelAfter.Size = new System.Drawing.Size(390, 17);
            this.labelAfter.TabIndex = 4;
            this.labelAfter.Text = "编辑后：";
            this.labelAfter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelBefore
            // 
            this.labelBefore.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelBefore.Location = new System.Drawing.Point(110, 54);
            this.labelBefore.Name = "labelBefore";
            this.labelBefore.Size = new System.Drawing.Size(390, 17);
            this.labelBefore.TabIndex = 3;
            this.labelBefore.Text = "编辑前：";
            this.labelBefore.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelFileName
            // 
            this.labelFileName.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelFileName.Location = new System.Drawing.Point(110, 24);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(390, 17);
            this.labelFileName.TabIndex = 2;
            this.labelFileName.Text = "文件名称：";
            // 
            // pictureBoxOfficeComponent
            // 
            this.pictureBoxOfficeComponent.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBoxOfficeComponent.Location = new System.Drawing.Point(3, 19);
            this.pictureBoxOfficeComponent.Name = "pictureBoxOfficeComponent";
            this.pictureBoxOfficeComponent.Size = new System.Drawing.Size(90, 88);
            this.pictureBoxOfficeComponent.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxOfficeComponent.TabIndex = 1;
            this.pictureBoxOfficeComponent.TabStop = false;
            // 
            // timerClose
            // 
            this.timerClose.Interval = 1000;
            this.timerClose.Tick += new System.EventHandler(this.TimerCloseTick);
            // 
            // labelUpload
            // 
            this.labelUpload.Location = new System.Drawing.Point(10, 181);
            this.labelUpload.Name = "labelUpload";
            this.labelUpload.Size = new System.Drawing.Size(510, 30);
            this.labelUpload.TabIndex = 14;
            this.labelUpload.Text = "等待上传";
            this.labelUpload.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDownload
            // 
            this.labelDownload.Location = new System.Drawing.Point(10, 121);
            this.labelDownload.Name = "labelDownload";
            this.labelDownload.Size = new System.Drawing.Size(510, 30);
            this.labelDownload.TabIndex = 13;
            this.labelDownload.Text = "开始转码";
            this.labelDownload.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBarUpload
            // 
            this.progressBarUpload.Location = new System.Drawing.Point(10, 211);
            this.progressBarUpload.Name = "progressBarUpload";
            this.progressBarUpload.Size = new System.Drawing.Size(510, 30);
            this.progressBarUpload.TabIndex = 12;
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Location = new System.Drawing.Point(10, 151);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(510, 30);
            this.progressBarDownload.TabIndex = 11;
            // 
            // timerModal
            // 
            this.timerModal.Interval = 10;
            this.timerModal.Tick += new System.EventHandler(this.TimerModalTick);
            // 
            // OfficeOnlineEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(530, 250);
            this.Controls.Add(this.labelUpload);
            this.Controls.Add(this.labelDownload);
            this.Controls.Add(this.progressBarUpload);
            this.Controls.Add(this.progressBarDownload);
            this.Controls.Add(this.groupBox);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OfficeOnlineEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Office文档在线编辑";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OfficeOnlineEditFormClosing);
            this.Load += new System.EventHandler(this.OfficeOnlineEditLoad);
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOfficeComponent)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.Label labelBefore;
        private System.Windows.Forms.PictureBox pictureBoxOfficeComponent;
        private System.Windows.Forms.GroupBox groupBox;
        /// <summary>
        /// Both timers are created with the components container, so the form's Dispose releases
        /// them with it.
        /// </summary>
        private System.Windows.Forms.Timer timerClose;
        private System.Windows.Forms.Label labelUpload;
        private System.Windows.Forms.Label labelDownload;
        private System.Windows.Forms.ProgressBar progressBarUpload;
        private System.Windows.Forms.ProgressBar progressBarDownload;
        private System.Windows.Forms.Label labelAfter;
        private System.Windows.Forms.Timer timerModal;
        #endregion
    }
}
