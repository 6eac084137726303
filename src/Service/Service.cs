/*
 * Base class of the request services: subclasses must implement onCreate and may override
 * doService, which otherwise answers null. GetReturnXml wraps a code, message and content in the
 * business reply.
 */
namespace core.Service
{
    public abstract class Service
    {
        public abstract void onCreate();

        public virtual string doService(string args)
        {
            return null;
        }

        protected internal static string GetReturnXml(string name, string id, string code, string msg, string content)
        {
            return "<business comment=\"" + name + "\" id=\"" + id + "\"><body yylxdm=\"1\"><output><returncode>" + code + "</returncode><returnmessage>" + msg + "</returnmessage>" + content + "</output></body></business>";
        }
    }
}
