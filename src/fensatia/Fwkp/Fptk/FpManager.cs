/*
 * Proxy for the host's Aisino.Fwkp.Fptk.FpManager: each method is forwarded through
 * ReflectionUtil.Invoke to the host method of the same name, and its result is cast to the
 * declared type.
 */
using System.Reflection;

namespace fensatia.Fwkp.Fptk
{
    public class FpManager
    {
        public string GetMachineNum()
        {
            return (string)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public string GetJskClock()
        {
            return (string)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public string[] GetZgswjg()
        {
            return (string[])ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }
    }
}
