/*
 * Builds the remark a red invoice carries, naming the original invoice's code and number.
 */
namespace core.Common
{
    public class NotesUtil
    {
        /// <summary>
        /// 红字发票备注：对应的正数发票代码和号码
        /// </summary>
        public static string GetRedInvNotes(string fpdm, string fphm)
        {
            return "对应正数发票代码:" + fpdm + "号码:" + fphm;
        }
    }
}
