/*
 * Converts the Word document at FilePath to HTML and reports the result through the
 * OnMissionComplete event. MissionStart runs guard checks in a fixed order: non-blank path, Word
 * format, file not in use, file name length within 255, and an installed office suite. The first
 * guard that fails raises an Error event and returns, so each call raises one event. When Kingsoft
 * Office is selected, or Microsoft Office older than 2007, the user must confirm a warning first.
 * The conversion then runs with bounded retries, and any exception is logged and reported as
 * ExceptionError.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Library.Office;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 使用Office组件，将Word文档转换为Html
    /// </summary>
    public class WordToHtml : IMission
    {
        #region 属性

        public string FilePath { get; set; }

        #endregion

        #region 事件

        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        #endregion

        #region 构造函数

        public WordToHtml()
        {
            FilePath = string.Empty;
        }

        #endregion


        #region 方法

        /// <summary>
        /// A null, empty or whitespace-only path such as "  " fails. MissionStart calls this as its
        /// first guard.
        /// </summary>
        public bool MissionCheckParam()
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }

            return true;
        }

        public void MissionStart()
        {
            try
            {
                if (!MissionCheckParam())
                {
                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)
                            ),
                    });
                    return;
                }

                if (!FileFormat.IsFormat<WordFormat>(FilePath))
                {
                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.FileFormatError)
                            ),
                    });
                    return;
                }

                // This guard comes before the conversion opens the file. The message is formatted
                // with the path so the caller can tell which file is in use.
                if (Misc.IsFileIsUsed(FilePath))
                {
                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", string.Format(MissionMessage.FileOpened, FilePath))
                            ),
                    });
                    return;
                }

                if (!Misc.ValidFileNameLength(FilePath, 255))
                {
                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", string.Format(MissionMessage.FileNameLengthExceed, 255))
                            ),
                    });
                    return;
                }

                if (!OfficeArtisan.KingsoftOfficeInstalled && !OfficeArtisan.MicrosoftOfficeInstalled)
                {
                    OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(
                            new JProperty("message", MissionMessage.OfficeNotInstalled)
                            ),
                    });
                    return;
                }

                // This relies on the MicrosoftOfficeVersion enum being ordered, so "< V2007"
                // selects every earlier version. Other combinations skip the confirmation box
                // entirely.
                if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice
                    || (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice && OfficeArtisan.MicrosoftOfficeVersion < MicrosoftOfficeVersion.V2007))
                {
                    if (MessageBox.Show(ForegroundWindow.CurrentWindow, MissionNotification.MissionWordToHtml, "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(
                                new JProperty("message", MissionMessage.OperationCanceled)
                                ),
                        });
                        return;
                    }
                }

                // The conversion sets retry through its ref parameter to ask for another attempt,
                // and i counts the extra attempts made.
                bool retry = false;
                string html = string.Empty;
                int i = 0;

                // Each attempt gets a fresh WordOperator, which is disposed before the next
                // attempt is created.
                using (WordOperator wordHelper = new WordOperator(FilePath, false))
                {
                    html = wordHelper.WordToHtml(ref retry);
                }

                // If the first call sets retry, the loop runs with i at 0, 1 and 2, for at most
                // three more attempts and four in total. It stops early as soon as a call leaves
                // retry false.
                while (retry && i < 3)
                {
                    using (WordOperator wordHelper = new WordOperator(FilePath, false))
                    {
                        html = wordHelper.WordToHtml(ref retry);
                    }

                    i++;
                }

                // This raises Success with the html string from the last attempt, even if that
                // attempt still set retry.
                OnMissionComplete.Invoke(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Success,
                    Data = new JObject(
                        new JProperty("html", html)
                        ),
                });
            }
            catch (Exception e)
            {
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

        #endregion
    }
}
