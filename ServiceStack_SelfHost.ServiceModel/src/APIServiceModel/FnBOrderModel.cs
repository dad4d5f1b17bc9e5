/*
 * Holds the request body for creating or updating an order: a header object plus an array of
 * detail items, with ServiceStack attributes supplying API metadata.
 */
using System;
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    [Api(BodyParameter = 3, Description = FNBOrder_API_DESCRIPTION)]
    public class FNBOrder
    {
        /// <summary>
        /// Attribute arguments must be compile-time constants, which is why the description is a
        /// const.
        /// </summary>
        const string FNBOrder_API_DESCRIPTION = "This API is use to CREATE/UPDATE orders for FNB orders. All subsequent request in 'OrderDetail' shall treat as adding product into order.";
        public FNBOrderMaster OrderMaster { get; set; }
        public DirectOrderDetailItem[] OrderDetail { get; set; }

    }

    public class FNBOrderMaster
    {
        [ApiMember(Description = "Order ID of the order bill", DataType = "NVARCHAR(20)")]
        public string OrderId { get; set; }
        /// <summary>
        /// Kept as a string, so no date format is enforced at this level.
        /// </summary>
        public string OrderDateTime { get; set; }
        public string MemberCardNo { get; set; }
        public string CustomerName { get; set; }
        public string IsPaid { get; set; }
        public string Remark { get; set; }
        public string VendorChannel { get; set; }


        [ApiMember(Description = "Number of Person at the table.", DataType = "Int32")]
        public int Pax { get; set; }

        [ApiMember(Description = "Table Number. eg: T1, T2, D20", DataType = "NVARCHAR(20)")]
        public string TableNo { get; set; }
    }
}
