namespace Aisino.FTaxBase { public class TaxCard { } }
