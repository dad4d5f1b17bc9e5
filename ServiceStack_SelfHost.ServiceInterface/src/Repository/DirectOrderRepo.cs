/*
 * Creates and updates direct-order cash-sale records. Master and detail rows are written by stored
 * procedures that take one parameter per public property of the nested parameter classes, named
 * "@" plus the property name. Each command gets a 300-second timeout and `_transaction` when one
 * is set. A write that reports fewer than one affected row throws instead of returning false. The
 * existence check delegates to an AcCSMRepo on the same connection. The delivery update splits the
 * address into up to four 100-character lines and writes only the delivery columns of the row with
 * the given document number.
 */
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class DirectOrderRepo : AbstractRepoWithTransaction
    {
        public DirectOrderRepo(IDbConnection db) : base(db) { }
        public DirectOrderRepo(IDbConnection db, IDbTransaction dbTransaction)
            : base(db)
        {
            this._transaction = dbTransaction;
        }
        public bool CheckOrderIsExist(string documentNo)
        {
            // The helper repo is built with the connection only; this repo's `_transaction` is not
            // passed to it.
            var cashSaleMasterRepo = new AcCSMRepo(this._DbContext);
            AcCSM acCsmRecord = cashSaleMasterRepo.GetRecordByDocumentNoOrReceipt(documentNo);

            return acCsmRecord != null;
        }

        public void CreateNewAcCSMRecord(CreateNewAcCSMRecordParam param)
        {
            IDbCommand command = _DbContext.CreateCommand();
            // The timeout is in seconds, so the procedure may run up to five minutes before the
            // command fails.
            command.CommandTimeout = 300;
            if (_transaction != null)
            {
                command.Transaction = _transaction;
            }

            command.CommandType = CommandType.StoredProcedure;

            foreach (var sqlParam in param.CreateSqlParameterArray())
            {
                command.Parameters.Add(sqlParam);
            }

            command.CommandText = "dbo.DirectCreateCashSaleM";

            int recordAffected = command.ExecuteNonQuery();

            // The check catches both zero rows and -1, which ExecuteNonQuery returns when the
            // procedure suppresses row counts.
            if (recordAffected < 1)
            {
                throw new Exception("Database error: CreateNewAcCSMRecord has not create new record in AcCSM.");
            }
        }


        public void CreateNewAcCSDRecord(CreateNewAcCSDRecordParam param)
        {
            IDbCommand command = _DbContext.CreateCommand();
            command.CommandTimeout = 300;
            if (_transaction != null)
            {
                command.Transaction = _transaction;
            }

            command.CommandType = CommandType.StoredProcedure;

            #region ADD PARAMTER

            foreach (var sqlParam in param.CreateSqlParameterArray())
            {
                command.Parameters.Add(sqlParam);
            }

            #endregion

            command.CommandText = "dbo.DirectCreateCashSaleD";

            // Like the master insert, anything below one affected row, including -1, is treated as
            // a failure and throws.
            int recordAffected = command.ExecuteNonQuery();

            if (recordAffected < 1)
            {
                throw new Exception("Database error: CreateNewAcCSMRecord has not create new record in AcCSM.");
            }
        }


        public void CreateNewAcCSMPaymentRecord()
        {

        }

        public void UpdateAcCSM_DeliveryOrderInfo(string documentNo,string RecipientName, string  TelNo , string Address , string deliveryTrackingNo,string deliveryTrackingLink)
        {
            // The address is cut into 100-character pieces. For example, 250 characters give
            // pieces of 100, 100 and 50. A null address throws once ToArray runs the iterator.
            string[] StringResult = SplitByLength(Address, 100).ToArray();

            string[] addressList = new string[4];

            // When there are fewer than four pieces, the out-of-range read is caught and that slot
            // stays null. Text beyond 400 characters is dropped.
            for (int i = 0; i < 4; i++)
            {
                try
                {
                    addressList[i] = StringResult[i];
                }
                catch (IndexOutOfRangeException)
                {

                }
            }
            
            

            // Only the listed columns are updated, and only on the row whose DocumentNo matches.
            // Address slots with no text are passed as null.
            this._DbContext.UpdateOnlyFields<AcCSM>(
                new AcCSM { CustomerName =RecipientName , ShipTel1 =TelNo , ShipAddress1 = addressList[0] , ShipAddress2 = addressList[1] , ShipAddress3 = addressList[2], ShipAddress4 = addressList[3],
                    DeliveryTrackingLink =deliveryTrackingLink , DeliveryTrackingNo=deliveryTrackingNo},
                    csm => new
                    {
                        CustomerName = csm.CustomerName,
                        ShipTel1 = csm.ShipTel1 ,
                        ShipAddress1 = csm.ShipAddress1,
                        ShipAddress2 = csm.ShipAddress2,
                        ShipAddress4 = csm.ShipAddress4,
                        ShipAddress3 = csm.ShipAddress3,
                        DeliveryTrackingLink = csm.DeliveryTrackingLink ,
                        DeliveryTrackingNo =csm.DeliveryTrackingNo
                    }, where :csm => csm.DocumentNo == documentNo);
        }

        /// <summary>
        /// Yields consecutive slices of at most maxLength characters, with a shorter last slice.
        /// For example, "abcde" with 2 gives "ab", "cd", "e". An empty string yields nothing.
        /// </summary>
        IEnumerable<string> SplitByLength(string str, int maxLength)
        {
            for (int index = 0; index < str.Length; index += maxLength)
            {
                yield return str.Substring(index, Math.Min(maxLength, str.Length - index));
            }
        }

        /// <summary>
        /// Holds the arguments for dbo.DirectCreateCashSaleM. Each public property is sent as a
        /// parameter, so adding or renaming one changes what the procedure receives.
        /// </summary>
        public class CreateNewAcCSMRecordParam
        {

            public string DocumentNo { get; set; }

            public DateTime CreateDate { get; set; }

            public string MemberCardNo { get; set; }

            public string CustomerFirstName { get; set; }

            public string CustomerLastName { get; set; }

            public string Cashier { get; set; }

            public string Remark { get; set; }

            public string VendorChannel { get; set; }

            public string TaxCode { get; set; }

            public float Amount { get; set; }

            public string TableNo { get; set; }

            public int Pax { get; set; }

            public int TotalQuantity { get; set; }

            public string Status { get; set; }

            public float RoundCent { get; set; }

            public float ServiceChargeAmount { get; set; }

            public float Discount { get; set; }

            public string AcDocumentChannelOrderID { get; set; }

            public string IsGstReg { get; set; }

            public string IsEnableSLT { get; set; }

            public string IsEnableSVT { get; set; }

            public string PaymentType { get; set; }

            public float PaymentAmount { get; set; }

            /// <summary>
            /// Stored-procedure parameters are bound by name, so the order in which reflection
            /// returns properties does not matter.
            /// </summary>
            public System.Data.SqlClient.SqlParameter[] CreateSqlParameterArray()
            {
                List<System.Data.SqlClient.SqlParameter> paramList = new List<System.Data.SqlClient.SqlParameter>();

                foreach (var prop in this.GetType().GetProperties())
                {
                    var sqlParameter = new System.Data.SqlClient.SqlParameter();
                    sqlParameter.ParameterName = "@" + prop.Name;
                    // A null value is sent as a database null, so the parameter is still supplied.
                    sqlParameter.Value = prop.GetValue(this) ?? DBNull.Value;

                    paramList.Add(sqlParameter);
                }

                return paramList.ToArray();
            }
        }

        /// <summary>
        /// Holds the arguments for dbo.DirectCreateCashSaleD, including the modifier fields. Every
        /// public property below is sent as a parameter.
        /// </summary>
        public class CreateNewAcCSDRecordParam
        {
            public string DocumentNo { get; set; }
            public int ItemNo { get; set; }
            public int PositionNo { get; set; }
            public string Barcode { get; set; }
            public string TableNo { get; set; }
            public string Description { get; set; }
            public float Price { get; set; }
            public float PriceWithTax { get; set; }
            public float TotalPriceWithoutTax { get; set; }
            public float ItemTotal { get; set; }
            public float ItemTotalWithTax { get; set; }
            public float Discount { get; set; }
            public float TotalDiscountBeforeTax { get; set; }
            public float TotalDiscountAfterTax { get; set; }
            public float TaxAmount { get; set; }
            public int Quantity { get; set; }
            public string TaxCode { get; set; }
            public DateTime CreateDate { get; set; }
            public string IsModifier { get; set; }


            public string AcDocumentChannelID { get; set; }


            /// MODIFIER

            /// <summary>
            /// ModifierType
            /// </summary>
            public string Type { get; set; } // ModifierType

            /// <summary>
            /// ModifierGroup
            /// </summary>
            public string ModifierGroup { get; set; }

            /// <summary>
            /// Seq No
            /// </summary>
            public string RecNo { get; set; }
            /// <summary>
            /// Use API StockID
            /// </summary>
            public string IsUseAPIStockID { get; set; }


            public string StockID { get; set; }

            public string UOM { get; set; }

            public string IsEnableServiceCharge { get; set; } // SC
            /// <summary>
            /// GST Comm Type /Register
            /// food is Y
            /// </summary>
            public string sIsGSTCom { get; set; }

            /// <summary>
            /// IsTaxInclusive
            /// </summary>
            public string IsGstTaxExc { get; set; }

            public CreateNewAcCSDRecordParam()
            {
                // An unset IsUseAPIStockID is sent as "N", not as an empty string.
                IsUseAPIStockID = "N";
            }

            public SqlParameter[] CreateSqlParameterArray()
            {
                List<SqlParameter> paramList = new List<SqlParameter>();

                foreach (var prop in this.GetType().GetProperties())
                {
                    // Unlike the master parameters, null strings become empty strings, and they
                    // are written back onto this instance. After the call, a Barcode that was null
                    // reads as "" and is sent as @Barcode = "".
                    if (prop.PropertyType == typeof(string) && prop.GetValue(this) == null)
                    {
                        prop.SetValue(this, string.Empty);
                    }
                    var sqlParameter = new SqlParameter();
                    sqlParameter.ParameterName = "@" + prop.Name;
                    sqlParameter.Value = prop.GetValue(this);

                    paramList.Add(sqlParameter);
                }

                return paramList.ToArray();
            }
        }
    }
}
