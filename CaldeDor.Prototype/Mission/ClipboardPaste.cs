/*
 * Converts Word-compatible content on the clipboard into HTML and reports the result through
 * OnMissionComplete. MissionStart first requires one of the two office suites that OfficeArtisan
 * detects. A WordOperator then saves the clipboard to a document file, and a second WordOperator
 * reopens that file and converts it to HTML. The conversion is repeated while WordToHtml sets its
 * retry flag. Success, the missing-suite case and exceptions each end in an OnMissionComplete call
 * carrying either an "html" or a "message" property.
 */
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 粘贴Word
    /// </summary>
    public class ClipboardPaste : IMission
    {
        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            // There are no settings to validate, so the check always passes, and MissionStart does
            // not call it.
            return true;
        }

        /// <summary>
        /// 任务开始
        /// </summary>
        public void MissionStart()
        {
            try
            {
                if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.OfficeNotInstalled))
                    });
                    return;
                }

                // An empty result means nothing was saved; the conversion is then skipped and
                // success is still reported, with an empty "html" value.
                string wordFile;
                using (WordOperator wordOperator = new WordOperator())
                {
                    wordFile = wordOperator.ClipboardSaveWord();
                }

                // retry is passed by ref, so each WordToHtml call decides whether another pass is
                // needed.
                bool retry = false;
                string html = String.Empty;
                // i caps the extra passes at 3, so the file is converted at most 4 times in total,
                // and html keeps the last attempt even if retry is still set.
                int i = 0;
                if (wordFile != String.Empty)
                {
                    using (WordOperator wordOperator = new WordOperator(wordFile, false))
                    {
                        html = wordOperator.WordToHtml(ref retry);
                    }

                    //便于从wps转到office，检查乱码
                    while (retry && i < 3)
                    {
                        // Each pass opens a fresh WordOperator on the saved file, so no state
                        // carries over between attempts.
                        using (WordOperator wordOperator = new WordOperator(wordFile, false))
                        {
                            html = wordOperator.WordToHtml(ref retry);
                        }
                        i++;
                    }
                }

                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = new JObject(new JProperty("html", html))
                });
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError))
                });
            }
        }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };
    }
}
