/*
 * Lists the chosen Word files and corrects them one by one on a background STA thread: raised or
 * lowered characters become superscript or subscript, and WordOperator saves the result as
 * "Corrected~<name>" beside each file. Each row's progress and result are set through Invoke.
 * Closing the window while correcting only hides it, so the thread can still reach its rows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CaldeDor.Prototype.Control;
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;

namespace Allavan.LocalReinforce
{
    public partial class WordCorrectForm : Form
    {
        private Thread correctThread;

        #region 构造函数

        public WordCorrectForm()
        {
            InitializeComponent();
        }

        #endregion

        #region 事件处理

        private void ButtonOpenClick(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = FileFormat.GenerateDialogFilter<WordFormat>();
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string fileName in openFileDialog.FileNames)
                    {
                        this.listViewFile.Items.Add(new ListViewItem(new string[] { fileName, "0", string.Empty }));
                    }
                }
            }
        }

        private void ButtonStartClick(object sender, EventArgs e)
        {
            if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
            {
                MessageBox.Show(this, "Microsoft Office与Kingsoft Office均未安装", "注意", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.buttonOpen.Enabled = false;
            this.buttonStart.Enabled = false;

            ListViewItem[] items = new ListViewItem[this.listViewFile.Items.Count];
            this.listViewFile.Items.CopyTo(items, 0);

            // Word 通过 COM 调用，和 HttpServer 的处理线程一样使用 STA 线程
            this.correctThread = new Thread(() =>
            {
                foreach (ListViewItem item in items)
                {
                    string filePath = (string)this.Invoke(new Func<string>(() =>
                    {
                        item.SubItems[1].Text = "0";
                        item.SubItems[2].Text = "正在修正...";
                        return item.Text;
                    }));
                    string result;
                    try
                    {
                        using (WordOperator wordOperator = new WordOperator(filePath, false))
                        {
                            result = wordOperator.WordFontPositionToScript() ? "完成" : "修正失败";
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionLog.Log(ex);
                        result = ex.Message;
                    }
                    this.Invoke(new Action(() =>
                    {
                        item.SubItems[1].Text = "1";
                        item.SubItems[2].Text = result;
                    }));
                }
                this.Invoke(new Action(() =>
                {
                    this.buttonOpen.Enabled = true;
                    this.buttonStart.Enabled = true;
                }));
            }) { IsBackground = true };
            this.correctThread.SetApartmentState(ApartmentState.STA);
            this.correctThread.Start();
        }

        private void WordCorrectFormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing && this.correctThread != null && this.correctThread.IsAlive)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        #endregion

        #region 窗体控件

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private IContainer components;

        private void InitializeComponent()
        {
            this.listViewFile = new ProgressListView();
            this.columnHeaderFile = new ColumnHeader();
            this.columnHeaderProgress = new ColumnHeader();
            this.columnHeaderResult = new ColumnHeader();
            this.buttonOpen = new Button();
            this.buttonStart = new Button();
            this.SuspendLayout();
            // 
            // listViewFile
            // 
            this.listViewFile.Columns.AddRange(new ColumnHeader[] {
                                                this.columnHeaderFile,
                                                this.columnHeaderProgress,
                                                this.columnHeaderResult});
            this.listViewFile.FullRowSelect = true;
            this.listViewFile.Location = new System.Drawing.Point(10, 10);
            this.listViewFile.Name = "listViewFile";
            this.listViewFile.ProgressColumnColor = Color.LightGreen;
            this.listViewFile.ProgressColumnIndex = 1;
            this.listViewFile.ProgressColumnTextColor = Color.Black;
            this.listViewFile.Size = new System.Drawing.Size(540, 240);
            this.listViewFile.TabIndex = 0;
            this.listViewFile.View = View.Details;
            // 
            // columnHeaderFile
            // 
            this.columnHeaderFile.Text = "文件";
            this.columnHeaderFile.Width = 300;
            // 
            // columnHeaderProgress
            // 
            this.columnHeaderProgress.Text = "进度";
            this.columnHeaderProgress.Width = 100;
            // 
            // columnHeaderResult
            // 
            this.columnHeaderResult.Text = "结果";
            this.columnHeaderResult.Width = 130;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(180, 260);
            this.buttonOpen.Margin = new Padding(3, 4, 3, 4);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(90, 30);
            this.buttonOpen.TabIndex = 1;
            this.buttonOpen.Text = "选择文件";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.ButtonOpenClick);
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(290, 260);
            this.buttonStart.Margin = new Padding(3, 4, 3, 4);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(90, 30);
            this.buttonStart.TabIndex = 2;
            this.buttonStart.Text = "开始修正";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.ButtonStartClick);
            // 
            // WordCorrectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 300);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.listViewFile);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)new ComponentResourceManager(typeof(NotificationIcon)).GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "WordCorrectForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Word文档修正";
            this.FormClosing += new FormClosingEventHandler(this.WordCorrectFormClosing);
            this.ResumeLayout(false);
        }

        private ProgressListView listViewFile;
        private ColumnHeader columnHeaderFile;
        private ColumnHeader columnHeaderProgress;
        private ColumnHeader columnHeaderResult;
        private Button buttonOpen;
        private Button buttonStart;

        #endregion
    }
}
