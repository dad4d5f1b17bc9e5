/*
 * Creates cash-sale header and line records through stored procedures and updates delivery details
 * on AcCSM rows. Callers fill a CreateNewAcCSMRecordParam or CreateNewAcCSDRecordParam, and
 * reflection turns its public properties into named SQL parameters. The create methods run the
 * matching procedure inside _transaction when one was given, and throw when no affected rows are
 * reported. The delivery update splits a long address into up to four 100-character lines, then
 * writes only the shipping and tracking columns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Repository {
    public class DirectOrderRepo : AbstractRepoWithTransaction {

        public DirectOrderRepo(System.Data.IDbConnection db)
            : base(db) {
        }

        /// <summary>
        /// Stores the transaction so the create commands enlist in it, and it must belong to db.
        /// </summary>
        public DirectOrderRepo(System.Data.IDbConnection db, System.Data.IDbTransaction dbTransaction)
            : base(db) {
            _transaction = dbTransaction;
        }

        public bool CheckOrderIsExist(string documentNo) {
            var _repository_ = new AcCSMRepo(_DbContext);
            // Existence is checked through AcCSMRepo, which matches the value against either
            // DocumentNo or ReceiptNo, so a receipt number also counts as an existing order.
            return _repository_.GetRecordByDocumentNoOrReceipt(documentNo) != null;
        }

        public void CreateNewAcCSMRecord(CreateNewAcCSMRecordParam param) {
            var dbCommand = _DbContext.CreateCommand();
            // Allows up to 300 seconds for the procedure instead of the ADO.NET default of 30.
            dbCommand.CommandTimeout = 300;

            if (_transaction != null)
                dbCommand.Transaction = _transaction;

            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // Each property yields one parameter, and stored-procedure parameters are bound by
            // name, not by position.
            foreach (var sqlParam in param.CreateSqlParameterArray()) {
                dbCommand.Parameters.Add(sqlParam);
            }
            dbCommand.CommandText = "dbo.DirectCreateCashSaleM";
            // A count below one is treated as a failure and ends the caller's work with an
            // exception. This includes -1, which is returned when the procedure suppresses row
            // counts.
            if (dbCommand.ExecuteNonQuery() < 1) {
                throw new Exception("Database error: CreateNewAcCSMRecord has not create new record in AcCSM.");
            }
        }

	    public void CreateNewAcCSDRecord(CreateNewAcCSDRecordParam param) {
            var dbCommand = _DbContext.CreateCommand();
            dbCommand.CommandTimeout = 300;

            if (_transaction != null)
                dbCommand.Transaction = _transaction;

            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // The parameters come from CreateNewAcCSDRecordParam, which also replaces null strings
            // on the param object with empty strings.
            foreach (var sqlParam in param.CreateSqlParameterArray() ) {
                dbCommand.Parameters.Add(sqlParam);
            }
            dbCommand.CommandText = "dbo.DirectCreateCashSaleD";
            // The same rule as the header insert applies: no reported row count raises an
            // exception.
            if (dbCommand.ExecuteNonQuery() < 1) {
                throw new Exception("Database error: CreateNewAcCSMRecord has not create new record in AcCSM.");
            }
        }

        public void CreateNewAcCSMPaymentRecord() {
        }

        public void UpdateAcCSM_DeliveryOrderInfo(string documentNo, string RecipientName, string TelNo, string Address , string deliveryTrackingNo , string deliveryTrackingLink) {
            // The address is cut into 100-character pieces, so 250 characters gives pieces of 100,
            // 100 and 50. A null Address throws from SplitByLength.
            string[] ShippingAddress = SplitByLength(Address, 100).ToArray();
            string[] addressLineAry = new string[4];
            for ( int i = 0; i < 4; i++) {
                
                try {
                    // An index past the pieces produced leaves that slot null, so the
                    // 250-character example writes null to ShipAddress4, and any text beyond 400
                    // characters is dropped.
                    addressLineAry[i] = ShippingAddress[i];
                }catch(IndexOutOfRangeException) {

                }
            }

            // Only the listed columns are updated, for every row whose DocumentNo matches, and
            // CustomerName receives the recipient name.
            _DbContext.UpdateOnlyFields(
                        new AcCSM() {
                            CustomerName = RecipientName,
                            ShipTel1 = TelNo,
                            ShipAddress1 = addressLineAry[0],
                            ShipAddress2 = addressLineAry[1],
                            ShipAddress3 = addressLineAry[2],
                            ShipAddress4 = addressLineAry[3],
                            DeliveryTrackingLink = deliveryTrackingLink,
                            DeliveryTrackingNo =  deliveryTrackingNo,
                        } //Only update the field with values specified
                      , csm => new {
                          csm.CustomerName,
                          csm.ShipTel1,
                          csm.ShipAddress1,
                          csm.ShipAddress2,
                          csm.ShipAddress4,
                          csm.ShipAddress3,
                          csm.DeliveryTrackingLink,
                          csm.DeliveryTrackingNo,
                      }
                      , csm => csm.DocumentNo == documentNo
            );
        }

        private IEnumerable<string> SplitByLength(string str, int maxLength) {
            // Lazily yields consecutive substrings of at most maxLength, with the last piece
            // holding the remainder. An empty string yields nothing.
            for (int index = 0; index < str.Length; index += maxLength) {
                yield return str.Substring(index, Math.Min(maxLength, str.Length - index));
            }
        }
        
        /// <summary>
        /// Property names become the parameter names of dbo.DirectCreateCashSaleM, so renaming or
        /// adding a property changes what the procedure receives.
        /// </summary>
        public class CreateNewAcCSMRecordParam {
            public string DocumentNo                { get; set; }
            public DateTime CreateDate              { get; set; }
            public string MemberCardNo              { get; set; }
            public string CustomerFirstName         { get; set; }
            public string CustomerLastName          { get; set; }
            public string Cashier                   { get; set; }
            public string Remark                    { get; set; }
            public string VendorChannel             { get; set; }
            public string TaxCode                   { get; set; }
            public float Amount                     { get; set; }
            public string TableNo                   { get; set; }
            public int Pax                          { get; set; }
            public int TotalQuantity                { get; set; } 
            public string Status                    { get; set; } 
            public float RoundCent                  { get; set; } 
            public float ServiceChargeAmount        { get; set; } 
            public string AcDocumentChannelOrderID  { get; set; }
            public string IsGstReg                  { get; set; }
            public string IsEnableSLT               { get; set; }
            public string IsEnableSVT               { get; set; } 
            public string PaymentType               { get; set; } 
            public float PaymentAmount              { get; set; }       

            /// <summary>
            /// Parameter names come from property names, so they must match the procedure; null
            /// values are passed as database nulls.
            /// </summary>
            public SqlParameter[] CreateSqlParameterArray() {
                var outParamList = new List<SqlParameter>();
                foreach (var columnProp in this.GetType().GetProperties()) {
                    var _param = new SqlParameter();
                    _param.ParameterName = "@" + columnProp.Name;
                    _param.Value = columnProp.GetValue(this) ?? DBNull.Value;
                    outParamList.Add(_param);
                }
                return outParamList.ToArray();
            }
        }

        /// <summary>
        /// Property names become the parameter names of dbo.DirectCreateCashSaleD. IsUseAPIStockID
        /// starts as "N" unless the caller sets it.
        /// </summary>
        public class CreateNewAcCSDRecordParam {
            public string DocumentNo    { get; set; } 
            public int ItemNo           { get; set; }
            public int PositionNo       { get; set; }
            public string Barcode       { get; set; }
            public string TableNo       { get; set; }
            public string Description   { get; set; }
            public float Price          { get; set; }
            public float PriceWithTax   { get; set; }
            public float TotalPriceWithoutTax { get; set; }
            public float ItemTotal      { get; set; }
            public float ItemTotalWithTax { get; set; }
            public float Discount       { get; set; }
            public float TotalDiscountBeforeTax { get; set; }
            public float TotalDiscountAfterTax { get; set; }
            public float TaxAmount      { get; set; }
            public int Quantity         { get; set; }
            public string TaxCode       { get; set; }
            public DateTime CreateDate  { get; set; } 
            public string IsModifier    { get; set; } 
            public string AcDocumentChannelID   { get; set; } 
            public string Type          { get; set; } 
            public string ModifierGroup { get; set; } 
            public string RecNo         { get; set; }
            public string IsUseAPIStockID { get; set; }
            public string StockID           { get; set; }
            public string UOM           { get; set; }

            public CreateNewAcCSDRecordParam() {
                IsUseAPIStockID = "N";
            }

            public SqlParameter[] CreateSqlParameterArray() {
                var outParamList = new List<SqlParameter>();
                foreach (var columnProp in this.GetType().GetProperties()) {
                    // Unlike the header param, null strings are not sent as database nulls. They
                    // are written back to this object as empty strings, so calling this method
                    // changes the instance, and the parameter then carries the empty string.
                    if (columnProp.PropertyType == typeof(System.String)) {
                        if (columnProp.GetValue(this) == null) {
                            columnProp.SetValue(this, string.Empty);
                        }
                    }
                    var _param = new SqlParameter();
                    _param.ParameterName = "@" + columnProp.Name;
                    // Value types such as Price or CreateDate are sent as they are, so a default
                    // DateTime or a zero amount reaches the procedure unless the caller sets it.
                    _param.Value = columnProp.GetValue(this);
                    outParamList.Add(_param);
                }
                return outParamList.ToArray();
            }
            
        }
        
        
    } // end Class
}
