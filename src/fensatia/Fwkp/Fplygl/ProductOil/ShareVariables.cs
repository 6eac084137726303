/*
 * Holds static settings shared by every caller in the process: the config file path, the log path,
 * a sorted string-keyed product list, the tax card instance, the current serial number and a log
 * flag. These stay null or false until assigned.
 */
using System.Collections.Generic;
using Aisino.FTaxBase;

namespace fensatia.Fwkp.Fplygl.ProductOil
{
    public class ShareVariables
    {
        //0 用户ycsb配置文件
        public static string cofPath;
        //1 log路径
        public static string logPath;

        //2成品油明细商品名称，将List转换成SortedList
        public static SortedList<string, string> CPYflbmList;

        //3 税控卡实例
        public static TaxCard staticTaxCardInstance;
        //4 流水号
        public static string staticOilLSH;
        //5 log标记
        public static bool staticLogFlog;

    }
}
