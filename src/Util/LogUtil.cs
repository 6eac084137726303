using log4net;

namespace core.Util
{
    public class LogUtil
    {
        public static ILog GetLogger<T>()
        {
            return LogManager.GetLogger(typeof(T));
        }

        public static ILog GetLogger2<T>()
        {
            return LogManager.GetLogger(typeof(T));
        }
    }
}
