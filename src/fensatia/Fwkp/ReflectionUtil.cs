/*
 * Hands a proxy's call to the host: the member of the same name and arity in the host type whose
 * full name is the proxy's with "fensatia" read as "Aisino". Each proxy instance keeps one host
 * instance; a proxy constructor creates it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace fensatia.Fwkp
{
    public class ReflectionUtil
    {
        private static readonly ConditionalWeakTable<object, object> hosts = new ConditionalWeakTable<object, object>();

        public static object Invoke(object target, MethodBase method, object[] args)
        {
            string name = "Aisino" + method.DeclaringType.FullName.Substring("fensatia".Length);
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? Assembly.GetExecutingAssembly().GetReferencedAssemblies().Select(a => Assembly.Load(a).GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new TypeLoadException(name);
            if (method is ConstructorInfo)
                return hosts.GetValue(target, k => Activator.CreateInstance(type));
            MethodInfo m = type.GetMethods().First(x => x.Name == method.Name && x.GetParameters().Length == args.Length);
            object host = m.IsStatic ? null : target == null ? Activator.CreateInstance(type) : hosts.GetValue(target, k => Activator.CreateInstance(type));
            try
            {
                return m.Invoke(host, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
