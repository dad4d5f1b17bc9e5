namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    /// <summary>
    /// Full cash sale request: header, line items, online order data and payments.
    /// </summary>
    public class ROCreateCashSaleMasterDetail
    {
        public ROCreateCashSaleM rOCreateCashSaleM { get; set; }

        public ROCreateCashSaleDetail[] rOCreateCashSaleDetail { get; set; }

        public ROCreateSolvaDexOrder rOCreateSolvaDexOrder { get; set; }

        /// <summary>
        /// Vouching Payment wit Amount
        /// </summary>
        public AcCSMPaymentVoucher[] VoucherList { get; set; }

        /// <summary>
        /// extra payments like COD, online payment. Eg: cash, online(payment code) 
        /// </summary>
        public AcCSMPaymentCode[] CustomPaymentCodeArray { get; set; }

        /// <summary>
        /// For iPay88 script, otherwise pass null
        /// </summary>
        public int? PaymentID { get; set; }
    }
}
