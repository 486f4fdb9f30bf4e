/*
 * A list view that paints one chosen column as a progress bar, while all other cells and every
 * header are drawn by the system. InitializeComponent switches owner drawing on, so OnDrawSubItem
 * runs for each cell. In the progress column, a cell whose text is a fraction from 0 to 1 becomes
 * a filled bar with its percentage centred on top, and any other text falls back to default
 * drawing. The column index and the bar and text colours are plain settable properties, read on
 * every paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Control
{
    public class ProgressListView : ListView
    {
        private IContainer components;

        public ProgressListView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Designer constructor: registers the control with the given container before
        /// initialising, so the container disposes it along with its other components.
        /// </summary>
        public ProgressListView(IContainer container)
        {
            container.Add(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Index of the column drawn as a bar. The default of -1 matches no column, so no cell is
        /// drawn as a bar until this is set.
        /// </summary>
        public int ProgressColumnIndex
        {
            get { return this.progressColumnIndex; }
            set { this.progressColumnIndex = value; }
        }
        public Color ProgressColumnColor { get; set; }
        public Color ProgressColumnTextColor { get; set; }

        /// <summary>
        /// Accepts only '0', '1', or '0.' followed by digits that end in a non-zero digit. '0.25'
        /// passes, while '0.50', '1.0', '.5' and '25%' fall back to default drawing.
        /// </summary>
        private bool IsRightFloat(string str)
        {
            return Regex.IsMatch(str, @"(^0(\.[0-9]*[1-9])?$)|^1$");
        }
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // Cells outside the progress column keep system drawing.
            if (e.ColumnIndex != this.progressColumnIndex)
            {
                e.DrawDefault = true;
            }
            else
            {
                if (IsRightFloat(e.Item.SubItems[e.ColumnIndex].Text))
                {
                    // Example: text '0.25' in a cell 106 pixels wide gives a bar inset 3 pixels
                    // from each edge and (106 - 6) * 0.25 = 25 pixels long.
                    float f = float.Parse(e.Item.SubItems[e.ColumnIndex].Text, System.Globalization.CultureInfo.InvariantCulture);
                    //进度条开始位置（项X坐标+ 3）.Y = (项Y坐标+ 3） 
                    //进度条的长度Converter.ToInt32((e.Bounds.Width - 6) * f)
                    //进度条的高度（e.Bounds.Height - 6)
                    Rectangle statusRect = new Rectangle
                        (
                        e.Bounds.X + 3, 
                        e.Bounds.Y + 3, 
                        Convert.ToInt32((e.Bounds.Width - 6) * f), 
                        e.Bounds.Height - 6
                        );
                    Graphics g = e.Graphics;
                    {
                        //选中背景色
                        if (e.Item.Selected && this.Focused)
                        {
                            // The highlight fills the whole cell first, so the bar and the label
                            // are painted over it.
                            using (SolidBrush b = new SolidBrush(SystemColors.Highlight))
                            {
                                g.FillRectangle(b, e.Bounds);
                            }
                        }
                        //绘制进度条
                        using (SolidBrush b = new SolidBrush(this.ProgressColumnColor))
                        {
                            g.FillRectangle(b, statusRect);
                        }
                        //绘制进度显示文字
                        using (SolidBrush b = new SolidBrush(this.ProgressColumnTextColor))
                        using (StringFormat sf = new StringFormat())
                        {
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            sf.Trimming = StringTrimming.EllipsisCharacter;
                            // The label shows the fraction as a percentage with one decimal,
                            // centred in the full cell and trimmed with an ellipsis when the cell
                            // is too narrow.
                            g.DrawString(f.ToString("P1"), this.Font, b, e.Bounds, sf);
                        }
                    }

                }
                else
                {
                    e.DrawDefault = true;
                }
            }
            base.OnDrawSubItem(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Turning OwnerDraw on is what makes the draw overrides above run at all.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ProgressListView";
            this.OwnerDraw = true;
            this.components = new Container();
        }

        private int progressColumnIndex = -1;
    }
}
