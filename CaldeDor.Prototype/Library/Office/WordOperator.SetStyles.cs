/*
 * Sets the fonts of the open Word document's body style and heading styles 1 to 6 through
 * late-bound dynamic objects. WordSetStyles looks up each style by its Chinese display name via
 * WordGetStyle. It changes only the styles that lookup returns. Heading sizes step down one point
 * per level, from 16 at level 1 to 11 at level 6.
 */
using System;

namespace CaldeDor.Prototype.Library.Office
{
    /// <summary>
    ///     Word操作类
    /// </summary>
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        ///     设置Style样式
        /// </summary>
        private void WordSetStyles()
        {
            //设置“正文”默认样式
            dynamic styleContent = WordGetStyle("正文");
            // A null lookup result skips this style without raising an error, and the remaining
            // styles are still applied.
            if (styleContent != null)
            {
                // All three font-name slots get the same face, so East Asian, ASCII and other
                // script runs render alike.
                styleContent.Font.NameFarEast = "微软雅黑";
                styleContent.Font.NameAscii = "微软雅黑";
                styleContent.Font.NameOther = "微软雅黑";
                styleContent.Font.Size = 10.5;
                styleContent.ParagraphFormat.LineSpacingRule = 0; //WdLineSpacing.wdLineSpaceSingle
            }

            //设置"标题1"默认样式
            dynamic styleTitle1 = WordGetStyle("标题 1");
            if (styleTitle1 != null)
            {
                styleTitle1.Font.Size = 16;
                styleTitle1.Font.Bold = true;
            }

            //设置"标题2"默认样式
            dynamic styleTitle2 = WordGetStyle("标题 2");
            if (styleTitle2 != null)
            {
                styleTitle2.Font.Size = 15;
                styleTitle2.Font.Bold = true;
            }

            //设置"标题3"默认样式
            dynamic styleTitle3 = WordGetStyle("标题 3");
            if (styleTitle3 != null)
            {
                styleTitle3.Font.Size = 14;
                styleTitle3.Font.Bold = true;
            }

            //设置"标题4"默认样式
            dynamic styleTitle4 = WordGetStyle("标题 4");
            if (styleTitle4 != null)
            {
                styleTitle4.Font.Size = 13;
                // Heading 4 is the only heading level here that is explicitly set to not bold.
                styleTitle4.Font.Bold = false;
            }

            //设置"标题5"默认样式
            dynamic styleTitle5 = WordGetStyle("标题 5");
            if (styleTitle5 != null)
            {
                styleTitle5.Font.Size = 12;
                styleTitle5.Font.Bold = true;
            }

            //设置"标题6"默认样式
            dynamic styleTitle6 = WordGetStyle("标题 6");
            if (styleTitle6 != null)
            {
                styleTitle6.Font.Size = 11;
                styleTitle6.Font.Bold = true;
            }
        }
    }
}
