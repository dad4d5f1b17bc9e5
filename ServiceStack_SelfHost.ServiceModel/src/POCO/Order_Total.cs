/*
 * Describes one summary entry of an order, such as a subtotal, voucher, point or credit
 * redemption, rounding or shipping, selected by Code. Amount travels as text, although it is
 * documented as a decimal.
 */
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class Order_Total
    {
        [ApiMember(Description = "Description of the code/payment", DataType = "string")]
        public string Title { get; set; }

        [ApiMember(Description = "Type of Codes: total, sub_total, vouchercode, incard_point, incard_credit, rounding, shipping, shippingdiscount. Other codes are invalid.", DataType = "String")]
        public string Code { get; set; }

        [ApiMember(Description = "Amount of the code/payment", DataType = "DECIMAL(18,2)")]
        public string Amount { get; set; }
    }
}
