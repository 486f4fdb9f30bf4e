/*
 * A single borderless, top-most tip shown at the bottom-right of the primary screen's working
 * area, near the notification area, for the given time and then hidden. InitInstance creates the
 * instance and its handle on the UI thread; Show may be called from any thread and is marshalled
 * to that thread through BeginInvoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Control
{
    public class BalloonTipForm : Form
    {
        public enum TipType
        {
            Info,
            Success,
            Warning,
            Error
        }

        private static BalloonTipForm instance;

        // 每种提示类型的背景色，顺序与 TipType 一致
        private static readonly Color[] tipColors = { Color.SteelBlue, Color.SeaGreen, Color.DarkOrange, Color.Firebrick };

        private readonly Label labelTip = new Label();
        private readonly Timer timerHide = new Timer();

        private BalloonTipForm()
        {
            this.labelTip.Dock = DockStyle.Fill;
            this.labelTip.ForeColor = Color.White;
            this.labelTip.TextAlign = ContentAlignment.MiddleCenter;
            this.timerHide.Tick += (sender, e) =>
            {
                this.timerHide.Stop();
                this.Hide();
            };
            this.Controls.Add(this.labelTip);
            this.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(240, 50);
            this.TopMost = true;
        }

        /// <summary>
        /// 在UI线程上创建单例及其句柄，之后其他线程才能向它 BeginInvoke。
        /// </summary>
        public static void InitInstance()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new BalloonTipForm();
                instance.CreateHandle();
            }
        }

        public static BalloonTipForm GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 显示提示，milliseconds 毫秒后隐藏；再次调用会替换文字并重新计时。
        /// </summary>
        public void Show(TipType type, string text, int milliseconds)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => this.Show(type, text, milliseconds)));
                return;
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            this.Location = new Point(area.Right - this.Width - 10, area.Bottom - this.Height - 10);
            this.BackColor = tipColors[(int)type];
            this.labelTip.Text = text;
            this.timerHide.Stop();
            this.timerHide.Interval = milliseconds;
            this.timerHide.Start();
            this.Show();
        }

        /// <summary>
        /// 显示时不抢占当前窗口的焦点。
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }
}
