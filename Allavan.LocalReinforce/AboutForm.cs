/*
 * Shows the configured current version, then asks an update service for the newest version on a
 * background thread and enables the update button only when that version is greater. The result is
 * marshalled back to the UI thread through Invoke before any control changes. Clicking update
 * raises OnUpdateClick for the host, then closes the form.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using CaldeDor.Prototype.Library.Update;

namespace Allavan.LocalReinforce
{
    public partial class AboutForm : Form
    {
        #region 动作

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event EventHandler<EventArgs> OnUpdateClick = delegate { };

        #endregion

        #region 构造函数

        /// <summary>
        /// Builds every control and attaches the Click and Load handlers; nothing else runs until
        /// the form is shown and Load fires.
        /// </summary>
        public AboutForm()
        {
            InitializeComponent();
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Reachable only after the background check has enabled the update button, which starts
        /// disabled.
        /// </summary>
        private void ButtonUpdateClick(object sender, EventArgs e)
        {
            // Raised before Close, so the host's handler runs while the form still exists.
            this.OnUpdateClick(this, EventArgs.Empty);

            this.Close();
        }

        private void ButtonCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets both labels synchronously, then hands the version query to a background action;
        /// newestVersion is captured by that closure, so the out argument and the UI-thread
        /// callback read the same variable.
        /// </summary>
        private void AboutFormLoad(object sender, EventArgs e)
        {
            // A missing "version" setting gives null; the label then shows nothing after the
            // colon, and the later Version constructor throws inside the swallowed catch, so the
            // button stays disabled.
            string currentVersion = ConfigurationManager.AppSettings["version"];
            string newestVersion = string.Empty;

            this.labelCurrentVersion.Text = string.Format("当前版本 : {0}", currentVersion);
            this.labelNewestVersion.Text = string.Format("最新版本 : {0}", "检查更新...");

            //使用更新 Web API 获得版本信息验证当前程序是否已经是最新版本
            Action action = new Action(() =>
            {
                // The updater is disposed as soon as the query returns, before any UI work is
                // queued.
                using (Updater updater = new Updater())
                {
                    // When QueryVersion returns true, the out value is shown as is, whatever it
                    // contains.
                    var result = updater.QueryVersion(ConfigurationManager.AppSettings["updateUrl"], out newestVersion);

                    if (!result)
                    {
                        // This message appears in the label, then fails to parse as a Version, so
                        // the catch below leaves the update button disabled.
                        newestVersion = "无法获得最新版本";
                    }
                }

                // An empty or whitespace result leaves the label showing its checking text.
                if (!string.IsNullOrWhiteSpace(newestVersion))
                {
                    // The form may have been closed while the query ran; then nothing is shown.
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            // Runs on the UI thread through Invoke, so the label and button can be
                            // touched here without cross-thread errors.
                            this.labelNewestVersion.Text = string.Format("最新版本 : {0}", newestVersion);

                            try
                            {
                                // For example, newest 1.2.0 against current 1.1.5 gives true and
                                // enables the button; a null or unparsable string throws and is
                                // swallowed.
                                this.buttonUpdate.Enabled = (new Version(newestVersion) > new Version(currentVersion));
                            }
                            catch
                            {
                                ;
                            }
                        }));
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            });

            // Runs the check on a thread-pool thread so Load returns at once; the action passed as
            // state lets the callback call EndInvoke.
            action.BeginInvoke(iar => (iar.AsyncState as Action).EndInvoke(iar), action);
        }

        #endregion

        #region 窗体控件

        /// <summary>
        /// Disposes the designer container only when called from Dispose rather than a finalizer,
        /// then lets Form release its own handle and child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private IContainer components;

        /// <summary>
        /// Suspends layout on the form and both group boxes while controls are sized and added,
        /// then resumes without forcing a layout pass; buttonUpdate begins disabled here, which is
        /// what the Load check relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBoxAbout = new PictureBox();
            this.buttonUpdate = new Button();
            this.buttonClose = new Button();
            this.groupBoxAbout = new GroupBox();
            this.labelCopyright = new Label();
            this.labelAbout = new Label();
            this.pictureBoxLogo = new PictureBox();
            this.groupBoxUpdate = new GroupBox();
            this.labelNewestVersion = new Label();
            this.labelCurrentVersion = new Label();
            ((ISupportInitialize)this.pictureBoxAbout).BeginInit();
            this.groupBoxAbout.SuspendLayout();
            ((ISupportInitialize)this.pictureBoxLogo).BeginInit();
            this.groupBoxUpdate.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxAbout
            // 
            this.pictureBoxAbout.Dock = DockStyle.Top;
            this.pictureBoxAbout.ErrorImage = null;
            this.pictureBoxAbout.Image = Allavan.LocalReinforce.Properties.Resource.AboutBanner;
            this.pictureBoxAbout.InitialImage = null;
            this.pictureBoxAbout.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxAbout.Name = "pictureBoxAbout";
            this.pictureBoxAbout.Size = new System.Drawing.Size(460, 50);
            this.pictureBoxAbout.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBoxAbout.TabIndex = 0;
            this.pictureBoxAbout.TabStop = false;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.Location = new System.Drawing.Point(135, 260);
            this.buttonUpdate.Margin = new Padding(3, 4, 3, 4);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(90, 30);
            this.buttonUpdate.TabIndex = 2;
            this.buttonUpdate.Text = "更新";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.ButtonUpdateClick);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(235, 260);
            this.buttonClose.Margin = new Padding(3, 4, 3, 4);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(90, 30);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "关闭";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonCloseClick);
            // 
            // groupBoxAbout
            // 
            this.groupBoxAbout.Controls.Add(this.labelCopyright);
            this.groupBoxAbout.Controls.Add(this.labelAbout);
            this.groupBoxAbout.Controls.Add(this.pictureBoxLogo);
            this.groupBoxAbout.Font = new System.Drawing.Font("微软雅黑", 9F, ((FontStyle)(FontStyle.Bold)), GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxAbout.Location = new System.Drawing.Point(10, 60);
            this.groupBoxAbout.Name = "groupBoxAbout";
            this.groupBoxAbout.Size = new System.Drawing.Size(440, 90);
            this.groupBoxAbout.TabIndex = 8;
            this.groupBoxAbout.TabStop = false;
            this.groupBoxAbout.Text = "关于";
            // 
            // labelCopyright
            // 
            this.labelCopyright.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelCopyright.Location = new System.Drawing.Point(80, 50);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(310, 30);
            this.labelCopyright.TabIndex = 8;
            this.labelCopyright.Text = "2015-2017©Contoso Ltd.";
            this.labelCopyright.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelAbout
            // 
            this.labelAbout.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelAbout.Location = new System.Drawing.Point(80, 20);
            this.labelAbout.Name = "labelAbout";
            this.labelAbout.Size = new System.Drawing.Size(310, 30);
            this.labelAbout.TabIndex = 7;
            this.labelAbout.Text = "Allavan.LocalReinforce 开十二本地功能增强程序";
            this.labelAbout.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.ErrorImage = null;
            this.pictureBoxLogo.Image = Allavan.LocalReinforce.Properties.Resource.Logo;
            this.pictureBoxLogo.InitialImage = null;
            this.pictureBoxLogo.Location = new System.Drawing.Point(10, 20);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(60, 60);
            this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBoxLogo.TabIndex = 6;
            this.pictureBoxLogo.TabStop = false;
            // 
            // groupBoxUpdate
            // 
            this.groupBoxUpdate.Controls.Add(this.labelNewestVersion);
            this.groupBoxUpdate.Controls.Add(this.labelCurrentVersion);
            this.groupBoxUpdate.Font = new System.Drawing.Font("微软雅黑", 9F, ((FontStyle)(FontStyle.Bold)), GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxUpdate.Location = new System.Drawing.Point(10, 160);
            this.groupBoxUpdate.Name = "groupBoxUpdate";
            this.groupBoxUpdate.Size = new System.Drawing.Size(440, 90);
            this.groupBoxUpdate.TabIndex = 9;
            this.groupBoxUpdate.TabStop = false;
            this.groupBoxUpdate.Text = "更新";
            // 
            // labelNewestVersion
            // 
            this.labelNewestVersion.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelNewestVersion.Location = new System.Drawing.Point(10, 50);
            this.labelNewestVersion.Name = "labelNewestVersion";
            this.labelNewestVersion.Size = new System.Drawing.Size(420, 30);
            this.labelNewestVersion.TabIndex = 6;
            this.labelNewestVersion.Text = "最新版本 : ";
            this.labelNewestVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelCurrentVersion
            // 
            this.labelCurrentVersion.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelCurrentVersion.Location = new System.Drawing.Point(10, 20);
            this.labelCurrentVersion.Name = "labelCurrentVersion";
            this.labelCurrentVersion.Size = new System.Drawing.Size(420, 30);
            this.labelCurrentVersion.TabIndex = 5;
            this.labelCurrentVersion.Text = "当前版本 : ";
            this.labelCurrentVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 300);
            this.Controls.Add(this.groupBoxUpdate);
            this.Controls.Add(this.groupBoxAbout);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.pictureBoxAbout);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "关于";
            this.Load += new System.EventHandler(this.AboutFormLoad);
            ((ISupportInitialize)(this.pictureBoxAbout)).EndInit();
            this.groupBoxAbout.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.groupBoxUpdate.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Created in InitializeComponent; only buttonUpdate and the two version labels change
        /// after construction.
        /// </summary>
        private Button buttonUpdate;
        private Button buttonClose;
        private Label labelNewestVersion;
        private Label labelCurrentVersion;
        private Label labelAbout;
        private Label labelCopyright;
        private PictureBox pictureBoxAbout;
        private PictureBox pictureBoxLogo;
        private GroupBox groupBoxAbout;
        private GroupBox groupBoxUpdate;

        #endregion
    }
}
