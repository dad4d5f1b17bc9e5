/*
 * Holds one line of a cash sale and can turn itself into a single-row DataTable. CreateDataTable
 * builds one column per public property, typed as that property, then fills one row with the
 * current values.
 */
using System.Data.SqlTypes;
using System.Reflection;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class ROCreateCashSaleDetail
    {
        /// <summary>
        /// DocumentNo
        /// </summary>
        public string HoldBillNo { get; set; }

        public int ItemNo { get; set; }

        public string CreateBy { get; set; }

        public SqlDateTime CreateDate { get; set; }

        public string BarCode { get; set; }

        public string Description { get; set; }

        public float Qty { get; set; }

        public float Price { get; set; }

        public float ItemAmount { get; set; }

        public float Discount { get; set; }

        public float ItemTotal { get; set; }

        public float PriceWGST { get; set; }

        public float DiscountWGST { get; set; }

        public float ItemTotalWGST { get; set; }

        public float ItemGSTAmt { get; set; }

        public float ItemGSTRate { get; set; }

        public string ItemGSTCode { get; set; }

        /// <summary>
        /// Only SetIsModifier can change this value. It stores Y for true and N for false, and the
        /// value stays null until that method is called.
        /// </summary>
        public string IsModifier { get; private set; }

        public void SetIsModifier(bool IsModifier) => this.IsModifier = IsModifier ? "Y" : "N";

        public int PositionNo { get; set; }

        public System.Data.DataTable CreateDataTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            // Uses the runtime type, so a subclass such as ROCreateCashSaleDetailModifier also
            // gets columns for its own properties.
            foreach (PropertyInfo prop in this.GetType().GetProperties())
            {
                dt.Columns.Add(new System.Data.DataColumn(prop.Name, prop.PropertyType));
            }

            var dr = dt.NewRow();
            foreach (PropertyInfo prop in this.GetType().GetProperties())
            {
                // Null values, such as an unset IsModifier or string, are written as DBNull, the
                // form a DataRow uses for a missing value.
                dr[prop.Name] = prop.GetValue(this) ?? System.DBNull.Value;
            }
            dt.Rows.Add(dr);

            // Commits the added row, leaving it in the Unchanged state rather than Added.
            dt.AcceptChanges();

            return dt;
        }
    }
}
