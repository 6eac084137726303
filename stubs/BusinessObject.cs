// Stand-in for the host's business objects (Aisino.Fwkp.BusinessObject): the invoice record and
// its enums, with only the members the program reads or writes.
using System;
using System.Collections.Generic;
using System.Reflection;
using Aisino.FTaxBase;

namespace Aisino.Fwkp.BusinessObject
{
    public enum FPLX { ZYFP = 0, PTFP = 2, HYSLDZYFP = 11, JDCFP = 12, JSFP = 41, DZFP = 51 }

    public enum SPXX { SPMC, GGXH, JLDW, SL, DJ, JE, SLV, SE, SPBH, FPHXZ, HSJBZ, FLBM, LSLVBS, XSYH, YHSM }

    public enum FPHXZ { No = 0 }

    public enum ZYFP_LX { Normal = 0 }

    public class InvVolumeApp { }

    public class Fpxx
    {
        public FPLX fplx;
        public ZYFP_LX zyfpLx;
        public string fpdm = "", fphm = "", kprq, jqbh = "", mw, jym, sign, bmbbbh, bz, wspzhm;
        public string gfmc, gfsh, gfdzdh, gfyhzh, xfmc, xfsh, xfdzdh, xfyhzh, xfdh, xfdz, xfzh, xfyh;
        public string je, se, sLv, kpr, skr, fhr, kpsxh, dzsyh, zfsj, redNum, zgswjgdm, zgswjgmc;
        public string blueFpdm = "", blueFphm = "", zyspmc, zyspsm, xsdjbh, dw, xcrs, yshwxx = "";
        public string cyrmc, cyrnsrsbh, spfmc, spfnsrsbh, shrmc, shrnsrsbh, fhrmc, fhrnsrsbh, qyd, czch, ccdw;
        public string cllx, cpxh = "", cd, hgzh, jkzmsh, sjdh, fdjhm, clsbdh, sccjmc;
        public string esc_qylx, esc_kpr, esc_gfdm, esc_gfdh, esc_gfdz, esc_xfmc, esc_xfdm, esc_xfdh, esc_xfdz;
        public string esc_cpzh, esc_djzh, esc_cllx, esc_cjh, esc_cpxh, esc_cgsmc, esc_jymc, esc_jydz, esc_jysh;
        public string esc_jyyhzh, esc_jydh, esc_scmc, esc_scdz, esc_scsh, esc_scyhzh, esc_scdh, esc_bz;
        public string esc_flbm, esc_zxbm, esc_xsyh, esc_yhsm, esc_lslbs;
        public int bszt;
        public bool zfbz, dybz, isRed;
        public List<Dictionary<SPXX, string>> Mxxx = new List<Dictionary<SPXX, string>>();
        public List<Dictionary<SPXX, string>> Qdxx;

        // The invoice-record view read by the download-request builder.
        public string Lxdm { get; set; }
        public string Zf { get; set; }
        public string Cpybh { get; set; }
        public bool IsHzxx { get; set; }
        public string Byzd1 { get; set; }
        public string Byzd2 { get; set; }
        public string Byzd3 { get; set; }
        public FpxxFppf Fppf { get; set; }
        public List<FpxxSpxx> Spxx { get; set; }
        public List<FpxxMx> InnerList { get; set; }
        public string Fpdm { get { return fpdm; } }
        public string Fphm { get { return fphm; } }
        public string Kprq { get { return kprq; } }
        public string Jym { get { return jym; } }
        public string XhfMc { get { return xfmc; } }
        public string XhfNsrsbh { get { return xfsh; } }
        public string XhfDzdh { get { return xfdzdh; } }
        public string XhfYhzh { get { return xfyhzh; } }
        public string GhfMc { get { return gfmc; } }
        public string GhfNsrsbh { get { return gfsh; } }
        public string GhfDzdh { get { return gfdzdh; } }
        public string GhfYhzh { get { return gfyhzh; } }
        public decimal Je { get { return decimal.Parse(je); } }
        public decimal Se { get { return decimal.Parse(se); } }

        /// <summary>Fills this record from the card's detail of an issued invoice.</summary>
        public void RepairInv(InvDetail detail, int flag)
        {
            foreach (FieldInfo f in typeof(Fpxx).GetFields())
                f.SetValue(this, f.GetValue(detail.Invoice));
        }
    }

    public class FpxxFppf { public string Zffpdm, Zffphm; }

    public class FpxxSpxx { public string Spmc, Fphxz; }

    public class FpxxMx
    {
        public string _Je, _Sl, _Spbm, _Spmc, _Slbs, _Yhzcbs, _Yhzcsm, _LslBz;
        public decimal _Dj;
    }
}
