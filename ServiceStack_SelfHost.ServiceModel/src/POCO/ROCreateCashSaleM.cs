/*
 * Holds one cash sale header and turns it into a one-row DataTable whose columns mirror its public
 * properties. Callers fill the properties first and then call CreateDataTable. Nothing is computed
 * or checked here, so totals such as NetAmount or FinalAmount go into the table exactly as they
 * were set.
 */
using System.Data;
using System.Data.SqlTypes;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    /// <summary>
    /// Cash sale header. Its property set defines the columns of the table built below.
    /// </summary>
    public class ROCreateCashSaleM
    {
        public string HoldBillNo { get; set; }

        public SqlDateTime DocumentDate { get; set; }

        public string CreateBy { get; set; }

        public SqlDateTime CreateDate { get; set; }

        public string LocationID { get; set; }

        public string TerminalID { get; set; }

        public string TableNo { get; set; }

        public int Pax { get; set; }

        public float TotalQty { get; set; }

        public float Amount { get; set; }

        public float GSTAmount { get; set; }

        public float NetAmount { get; set; }

        public float RoundCent { get; set; }

        public float FinalAmount { get; set; }

        public string CustomerName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Address4 { get; set; }

        public string Handphone { get; set; }

        public string Type { get; set; }

        public bool Paid { get; set; }

        public string Remark { get; set; }

        public string SolvaDexOrderID { get; set; }

        public string Email { get; set; }

        public string SolvaDexPaymentStatus { get; set; }

        public string InCardNo { get; set; }

        public int InCardPointRedeem { get; set; }

        public int InCardPointCollect { get; set; }

        public float InCardRedeemAmount { get; set; }

        public string ShipAttention { get; set; }

        public string VendorChannelID { get; set; }

        public string ParcelHandlingMethod { get; set; }

        /// <summary>
        /// Same one-row reflection table as the online order. SqlDateTime columns keep their
        /// SqlDateTime type.
        /// </summary>
        public System.Data.DataTable CreateDataTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            // Columns come from the runtime type's public properties, so any property added by a
            // subclass also becomes a column. Each column keeps its declared type, such as int for
            // Pax and float for Amount.
            foreach (var prop in this.GetType().GetProperties())
            {
                dt.Columns.Add(new System.Data.DataColumn(prop.Name, prop.PropertyType));
            }

            var dr = dt.NewRow();
            // Values are read from the same property list in a second pass. A null string, such as
            // an unset Remark, is written as DBNull.Value, which is how a DataRow cell represents
            // a missing value.
            foreach (var prop in this.GetType().GetProperties())
            {
                dr[prop.Name] = prop.GetValue(this) ?? System.DBNull.Value;
            }
            dt.Rows.Add(dr);

            // AcceptChanges sets the new row's RowState to Unchanged instead of Added, so the row
            // reads as already committed.
            dt.AcceptChanges();

            return dt;
        }
    }
}
