/*
 * Holds an online order's delivery, payment and amount details in the shape stored for
 * AcSolvaDexOnlineOrder, and can turn them into a one-row DataTable. An instance is built either
 * empty or by copying from a ROCreateSolvaDexOrder, and after the copy no string property is left
 * null. The DataAnnotations length limits describe the stored columns; nothing in this class
 * checks them.
 */
using System.ComponentModel.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcSolvaDexOnlineOrder
    {
        [Required]
        [MaxLength(20)]
        public string AcSolvaDexOnlineOrderID { get; set; }

        [MaxLength(50)]
        public string PaymentMethod { get; set; }

        [MaxLength(50)]
        public string DeliveryType { get; set; }

        [MaxLength(50)]
        public string DriverType { get; set; }

        [MaxLength(50)]
        public string VerificationCode { get; set; }

        [MaxLength(50)]
        public string OrderStatus { get; set; }

        [MaxLength(30)]
        public string DeliveryOrderNo { get; set; }

        [MaxLength(20)]
        public string PreferredSlot { get; set; }

        public bool NextDayDelivery { get; set; }

        [MaxLength(100)]
        public string MemberCardNumber { get; set; }

        [MaxLength(100)]
        public string City { get; set; }

        public string PostCode { get; set; }

        [MaxLength(100)]
        public string State { get; set; }

        public string JsonRequestBody { get; set; }

        /// <summary>
        /// The amount fields are floats copied as given; nothing here checks that they add up to
        /// Total.
        /// </summary>
        public float SubTotal { get; set; }

        public float ShippingFee { get; set; }

        public float Coupon { get; set; }

        public float InCardPoint { get; set; }

        public float InCardCredit { get; set; }

        public float TaxAmount { get; set; }

        public float Total { get; set; }

        public float Rounding { get; set; }

        public string ConsignmentNoteNo { get; set; }

        public string ConsignmentNoteLink { get; set; }

        public string TrackingLink { get; set; }

        public float ShippingDiscount { get; set; }

        [MaxLength(256)]
        public string ShippingAddress1 { get; set; }
        [MaxLength(256)]
        public string ShippingAddress2 { get; set; }

        /// <summary>
        /// Starts the three tracking fields as empty strings, so a new order has no consignment
        /// note or tracking link, yet none of these fields is null.
        /// </summary>
        public AcSolvaDexOnlineOrder()
        {
            this.ConsignmentNoteNo = "";
            this.ConsignmentNoteLink = "";
            this.TrackingLink = "";
        }

        /// <summary>
        /// Copies the order fields one by one after this() has run. ConsignmentNoteNo,
        /// ConsignmentNoteLink and TrackingLink are not copied, so they stay empty.
        /// </summary>
        public AcSolvaDexOnlineOrder(POCO.ROCreateSolvaDexOrder ROorder)
            : this()
        {
            this.AcSolvaDexOnlineOrderID = ROorder.AcSolvaDexOnlineOrderID;
            this.City = ROorder.City;
            this.Coupon = ROorder.Coupon;
            this.DeliveryOrderNo = ROorder.DeliveryOrderNo;
            this.DeliveryType = ROorder.DeliveryType;
            this.DriverType = ROorder.DriverType;
            this.InCardCredit = ROorder.InCardCredit;
            this.InCardPoint = ROorder.InCardPoint;
            this.JsonRequestBody = ROorder.JsonRequestBody;
            this.MemberCardNumber = ROorder.MemberCardNumber;
            this.NextDayDelivery = ROorder.NextDayDelivery;
            this.OrderStatus = ROorder.OrderStatus;
            this.PaymentMethod = ROorder.PaymentMethod;
            this.PostCode = ROorder.PostCode;
            this.PreferredSlot = ROorder.PreferredSlot;
            this.Rounding = ROorder.Rounding;
            this.ShippingFee = ROorder.ShippingFee;
            this.State = ROorder.State;
            this.SubTotal = ROorder.SubTotal;
            this.TaxAmount = ROorder.TaxAmount;
            this.Total = ROorder.Total;
            this.VerificationCode = ROorder.VerificationCode;
            this.ShippingDiscount = ROorder.ShippingDiscount;
            this.ShippingAddress1 = ROorder.ShippingAddress1;
            this.ShippingAddress2 = ROorder.ShippingAddress2;
            // Replaces every string property that is still null with an empty string and leaves
            // non-string fields such as the floats and NextDayDelivery alone. Example: a source
            // PostCode of null ends up as an empty string, so the DataTable later holds text for
            // it rather than a null.
            foreach (var prop in this.GetType().GetProperties())
            {
                if (prop.GetValue(this) == null && prop.PropertyType == "".GetType())
                {
                    prop.SetValue(this, string.Empty);
                }
            }
        }

        /// <summary>
        /// Create a DataTable holding one row with this object's values
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable CreateDataTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            // Works like the cash-sale detail's CreateDataTable but copies values without a DBNull
            // substitution, so it relies on the copy constructor having replaced null strings.
            foreach (var prop in this.GetType().GetProperties())
            {
                dt.Columns.Add(new System.Data.DataColumn(prop.Name, prop.PropertyType));
            }

            var dr = dt.NewRow();
            foreach (var prop in this.GetType().GetProperties())
            {
                dr[prop.Name] = prop.GetValue(this);
            }
            dt.Rows.Add(dr);

            // AcceptChanges leaves the single row Unchanged instead of Added.
            dt.AcceptChanges();

            return dt;
        }
    }
}
