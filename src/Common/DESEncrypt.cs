using System.Text;

namespace core.Common
{
    public class DESEncrypt
    {
        /// <summary>
        /// Key that authorises a change of the card's password.
        /// </summary>
        public static byte[] m_STKey = Encoding.ASCII.GetBytes("23456789");
    }
}
