/*
 * Carries a created online order's header values and flattens them into a one-row DataTable. The
 * constructor sets every string to an empty string and every number or flag to 0 or false, so a
 * fresh instance puts no nulls into the table.
 */
using System.Data;
using System.Reflection;
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
	public class ROCreateSolvaDexOrder
	{
		public string AcSolvaDexOnlineOrderID { get; set; }
		public string PaymentMethod { get; set; }
		public string DeliveryType { get; set; }
		public string DriverType { get; set; }
		public string VerificationCode { get; set; }
		public string OrderStatus { get; set; }
		public string DeliveryOrderNo { get; set; }
		public string PreferredSlot { get; set; }
		public bool NextDayDelivery { get; set; }
		public string MemberCardNumber { get; set; }
		public string ShippingAddress1 { get; set; }
		public string ShippingAddress2 { get; set; }
		public string City { get; set; }
		public string PostCode { get; set; }
		public string State { get; set; }
		public float SubTotal { get; set; }
		public float ShippingFee { get; set; }
		public float Coupon { get; set; }
		public float InCardPoint { get; set; }
		public float InCardCredit { get; set; }
		public float TaxAmount { get; set; }
		public float Total { get; set; }
		public float Rounding { get; set; }
		public string JsonRequestBody { get; set; }
		public float ShippingDiscount { get; set; }

		public ROCreateSolvaDexOrder()
		{
			AcSolvaDexOnlineOrderID = "";
			PaymentMethod = "";
			DeliveryType = "";
			DriverType = "";
			VerificationCode = "";
			OrderStatus = "";
			DeliveryOrderNo = "";
			PreferredSlot = "";
			NextDayDelivery = false;
			MemberCardNumber = "";
			ShippingAddress1 = "";
			ShippingAddress2 = "";
			City = "";
			PostCode = "";
			State = "";
			SubTotal = 0;
			ShippingFee = 0;
			Coupon = 0;
			InCardPoint = 0;
			InCardCredit = 0;
			TaxAmount = 0;
			Total = 0;
			Rounding = 0;
			JsonRequestBody = "";
			ShippingDiscount = 0;
		}


		/// <summary>
		/// Makes one column for each public instance property, named and typed after it, so adding
		/// a property adds a column with no other change. Each property type must be one DataColumn
		/// accepts; a Nullable&lt;T&gt; property would make Columns.Add throw.
		/// </summary>
		public DataTable CreateDataTable()
		{
			DataTable dt = new DataTable();
			foreach (PropertyInfo propInfo in this.GetType().GetProperties())
			{
				dt.Columns.Add(new DataColumn(propInfo.Name, propInfo.PropertyType));
			}
			// A datatable will always have one row
			var row = dt.NewRow();
			foreach (PropertyInfo propInfo in this.GetType().GetProperties())
			{
				// Values are copied by property name, matching the columns just made.
				row[propInfo.Name] = propInfo.GetValue(this);
			}
			dt.Rows.Add(row);
			// AcceptChanges marks the row Unchanged instead of Added before the table is returned.
			dt.AcceptChanges();
			return dt;
		}
	}
}
