/*
 * Proxy for the host's card tax state. Each method passes itself to ReflectionUtil.Invoke, which
 * runs the same-named parameterless method of Aisino.Fwkp.Bsgl.TaxStateWrapper on one host
 * instance created for this proxy on first use. The result is then cast to the declared type, and
 * a host exception is rethrown unwrapped.
 */
using System;
using System.Reflection;

namespace fensatia.Fwkp.Bsgl
{
    public class TaxStateWrapper
    {
        public bool IsCardOpen()
        {
            return (bool)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public string GetTaxCode()
        {
            return (string)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public DateTime GetReportStartDate()
        {
            return (DateTime)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public DateTime GetLockDate()
        {
            return (DateTime)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public bool IsReported()
        {
            return (bool)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }

        public decimal GetInvLimit()
        {
            return (decimal)ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[0]);
        }
    }
}
