/*
 * Wraps one shared PubService for single and batch invoice upload and download. DownloadFp and
 * UploadFp raise IsBackGroupUploadDoing while the service call runs and turn any exception into a
 * null result. The four object-array methods pass straight through with no flag and no catch.
 * Static fields hold process-wide state, including an upload status that is written under a lock.
 */
using System;
using System.Collections.Generic;
using Aisino.Framework.MainForm.UpDown;
using Aisino.Fwkp.BusinessObject;

namespace core.Service.Common
{
    public class FpUploadBean
    {
        /// <summary>
        /// 发票上传的发票列表
        /// </summary>
        public static Dictionary<string, string> fpDict = new Dictionary<string, string>();

        public static string FpUploadInfo;

        private static int status;

        private static readonly object StatusLock = new object();
        public static bool dbgFlag = false;

        public static bool httpDoingFlag = false;

        private static readonly object KpLock = new object();

        public static DateTime lastInvTime = DateTime.Now;
        public static DateTime lastReqTime = DateTime.Now;

        public static bool IsBackGroupUploadDoing;

        /// <summary>
        /// Assigns the shared status inside StatusLock; because the field is static, the value is
        /// seen process-wide.
        /// </summary>
        public static void SetUploadStatus(int _status)
        {
            lock (StatusLock)
            {
                status = _status;
            }
        }

        public static int GetUploadStatus()
        {
            return status;
        }

        /// <summary>
        /// One instance, created on first use of the class, serves every static method here.
        /// </summary>
        private static PubService pubService = new PubService();

        /// <summary>
        /// The finally block clears the flag on both success and failure. Any exception becomes a
        /// null return, so callers must test for null.
        /// </summary>
        public static object[] DownloadFp(string str)
        {
            try
            {
                IsBackGroupUploadDoing = true;
                return pubService.DownloadFPBySingle(new object[] { str });
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBackGroupUploadDoing = false;
            }
        }

        /// <summary>
        /// Packs fpdm, fphm and fplx into the array in that order. The flag and null-on-exception
        /// handling match DownloadFp.
        /// </summary>
        public static object[] UploadFp(string fpdm, string fphm,
            string fplx)
        {
            try
            {
                IsBackGroupUploadDoing = true;
                return pubService.UploadFPBySingle(new object[] { fpdm, fphm, fplx });
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBackGroupUploadDoing = false;
            }
        }

        /// <summary>
        /// Unlike UploadFp, these leave the flag untouched and let service exceptions reach the
        /// caller.
        /// </summary>
        public static object[] UploadFPBySingle(object[] objs)
        {
            return pubService.UploadFPBySingle(objs);
        }

        public static object[] UploadFPInPatch(object[] objs)
        {
            return pubService.UploadFPInPatch(objs);
        }

        public static object[] DownloadFPBySingle(object[] objs)
        {
            return pubService.DownloadFPBySingle(objs);
        }

        public static object[] DownloadFPInPatch(object[] objs)
        {
            return pubService.DownloadFPInPatch(objs);
        }

    }
}
