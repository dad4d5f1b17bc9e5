/*
 * Payment method codes with explicit, non-contiguous numeric values; None takes the implicit value
 * 0.
 */
namespace ServiceStack_SelfHost.ServiceModel.Enum
{
    public enum IPay88PaymentTypeEnum
    {
        None,
        /// <summary>
        /// Because the values are explicit and have gaps, casting an integer that matches no member
        /// still succeeds but produces an unnamed enum value.
        /// </summary>
        CreditCard_MYR = 2,
        Maybank2U = 6,
        AllianceOnline = 8,
        AmOnline = 10,
        RHBOnline = 14,
        HongLeongOnline = 15,
        CIMBClick = 20,
        WebCash = 22,
        PublicBankOnline = 31,
        PayPal_MYR = 48,
        CreditCard_MYR_PreAuth = 55,
        BankRakyatInternetBanking = 102,
        AffinOnline = 103,
        Pay4Me_DelayPay = 122,
        BSNOnline = 124,
        BankIslam = 134,
        UOB = 152,
        HongLeong_PEx_QR = 163,
        BankMuamalat = 166,
        OCBC = 167,
        StandardCharteredBank = 168,
        CIMBVirtualAccount_DelayPay = 173,
        HSBCOnlineBanking = 198,
        KuwaitFinanceHouse = 199,
        BoostWallet = 210,
        VCash = 243,
    }
}
