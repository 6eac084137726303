/*
 * Uploads one issued invoice by passing its code, number and type to FpUploadBean.UploadFp.
 */
using core.Service.Common;

namespace core.Common
{
    public class TaskApi
    {
        public static object[] UploadInv(string fplx, string fpdm, int fphm)
        {
            return FpUploadBean.UploadFp(fpdm, fphm.ToString(), fplx);
        }
    }
}
