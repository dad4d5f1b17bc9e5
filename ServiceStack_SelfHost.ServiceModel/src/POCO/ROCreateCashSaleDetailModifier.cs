/*
 * Extends a cash-sale line with the extra stock, unit, printer and tax fields a modifier line
 * needs; the inherited CreateDataTable adds columns for these as well.
 */
namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class ROCreateCashSaleDetailModifier : ROCreateCashSaleDetail
    {
        public string StockID { get; set; }

        public int UomQty { get; set; }

        public string RecNo { get; set; }

        public string OrderTerminal { get; set; }

        public string TaxPerc { get; set; }

        public string Printer { get; set; }

        public string IsDiscPrice { get; set; }

        public string sIsGSTCom { get; set; }
    }
}
