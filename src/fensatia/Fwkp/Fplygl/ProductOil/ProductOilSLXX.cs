/*
 * Holds an oil inventory item list and three string fields, all null until set. The constructor
 * passes the new instance to ReflectionUtil.Invoke as both the target and the only argument.
 */
using System.Collections.Generic;
using System.Reflection;
using Aisino.FTaxBase;

namespace fensatia.Fwkp.Fplygl.ProductOil
{
    public class ProductOilSLXX
    {
        public List<OilInventoryItem> stockMxList = null;

        public string sbbh = null;
        public string operate = null;
        public string sllsh = null;

        public ProductOilSLXX()
        {
            ReflectionUtil.Invoke(this, MethodInfo.GetCurrentMethod(), new object[] { this });
        }
    }
}
