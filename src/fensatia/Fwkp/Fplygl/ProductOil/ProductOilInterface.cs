/*
 * Exposes the oil quota download and return operations as static methods in two groups. Each
 * method packs its arguments into an object array and passes it, with its own MethodInfo and no
 * target instance, to ReflectionUtil.Invoke, then casts any returned object to its declared type.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;
using Aisino.FTaxBase;

namespace fensatia.Fwkp.Fplygl.ProductOil
{
    class ProductOilInterface
    {
        private static ILog logger;
        //log 用标记
        private static bool logFlag;
        //log路径
        private static string logPath;

        //一级模块
        private static TaxCard TaxCardInstance;
        public static string OilDownloadReturnFirInput(List<OilInventoryItem> downloadList, string operate)
        {
            object[] o = { downloadList,operate} ;
            return (string)ReflectionUtil.Invoke(null, MethodInfo.GetCurrentMethod(), o);
        }

        public static bool OilDownloadReturnFirOutput(XmlDocument invList, List<OilInventoryItem> downloadList, int operate)
        {
            object[] parameters = new object[3];
            parameters[0] = invList;
            parameters[1] = downloadList;
            parameters[2] = operate;
            // Here operate is an int, boxed into slot 2, unlike the string operate of the other
            // methods.
            return (bool)ReflectionUtil.Invoke(null, MethodInfo.GetCurrentMethod(), parameters);
        }

        public static void CPYflbmList()
        {
            // This method takes no parameters, so it passes an empty array and discards the
            // result.
            ReflectionUtil.Invoke(null, MethodInfo.GetCurrentMethod(), new object[0]);
        }


        //二级模块

        public static bool OilDownloadReturnFir(List<OilInventoryItem> stockMxList, string operate, string lsh)
        {
            object[] parameters = new object[3];
            parameters[0] = stockMxList;
            parameters[1] = operate;
            parameters[2] = lsh;
            return (bool)ReflectionUtil.Invoke(null, MethodInfo.GetCurrentMethod(), parameters);
        }

        public static List<OilInventoryItem> OilDownloadReturnSec(string dcSlh, string operate, out bool retFlag)
        {
            // Only slots 0 and 1 are filled, and slot 2 stays null as the place for the out value.
            object[] parameters = new object[3];
            parameters[0] = dcSlh;
            parameters[1] = operate;
            object rs = ReflectionUtil.Invoke(null, MethodInfo.GetCurrentMethod(), parameters);
            // The invoked code writes the out value back into parameters.
            // A bool must be in slot 2 by now, since a null there makes this unboxing cast throw.
            retFlag = (bool)parameters[2];
            return (List<OilInventoryItem>)rs;
        }

    }
}
