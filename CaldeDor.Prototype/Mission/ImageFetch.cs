/*
 * Turns an image named by a URL into a base64 string and reports it through OnMissionComplete.
 * MissionStart parses Url and reads file-scheme images straight from their local path. Http and
 * https images are first downloaded into a cache file; either way the file goes to
 * Misc.BitmapToBase64String. Other schemes, download failures and any other exception are reported
 * as Error events carrying a message.
 */
using System;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Utility;
using System.IO;
using System.Net;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 将企业端的图片提取为base64编码或者将http/https的图片提取为base64返回给企业端
    /// </summary>
    public class ImageFetch : IMission
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Empty default handler so raising the event needs no null check.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

        public ImageFetch()
        {
            Url = string.Empty;
        }

        public bool MissionCheckParam()
        {
            // 图片路径不能为空以及不能为 Empty 或仅包含空格
            if ((Url == null) || string.IsNullOrWhiteSpace(Url))
            {
                return false;
            }
            else
            {
                // Only presence is checked. Whether Url parses as an absolute URI is first tested
                // by the Uri constructor in MissionStart.
                return true;
            }
        }

        public void MissionStart()
        {
            try
            {
                if (!this.MissionCheckParam())
                {
                    // 必要的参数检查不通过
                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)),
                    });
                    return;
                }

                // A relative or malformed Url makes this throw UriFormatException, which the outer
                // catch reports as ExceptionError rather than FileDownloadFail.
                var uri = new Uri(Url);

                // 文件地址的Scheme化为小写
                var scheme = uri.Scheme.ToLowerInvariant();

                // base64Code用于保存image的base64编码
                string base64Code = string.Empty;

                // local image with uri file://D:/debug.bmp
                if (scheme == "file")
                {
                    base64Code = Misc.BitmapToBase64String(uri.LocalPath);

                    this.OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        // 只返回base64编码部分
                        Data = new JObject(new JProperty("base64", base64Code)),
                    });

                    return;
                }
                else if (scheme == "http" || scheme == "https")
                {
                    // The download target is a GUID name without extension under the path from
                    // Cache.AddItem, so repeated fetches of the same URL never overwrite each
                    // other's file.
                    var cachePath = Path.Combine(Cache.AddItem(), Guid.NewGuid().ToString());

                    using (WebClient wc = new WebClient())
                    {
                        // This inner catch turns any exception from the download, the conversion
                        // or a success handler into a FileDownloadFail message naming Url. These
                        // errors therefore never reach the outer catch or the log.
                        try
                        {
                            wc.DownloadFile(uri, cachePath);

                            base64Code = Misc.BitmapToBase64String(cachePath);

                            this.OnMissionComplete(this, new MissionCompleteEventArgs()
                            {
                                Status = MissionStatus.Success,
                                // 只返回base64编码部分
                                Data = new JObject(new JProperty("base64", base64Code)),
                            });
                        }
                        catch
                        {
                            // 下载图片出错
                            this.OnMissionComplete(this, new MissionCompleteEventArgs()
                            {
                                Status = MissionStatus.Error,
                                Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileDownloadFail, Url))),
                            });
                        }
                    }

                    // Both outcomes of the download have already been reported, so control leaves
                    // here instead of falling through to the unsupported-scheme event.
                    return;
                }

                // 其他Scheme的地址无法获取
                this.OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", string.Format(MissionMessage.FileDownloadFail, Url))),
                });
            }
            catch (Exception e)
            {
                // Covers URI parsing and failures in the file-scheme conversion; they are logged
                // and then reported as ExceptionError.
                ExceptionLog.Log(e);

                // 抽取时发生错误
                this.OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError)),
                });
            }
        }
    }
}
