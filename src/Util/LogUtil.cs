/*
 * Gives each class a log4net logger named after its type.
 */
using log4net;

namespace core.Util
{
    public class LogUtil
    {
        public static ILog GetLogger<T>()
        {
            return LogManager.GetLogger(typeof(T));
        }
    }
}
