namespace CaldeDor.Prototype.Mission
{
	partial class AudioConvertUpload
	{
		/// <summary>
		/// 设计器所需的变量
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 文本框
		/// </summary>
		private System.Windows.Forms.Label labelConvert;

		/// <summary>
		/// 进度条
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBarUpload;
		/// <summary>
		/// 文本框
		/// </summary>
		private System.Windows.Forms.Label labelUpload;

		/// <summary>
		/// 进度条
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBarConvert;

		private System.Windows.Forms.GroupBox groupBoxAudioInfo;
		private System.Windows.Forms.Label labelOutputFileInfo;
		private System.Windows.Forms.Label labelInputFileInfo;
		private System.Windows.Forms.Label labelInputFileName;
        private System.Windows.Forms.Timer timerClose;
        private System.Windows.Forms.Timer timerModal;


		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.progressBarConvert = new System.Windows.Forms.ProgressBar();
            this.progressBarUpload = new System.Windows.Forms.ProgressBar();
            this.labelConvert = new System.Windows.Forms.Label();
            this.labelUpload = new System.Windows.Forms.Label();
            this.groupBoxAudioInfo = new System.Windows.Forms.GroupBox();
            this.labelInputFileInfo = new System.Windows.Forms.Label();
            this.labelInputFileName = new System.Windows.Forms.Label();
            this.labelOutputFileInfo = new System.Windows.Forms.Label();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.timerModal = new System.Windows.Forms.Timer(this.components);
            this.groupBoxAudioInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBarConvert
            // 
            this.progressBarConvert.Location = new System.Drawing.Point(10, 160);
            this.progressBarConvert.Name = "progressBarConvert";
            this.progressBarConvert.Size = new System.Drawing.Size(510, 30);
            this.progressBarConvert.TabIndex = 0;
            // 
            // progressBarUpload
            // 
            this.progressBarUpload.Location = new System.Drawing.Point(10, 220);
            this.progressBarUpload.Name = "progressBarUpload";
            this.progressBarUpload.Size = new System.Drawing.Size(510, 30);
            this.progressBarUpload.TabIndex = 8;
            // 
            // labelConvert
            // 
            this.labelConvert.Location = new System.Drawing.Point(10, 130);
            this.labelConvert.Name = "labelConvert";
            this.labelConvert.Size = new System.Drawing.Size(510, 30);
            this.labelConvert.TabIndex = 9;
            this.labelConvert.Text = "开始转码";
            this.labelConvert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelUpload
            // 
            this.labelUpload.Location = new System.Drawing.Point(10, 190);
            this.labelUpload.Name = "labelUpload";
            this.labelUpload.Size = new System.Drawing.Size(510, 30);
            this.labelUpload.TabIndex = 10;
            this.labelUpload.Text = "等待上传";
            this.labelUpload.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxAudioInfo
            // 
            this.groupBoxAudioInfo.Controls.Add(this.labelInputFileInfo);
            this.groupBoxAudioInfo.Controls.Add(this.labelInputFileName);
            this.groupBoxAudioInfo.Controls.Add(this.labelOutputFileInfo);
            this.groupBoxAudioInfo.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxAudioInfo.Location = new System.Drawing.Point(10, 10);
            this.groupBoxAudioInfo.Name = "groupBoxAudioInfo";
            this.groupBoxAudioInfo.Size = new System.Drawing.Size(510, 120);
            this.groupBoxAudioInfo.TabIndex = 11;
            this.groupBoxAudioInfo.TabStop = false;
            this.groupBoxAudioInfo.Text = "音频信息";
            // 
            // labelInputFileInfo
            // 
            this.labelInputFileInfo.AutoEllipsis = true;
            this.labelInputFileInfo.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelInputFileInfo.Location = new System.Drawing.Point(10, 57);
            this.labelInputFileInfo.Name = "labelInputFileInfo";
            this.labelInputFileInfo.Size = new System.Drawing.Size(490, 17);
            this.labelInputFileInfo.TabIndex = 1;
            this.labelInputFileInfo.Text = "转码前 : ";
            this.labelInputFileInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInputFileName
            // 
            this.labelInputFileName.AutoEllipsis = true;
            this.labelInputFileName.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelInputFileName.Location = new System.Drawing.Point(10, 27);
            this.labelInputFileName.Name = "labelInputFileName";
            this.labelInputFileName.Size = new System.Drawing.Size(490, 17);
            this.labelInputFileName.TabIndex = 0;
            this.labelInputFileName.Text = "文件名称 : ";
            this.labelInputFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelOutputFileInfo
            // 
            this.labelOutputFileInfo.AutoEllipsis = true;
            this.labelOutputFileInfo.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelOutputFileInfo.Location = new System.Drawing.Point(10, 87);
            this.labelOutputFileInfo.Name = "labelOutputFileInfo";
            this.labelOutputFileInfo.Size = new System.Drawing.Size(490, 17);
            this.labelOutputFileInfo.TabIndex = 2;
            this.labelOutputFileInfo.Text = "转码后 :  ";
            this.labelOutputFileInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerClose
            // 
            this.timerClose.Interval = 1000;
            this.timerClose.Tick += new System.EventHandler(this.TimerCloseTick);
            // 
            // timerModal
            // 
            this.timerModal.Interval = 10;
            this.timerModal.Tick += new System.EventHandler(this.TimerModalTick);
            // 
            // AudioConvertUpload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(530, 260);
            this.Controls.Add(this.groupBoxAudioInfo);
            this.Controls.Add(this.labelUpload);
            this.Controls.Add(this.labelConvert);
            this.Controls.Add(this.progressBarUpload);
            this.Controls.Add(this.progressBarConvert);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AudioConvertUpload";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "音频转码/上传";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(AudioConvertUploadFormClosing);
            this.Load += new System.EventHandler(AudioConvertUploadLoad);
            this.groupBoxAudioInfo.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

	}
}
