/*
 * Uploads one local file to a URL and passes the server's reply on to the listener. MissionStart
 * validates FilePath and UploadUrl, then hands both to a SimpleUploader along with UploadToken. It
 * raises OnMissionComplete with Success or Error depending on what Upload returns, and in both
 * cases the reply text goes in the "data" property. Validation failures and exceptions instead
 * report a "message" property.
 */
using CaldeDor.Prototype.Library.SimpleUpload;
using CaldeDor.Prototype.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 上传文件
    /// </summary>
    public class FileUpload : IMission
    {
        /// <summary>
        /// 上传路径
        /// </summary>
        public String UploadUrl { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public String FilePath { get; set; }
        /// <summary>
        /// 授权令牌
        /// </summary>
        public String UploadToken { get; set; }

        /// <summary>
        /// 任务完成事件
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        /// <summary>
        /// 构造函数
        /// </summary>
        public FileUpload()
            : base()
        {
            // All three values start empty, and MissionCheckParam does not check UploadToken, so
            // an empty token is passed to the uploader as is.
            FilePath = String.Empty;
            UploadUrl = String.Empty;
            UploadToken = String.Empty;
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool MissionCheckParam()
        {
            //参数的有效性判断
            if (String.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }
            // Only absolute URIs pass: a relative path such as "upload/file" is rejected, while a
            // full URL with a scheme and host is accepted.
            if (String.IsNullOrWhiteSpace(UploadUrl) || !Uri.IsWellFormedUriString(UploadUrl, UriKind.Absolute))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 任务开始
        /// </summary>
        public void MissionStart()
        {
            try
            {
                //参数验证
                if (!MissionCheckParam())
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Error,
                        Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty))
                    });
                    return;
                }

                using (SimpleUploader simpUpload = new SimpleUploader(FilePath, UploadUrl))
                {
                    // The token is set before Upload is called, so it applies to this request.
                    simpUpload.Token = UploadToken;

                    string jsonStr;
                    // jsonStr is an out parameter, so it is assigned on both branches; the failure
                    // event carries the uploader's response under the same "data" key as success.
                    if (simpUpload.Upload(out jsonStr))
                    {
                        OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Success,
                            Data = new JObject(new JProperty("data", jsonStr))
                        });
                    }
                    else
                    {
                        OnMissionComplete(this, new MissionCompleteEventArgs()
                        {
                            Status = MissionStatus.Error,
                            Data = new JObject(new JProperty("data", jsonStr))
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the uploader's constructor or from Upload end here and are
                // reported with the generic message, not a "data" property.
                ExceptionLog.Log(e);
                OnMissionComplete(this, new MissionCompleteEventArgs()
                {
                    Status = MissionStatus.Error,
                    Data = new JObject(new JProperty("message", MissionMessage.ExceptionError))
                });
            }
        }
    }
}
