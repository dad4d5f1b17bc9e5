/*
 * Serves authenticated requests to list, create and cancel order documents, each made of one
 * header row, its detail rows and its voucher rows, stored through OrmLite. Get reads the three
 * tables and groups details and vouchers under each header, with an optional key filter and
 * paging. Both Post handlers follow one path: convert the request order into table types, validate
 * it, check whether a header with that AcMagentoOrderMID exists, and copy every field into fresh
 * entities. They then save those entities in one transaction and, after commit, overwrite a
 * notification file for the POS side; for orders whose MG_Ext_O2O_Type is S2S they also play a
 * sound and print the order. The cancel handler first marks stored rows as Cancelled with raw SQL,
 * and the private helpers write their outcome back into status columns of AcMagentoOrderM.
 */
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace ServiceStack_SelfHost.ServiceInterface
{
    /// <summary>
    /// Every operation here needs an authenticated ServiceStack session, and a request without one
    /// is rejected before any handler runs. The two Post handlers add a permission check on top of
    /// this, while Get relies on this attribute alone.
    /// </summary>
    [Authenticate]
    public class MagentoOrdersService : Service
    {
        /// <summary>
        /// Page size for Get, with pages counted from 1: page N covers headers (N - 1) * 20 + 1
        /// through N * 20 of the sorted list. The constant is both the offset multiplier and the
        /// Take count, so changing it changes where a page starts and how long it is.
        /// </summary>
        private const int PageCount = 20;

        /// <summary>
        /// Both request fields are optional. A null AcMagentoOrderMID keeps every header, and a
        /// null Page returns all matching headers in one response, each with its own sorted details
        /// and vouchers.
        /// </summary>
        public object Get(MagentoOrders request)
        {
            // Select reads the whole header table, and the filtering and sorting then happen in
            // memory, not in SQL. The lambda lets every row through when the request has no
            // AcMagentoOrderMID; otherwise only headers with that key remain, which is zero or one
            // when the key is unique.
            var docHeaders = Db.Select<AcMagentoOrderM>().Where(o => request.AcMagentoOrderMID == null || o.AcMagentoOrderMID == request.AcMagentoOrderMID).OrderBy(p => p.AcMagentoOrderMID);
            // The detail and voucher tables are each read once, in full, and reused for every
            // header in the loop. This saves one query per header, but memory grows with the size
            // of the whole tables, not with the page.
            var docDetails = Db.Select<AcMagentoOrderD>();
            // Vouchers are matched to headers by MG_Order_ID, not by AcMagentoOrderMID as details
            // are. A voucher therefore appears under every header that shares its MG_Order_ID.
            var docVouchers = Db.Select<AcMagentoOrderVoucher>();

            var response = new MagentoOrdersResponse();
            // Paging happens after the sort by AcMagentoOrderMID. For example, Page = 3 skips (3 -
            // 1) * 20 = 40 headers and takes the next 20, positions 41 to 60. LINQ Skip treats a
            // count of zero or less as zero, so Page = 0 or a negative page returns the first 20,
            // and a page past the end returns none.
            foreach (var docHeader in request.Page == null ? docHeaders : docHeaders.Skip((request.Page.Value - 1) * PageCount).Take(PageCount))
            {
                // Each entry pairs the header with its rows sorted by ItemNo. ToList runs the
                // filter at once, so the response holds plain lists rather than deferred queries
                // over the shared tables.
                response.Orders.Add(new MagentoOrder
                {
                    DocumentHeader = docHeader,
                    DocumentDetails = docDetails.Where(o => o.AcMagentoOrderMID == docHeader.AcMagentoOrderMID).OrderBy(p => p.ItemNo).ToList(),
                    DocumentVouchers = docVouchers.Where(o => o.MG_Order_ID == docHeader.MG_Order_ID).OrderBy(p => p.ItemNo).ToList()
                });
            }
            // When the filter or the page matches nothing, the loop adds nothing and the caller
            // gets an empty Orders list, not an error.
            return response;
        }

        /// <summary>
        /// Callers need the MagentoOrders.ADD permission in addition to authentication, and the
        /// cancel handler below checks the same permission string.
        /// </summary>
        [RequiredPermission("MagentoOrders.ADD")]
        public object Post(CreateMagentoOrder request)
        {
            // SaveOrder
            AcMagentoOrderM docHeader = request.CustomerMagentoOrder.DocumentHeader.ConvertTo<AcMagentoOrderM>();
            // ConvertTo maps properties by name from the request types to the table types. A
            // request property with no same-named property on the table type is dropped at this
            // point.
            List<AcMagentoOrderD> docDetails = request.CustomerMagentoOrder.DocumentDetails.ConvertTo<List<AcMagentoOrderD>>();
            List<AcMagentoOrderVoucher> docVouchers = request.CustomerMagentoOrder.DocumentVouchers.ConvertTo<List<AcMagentoOrderVoucher>>();

            // These three objects hold what is actually saved. They are filled field by field
            // below, and only after both validation passes have succeeded.
            var updateDocHeader = new AcMagentoOrderM();
            var updateDocDetails = new List<AcMagentoOrderD>();
            var updateDocVouchers = new List<AcMagentoOrderVoucher>();

            // The first pass runs only the rules of MagentoOrder_Add_Validator against the order
            // as received, before any database access.
            var validator = new MagentoOrder_Add_Validator();

            ServiceStack.FluentValidation.Results.ValidationResult results = new ServiceStack.FluentValidation.Results.ValidationResult();
            results = validator.Validate(request.CustomerMagentoOrder);

            if (!results.IsValid)
            {
                // ToException turns the failed result into a ServiceStack validation exception, so
                // the client gets the field errors and nothing has been written yet.
                throw results.ToException();
            }
            // A second, fresh validator instance takes the rules added at run time, the duplicate
            // check here and the save failure later. These rules then apply to this request only,
            // and their failures reach the client in the same validation-error format as the
            // static rules.
            var saveValidator = new MagentoOrder_Add_Validator();
            var customValidationCommand = Db.CreateCommand();
            // The query returns one row holding 1 when a header with this key exists and no row
            // otherwise. The key is bound as a string parameter to @AcMagentoOrderMID rather than
            // spliced into the SQL text.
            customValidationCommand.CommandText = "SELECT 1 As Record FROM AcMagentoOrderM WHERE AcMagentoOrderMID = @AcMagentoOrderMID";
            customValidationCommand.CommandType = CommandType.Text;
            var parameterAcMagentoOrderM_AcMagentoOrderMID = Db.CreateParam("AcMagentoOrderMID", docHeader.AcMagentoOrderMID, typeof(string));
            customValidationCommand.Parameters.Add(parameterAcMagentoOrderM_AcMagentoOrderMID);
            // ExecuteScalar gives null when the query returns no row, so a non-null result means
            // the key is taken. The order is then refused as a duplicate, and the stored row stays
            // untouched.
            if (customValidationCommand.ExecuteScalar() != null)
            {
                // Order already exists
                saveValidator.RuleFor(r => r).Custom((r, context) =>
                {
                    // BuildPropertyName prefixes IsExists with the current property path, so the
                    // error carries a field name the client can tell apart from ordinary rule
                    // failures.
                    string propertyName = context.ParentContext.PropertyChain.BuildPropertyName("IsExists");
                    string stringMessage = string.Format("Record already exists. MagentoOrder Number: {0}", docHeader.AcMagentoOrderMID);
                    // The failure carries the key as its attempted value and RecordExists as its
                    // error code, which is what a client can test for to recognise a duplicate.
                    ServiceStack.FluentValidation.Results.ValidationFailure newValidationFailure = new ServiceStack.FluentValidation.Results.ValidationFailure(propertyName, stringMessage, docHeader.AcMagentoOrderMID, "RecordExists");
                    context.AddFailure(newValidationFailure);
                });
            }
            // This pass runs the static rules again and, only for an existing key, the duplicate
            // rule. For a new key it gives the same outcome as the first pass.
            results = saveValidator.Validate(request.CustomerMagentoOrder);
            if (!results.IsValid)
            {
                throw results.ToException();
            }
            // Only the properties assigned below carry request values into the saved header. Any
            // property of AcMagentoOrderM not listed keeps the value a new instance starts with,
            // and Save writes it that way. A field added to the type has to be copied here and in
            // the cancel handler to reach the database.
            updateDocHeader.AcMagentoOrderMID = docHeader.AcMagentoOrderMID;
            updateDocHeader.AcMagentoStoreID = docHeader.AcMagentoStoreID;
            updateDocHeader.AcCompanyID = docHeader.AcCompanyID;
            updateDocHeader.MG_Order_ID = docHeader.MG_Order_ID;
            updateDocHeader.MG_Applied_Rule_IDs = docHeader.MG_Applied_Rule_IDs;
            updateDocHeader.MG_Base_Currency_Code = docHeader.MG_Base_Currency_Code;
            updateDocHeader.MG_Base_Discount_Amount = docHeader.MG_Base_Discount_Amount;
            updateDocHeader.MG_Base_Grand_Total = docHeader.MG_Base_Grand_Total;
            updateDocHeader.MG_Base_Discount_Tax_Compensation_Amount = docHeader.MG_Base_Discount_Tax_Compensation_Amount;
            updateDocHeader.MG_Base_Shipping_Amount = docHeader.MG_Base_Shipping_Amount;
            updateDocHeader.MG_Base_Shipping_Discount_Amount = docHeader.MG_Base_Shipping_Discount_Amount;
            updateDocHeader.MG_Base_Shipping_Discount_Tax_Compensation_Amnt = docHeader.MG_Base_Shipping_Discount_Tax_Compensation_Amnt;
            updateDocHeader.MG_Base_Shipping_Incl_Tax = docHeader.MG_Base_Shipping_Incl_Tax;
            updateDocHeader.MG_Base_Shipping_Tax_Amount = docHeader.MG_Base_Shipping_Tax_Amount;
            updateDocHeader.MG_Base_Subtotal = docHeader.MG_Base_Subtotal;
            updateDocHeader.MG_Base_Subtotal_Incl_Tax = docHeader.MG_Base_Subtotal_Incl_Tax;
            updateDocHeader.MG_Base_Tax_Amount = docHeader.MG_Base_Tax_Amount;
            updateDocHeader.MG_Base_Total_Due = docHeader.MG_Base_Total_Due;
            updateDocHeader.MG_Base_To_Global_Rate = docHeader.MG_Base_To_Global_Rate;
            updateDocHeader.MG_Base_To_Order_Rate = docHeader.MG_Base_To_Order_Rate;
            updateDocHeader.MG_Billing_Address_ID = docHeader.MG_Billing_Address_ID;
            updateDocHeader.MG_Coupon_Code = docHeader.MG_Coupon_Code;
            updateDocHeader.MG_Created_At = docHeader.MG_Created_At;
            updateDocHeader.MG_Customer_Email = docHeader.MG_Customer_Email;
            updateDocHeader.MG_Customer_Firstname = docHeader.MG_Customer_Firstname;
            updateDocHeader.MG_Customer_Group_ID = docHeader.MG_Customer_Group_ID;
            updateDocHeader.MG_Customer_ID = docHeader.MG_Customer_ID;
            updateDocHeader.MG_Customer_Is_Guest = docHeader.MG_Customer_Is_Guest;
            updateDocHeader.MG_Customer_Lastname = docHeader.MG_Customer_Lastname;
            updateDocHeader.MG_Customer_Note_Notify = docHeader.MG_Customer_Note_Notify;
            updateDocHeader.MG_Discount_Amount = docHeader.MG_Discount_Amount;
            updateDocHeader.MG_Discount_Description = docHeader.MG_Discount_Description;
            updateDocHeader.MG_Entity_ID = docHeader.MG_Entity_ID;
            updateDocHeader.MG_Global_Currency_Code = docHeader.MG_Global_Currency_Code;
            updateDocHeader.MG_Grand_Total = docHeader.MG_Grand_Total;
            updateDocHeader.MG_Discount_Tax_Compensation_Amount = docHeader.MG_Discount_Tax_Compensation_Amount;
            // MG_Increment_ID is the key the post-commit helpers use to find this row again. If it
            // is empty, their status updates match nothing.
            updateDocHeader.MG_Increment_ID = docHeader.MG_Increment_ID;
            updateDocHeader.MG_Is_Virtual = docHeader.MG_Is_Virtual;
            updateDocHeader.MG_Order_Currency_Code = docHeader.MG_Order_Currency_Code;
            updateDocHeader.MG_Protect_Code = docHeader.MG_Protect_Code;
            updateDocHeader.MG_Quote_ID = docHeader.MG_Quote_ID;
            updateDocHeader.MG_Remote_IP = docHeader.MG_Remote_IP;
            updateDocHeader.MG_Shipping_Amount = docHeader.MG_Shipping_Amount;
            updateDocHeader.MG_Shipping_Description = docHeader.MG_Shipping_Description;
            updateDocHeader.MG_Shipping_Discount_Amount = docHeader.MG_Shipping_Discount_Amount;
            updateDocHeader.MG_Shipping_Discount_Tax_Compensation_Amount = docHeader.MG_Shipping_Discount_Tax_Compensation_Amount;
            updateDocHeader.MG_Shipping_Incl_Tax = docHeader.MG_Shipping_Incl_Tax;
            updateDocHeader.MG_Shipping_Tax_Amount = docHeader.MG_Shipping_Tax_Amount;
            updateDocHeader.MG_State = docHeader.MG_State;
            updateDocHeader.MG_Status = docHeader.MG_Status;
            updateDocHeader.MG_Store_Currency_Code = docHeader.MG_Store_Currency_Code;
            updateDocHeader.MG_Store_ID = docHeader.MG_Store_ID;
            updateDocHeader.MG_Store_Name = docHeader.MG_Store_Name;
            updateDocHeader.MG_Store_To_Base_Rate = docHeader.MG_Store_To_Base_Rate;
            updateDocHeader.MG_Store_To_Order_Rate = docHeader.MG_Store_To_Order_Rate;
            updateDocHeader.MG_Subtotal = docHeader.MG_Subtotal;
            updateDocHeader.MG_Subtotal_Incl_Tax = docHeader.MG_Subtotal_Incl_Tax;
            updateDocHeader.MG_Tax_Amount = docHeader.MG_Tax_Amount;
            updateDocHeader.MG_Total_Due = docHeader.MG_Total_Due;
            updateDocHeader.MG_Total_Item_Count = docHeader.MG_Total_Item_Count;
            updateDocHeader.MG_Total_Qty_Ordered = docHeader.MG_Total_Qty_Ordered;
            updateDocHeader.MG_Updated_At = docHeader.MG_Updated_At;
            updateDocHeader.MG_Weight = docHeader.MG_Weight;
            updateDocHeader.MG_Address_Type = docHeader.MG_Address_Type;
            updateDocHeader.MG_Address_City = docHeader.MG_Address_City;
            updateDocHeader.MG_Address_Country_ID = docHeader.MG_Address_Country_ID;
            updateDocHeader.MG_Address_Customer_Address_ID = docHeader.MG_Address_Customer_Address_ID;
            updateDocHeader.MG_Address_Email = docHeader.MG_Address_Email;
            updateDocHeader.MG_Address_Entity_ID = docHeader.MG_Address_Entity_ID;
            updateDocHeader.MG_Address_Firstname = docHeader.MG_Address_Firstname;
            updateDocHeader.MG_Address_Lastname = docHeader.MG_Address_Lastname;
            updateDocHeader.MG_Address_Parent_ID = docHeader.MG_Address_Parent_ID;
            updateDocHeader.MG_Address_Postcode = docHeader.MG_Address_Postcode;
            updateDocHeader.MG_Address_Region = docHeader.MG_Address_Region;
            updateDocHeader.MG_Address_Region_Code = docHeader.MG_Address_Region_Code;
            updateDocHeader.MG_Address_Street = docHeader.MG_Address_Street;
            updateDocHeader.MG_Address_Telephone = docHeader.MG_Address_Telephone;
            updateDocHeader.MG_Payment_Account_Status = docHeader.MG_Payment_Account_Status;
            updateDocHeader.MG_Payment_Additional_Information = docHeader.MG_Payment_Additional_Information;
            updateDocHeader.MG_Payment_Amount_Ordered = docHeader.MG_Payment_Amount_Ordered;
            updateDocHeader.MG_Payment_Base_Amount_Ordered = docHeader.MG_Payment_Base_Amount_Ordered;
            updateDocHeader.MG_Payment_Base_Amount_Shipping = docHeader.MG_Payment_Base_Amount_Shipping;
            updateDocHeader.MG_Payment_CC_Exp_Year = docHeader.MG_Payment_CC_Exp_Year;
            updateDocHeader.MG_Payment_CC_Last4 = docHeader.MG_Payment_CC_Last4;
            updateDocHeader.MG_Payment_CC_SS_Start_Month = docHeader.MG_Payment_CC_SS_Start_Month;
            updateDocHeader.MG_Payment_MG_Payment_CC_SS_Start_Year = docHeader.MG_Payment_MG_Payment_CC_SS_Start_Year;
            updateDocHeader.MG_Payment_Entity_ID = docHeader.MG_Payment_Entity_ID;
            updateDocHeader.MG_Payment_Method = docHeader.MG_Payment_Method;
            updateDocHeader.MG_Payment_Parent_ID = docHeader.MG_Payment_Parent_ID;
            updateDocHeader.MG_Payment_Shipping_Amount = docHeader.MG_Payment_Shipping_Amount;
            // OrderDate and IsOrderPostedToSales are stored exactly as the request sends them;
            // nothing in this handler sets or checks them.
            updateDocHeader.OrderDate = docHeader.OrderDate;
            updateDocHeader.IsOrderPostedToSales = docHeader.IsOrderPostedToSales;

            // The audit fields and Stamp come from the client, not from the service, so whatever
            // the caller sends is what gets stored.
            updateDocHeader.CreateBy = docHeader.CreateBy;
            updateDocHeader.CreateDate = docHeader.CreateDate;
            updateDocHeader.EditBy = docHeader.EditBy;
            updateDocHeader.EditDate = docHeader.EditDate;
            updateDocHeader.Stamp = docHeader.Stamp;

            // These fields are copied like the rest. MG_Ext_O2O_Type is read again after commit to
            // decide on sound and print, but from the converted request header rather than from
            // this copy.
            updateDocHeader.MG_Ext_Caring_Points_Applied = docHeader.MG_Ext_Caring_Points_Applied;
            updateDocHeader.MG_Ext_Caring_Wallets_Applied = docHeader.MG_Ext_Caring_Wallets_Applied;
            updateDocHeader.MG_Ext_Collection_Code = docHeader.MG_Ext_Collection_Code;
            updateDocHeader.MG_Ext_O2O_Type = docHeader.MG_Ext_O2O_Type;
            updateDocHeader.MG_Ext_Caring_Member_ID = docHeader.MG_Ext_Caring_Member_ID;
            updateDocHeader.MG_Ext_Pickup_Store_ID = docHeader.MG_Ext_Pickup_Store_ID;
            updateDocHeader.MG_Ext_Voucher_List = docHeader.MG_Ext_Voucher_List;

            // The MG_CRM fields are copied unchanged, and no code in this class reads them again.
            updateDocHeader.MG_CRM_Incard_User_ID = docHeader.MG_CRM_Incard_User_ID;
            updateDocHeader.MG_CRM_Card_Number = docHeader.MG_CRM_Card_Number;
            updateDocHeader.MG_CRM_X_Multiplier = docHeader.MG_CRM_X_Multiplier;
            updateDocHeader.MG_CRM_Mobile_Number = docHeader.MG_CRM_Mobile_Number;
            updateDocHeader.MG_CRM_Order_Date = docHeader.MG_CRM_Order_Date;
            updateDocHeader.MG_CRM_Invoice_No = docHeader.MG_CRM_Invoice_No;
            updateDocHeader.MG_CRM_Amount = docHeader.MG_CRM_Amount;
            updateDocHeader.MG_CRM_Ppoints = docHeader.MG_CRM_Ppoints;
            updateDocHeader.MG_CRM_Product = docHeader.MG_CRM_Product;

            var detailValidator = new MagentoOrder_Add_Validator();
            // Each converted detail becomes a fresh AcMagentoOrderD. An empty DocumentDetails list
            // yields no detail rows, and the header is then saved on its own.
            foreach (var sourceDetail in docDetails)
            {
                var destDetail = new AcMagentoOrderD();
                // The detail keeps AcMagentoOrderDID and AcMagentoOrderMID as sent. Get and the
                // reload below attach a detail to a header only through an equal
                // AcMagentoOrderMID, so a mismatched value leaves the row saved but not returned
                // with this order.
                destDetail.AcMagentoOrderDID = sourceDetail.AcMagentoOrderDID;
                destDetail.AcMagentoOrderMID = sourceDetail.AcMagentoOrderMID;
                destDetail.AcMagentoStoreID = sourceDetail.AcMagentoStoreID;
                destDetail.AcCompanyID = sourceDetail.AcCompanyID;
                destDetail.AcStockID = sourceDetail.AcStockID;
                destDetail.AcStockUOMID = sourceDetail.AcStockUOMID;

                // ItemNo is the sort key for details in every read in this class, so it sets the
                // order in which lines come back.
                destDetail.MG_Order_ID = sourceDetail.MG_Order_ID;
                destDetail.ItemNo = sourceDetail.ItemNo;
                destDetail.MG_Amount_Refunded = sourceDetail.MG_Amount_Refunded;
                destDetail.MG_Applied_Rule_IDs = sourceDetail.MG_Applied_Rule_IDs;
                destDetail.MG_Base_Amount_Refunded = sourceDetail.MG_Base_Amount_Refunded;
                destDetail.MG_Base_Discount_Amount = sourceDetail.MG_Base_Discount_Amount;
                destDetail.MG_Base_Discount_Invoiced = sourceDetail.MG_Base_Discount_Invoiced;
                destDetail.MG_Base_Discount_Tax_Compensation_Amount = sourceDetail.MG_Base_Discount_Tax_Compensation_Amount;
                destDetail.MG_Base_Original_Price = sourceDetail.MG_Base_Original_Price;
                destDetail.MG_Base_Price = sourceDetail.MG_Base_Price;
                destDetail.MG_Base_Price_Incl_Tax = sourceDetail.MG_Base_Price_Incl_Tax;
                destDetail.MG_Base_Row_Invoiced = sourceDetail.MG_Base_Row_Invoiced;
                destDetail.MG_Base_Row_Total = sourceDetail.MG_Base_Row_Total;
                destDetail.MG_Base_Row_Total_Incl_Tax = sourceDetail.MG_Base_Row_Total_Incl_Tax;
                destDetail.MG_Base_Tax_Amount = sourceDetail.MG_Base_Tax_Amount;
                destDetail.MG_Base_Tax_Invoiced = sourceDetail.MG_Base_Tax_Invoiced;

                destDetail.MG_Created_At = sourceDetail.MG_Created_At;
                destDetail.MG_Discount_Amount = sourceDetail.MG_Discount_Amount;
                destDetail.MG_Discount_Invoiced = sourceDetail.MG_Discount_Invoiced;
                destDetail.MG_Discount_Percent = sourceDetail.MG_Discount_Percent;
                destDetail.MG_Free_Shipping = sourceDetail.MG_Free_Shipping;
                destDetail.MG_Discount_Tax_Compensation_Amount = sourceDetail.MG_Discount_Tax_Compensation_Amount;
                destDetail.MG_Discount_Tax_Compensation_Canceled = sourceDetail.MG_Discount_Tax_Compensation_Canceled;
                destDetail.MG_Is_Qty_Decimal = sourceDetail.MG_Is_Qty_Decimal;
                destDetail.MG_Is_Virtual = sourceDetail.MG_Is_Virtual;
                destDetail.MG_Item_ID = sourceDetail.MG_Item_ID;
                destDetail.MG_Name = sourceDetail.MG_Name;
                destDetail.MG_No_Discount = sourceDetail.MG_No_Discount;
                destDetail.MG_Original_Price = sourceDetail.MG_Original_Price;
                destDetail.MG_Price = sourceDetail.MG_Price;
                destDetail.MG_Price_Incl_Tax = sourceDetail.MG_Price_Incl_Tax;
                destDetail.MG_Product_ID = sourceDetail.MG_Product_ID;
                destDetail.MG_Product_Type = sourceDetail.MG_Product_Type;
                destDetail.MG_Qty_Canceled = sourceDetail.MG_Qty_Canceled;
                destDetail.MG_Qty_Invoiced = sourceDetail.MG_Qty_Invoiced;
                destDetail.MG_Qty_Ordered = sourceDetail.MG_Qty_Ordered;
                destDetail.MG_Qty_Refunded = sourceDetail.MG_Qty_Refunded;
                destDetail.MG_Qty_Shipped = sourceDetail.MG_Qty_Shipped;
                destDetail.MG_Quote_Item_ID = sourceDetail.MG_Quote_Item_ID;
                destDetail.MG_Row_Invoiced = sourceDetail.MG_Row_Invoiced;
                destDetail.MG_Row_Total = sourceDetail.MG_Row_Total;
                destDetail.MG_Row_Total_Incl_Tax = sourceDetail.MG_Row_Total_Incl_Tax;
                destDetail.MG_Row_Weight = sourceDetail.MG_Row_Weight;
                destDetail.MG_SKU = sourceDetail.MG_SKU;
                destDetail.MG_Store_ID = sourceDetail.MG_Store_ID;
                destDetail.MG_Tax_Amount = sourceDetail.MG_Tax_Amount;
                destDetail.MG_Tax_Canceled = sourceDetail.MG_Tax_Canceled;
                destDetail.MG_Tax_Invoiced = sourceDetail.MG_Tax_Invoiced;
                destDetail.MG_Tax_Percent = sourceDetail.MG_Tax_Percent;
                destDetail.MG_Updated_At = sourceDetail.MG_Updated_At;
                destDetail.MG_Weight = sourceDetail.MG_Weight;

                destDetail.CreateBy = sourceDetail.CreateBy;
                destDetail.CreateDate = sourceDetail.CreateDate;
                destDetail.EditBy = sourceDetail.EditBy;
                destDetail.EditDate = sourceDetail.EditDate;
                destDetail.Stamp = sourceDetail.Stamp;

                updateDocDetails.Add(destDetail);

            }

            // Vouchers are rebuilt the same way. They carry no AcMagentoOrderMID and are tied to
            // the order only through MG_Order_ID when read back.
            foreach (var sourceDetail in docVouchers)
            {
                var destDetail = new AcMagentoOrderVoucher();
                destDetail.AcMagentoOrderVoucherID = sourceDetail.AcMagentoOrderVoucherID;
                destDetail.AcMagentoStoreID = sourceDetail.AcMagentoStoreID;
                destDetail.AcCompanyID = sourceDetail.AcCompanyID;

                // MG_Order_ID is the voucher's only link to its header on every read, so it must
                // equal the header's MG_Order_ID for the voucher to appear with this order.
                destDetail.MG_Order_ID = sourceDetail.MG_Order_ID;
                destDetail.ItemNo = sourceDetail.ItemNo;
                destDetail.MG_Voucher_ID = sourceDetail.MG_Voucher_ID;
                destDetail.MG_Voucher_Code = sourceDetail.MG_Voucher_Code;
                destDetail.MG_Voucher_Amount = sourceDetail.MG_Voucher_Amount;
                destDetail.MG_Voucher_ApprovalNo = sourceDetail.MG_Voucher_ApprovalNo;
                destDetail.AcStockID = sourceDetail.AcStockID;
                destDetail.AcStockUOMID = sourceDetail.AcStockUOMID;
                destDetail.BonusBuyNumber = sourceDetail.BonusBuyNumber;

                destDetail.CreateBy = sourceDetail.CreateBy;
                destDetail.CreateDate = sourceDetail.CreateDate;
                destDetail.EditBy = sourceDetail.EditBy;
                destDetail.EditDate = sourceDetail.EditDate;
                destDetail.Stamp = sourceDetail.Stamp;

                updateDocVouchers.Add(destDetail);

            }

            // Set VAR DB Timeout for save long process
            Db.SetCommandTimeout(600);

            // The 600-second timeout set just above covers the commands that follow on this
            // connection. Header, details and vouchers are saved in one transaction, so if any
            // Save throws before Commit, none of them stays in the database.
            IDbTransaction dbTrans = Db.OpenTransaction();
            // Everything after Commit in this block also runs under the catch below. The S2S test
            // upper-cases the type first, so s2s and S2s also match. A null MG_Ext_O2O_Type fails
            // the test through the null-conditional, which skips the sound and the print.
            try
            {
                // Save Order Header
                Db.Save(updateDocHeader);

                // Save Order Detail
                foreach (var sourceDetail in updateDocDetails)
                {
                    // OrmLite Save inserts the row when its primary key is not found and updates
                    // it otherwise. A resent detail therefore overwrites the stored one instead of
                    // adding a second row.
                    Db.Save(sourceDetail);
                }

                // Save Order Voucher
                foreach (var sourceDetail in updateDocVouchers)
                {
                    Db.Save(sourceDetail);
                }

                // Commit all save event
                dbTrans.Commit();

                // Notify POS to see new item
                NotifyPOSForNewMagentoOrder(updateDocHeader.MG_Increment_ID);

                // When Service Type is Ship to Store
                // then play notification and send to printer
                // otherwise, send to POS to process order (whithout printing immedietly
                if (docHeader.MG_Ext_O2O_Type?.ToUpper() == "S2S")
                {
                    // Play Notification Sound
                    PlayMagentoNotificationSound(updateDocHeader.MG_Increment_ID);

                    // Print SolvaDex Order
                    PrintMagentoOrder(updateDocHeader.MG_Increment_ID);
                }

            }
            catch (Exception ex)
            {
                // A committed transaction has no connection left and nothing to roll back.
                if (dbTrans.Connection != null) dbTrans.Rollback();
                // This rule adds its failure unconditionally, so the Validate call below always
                // fails. The method therefore ends here with a validation exception that carries
                // the caught exception's message. The reload after this catch runs only when the
                // try block finished.
                saveValidator.RuleFor(r => r).Custom((r, context) =>
                {
                    string propertyName = context.ParentContext.PropertyChain.BuildPropertyName("DocumentSaving");
                    // The format places the key, then {1} twice for a blank line, then the caught
                    // message. With key K1 the text reads "Document failed to save. Document
                    // Number: K1", then an empty line, then the error.
                    string stringMessage = string.Format("Document failed to save. Document Number: {0}{1}{1}{2}", docHeader.AcMagentoOrderMID, Environment.NewLine, ex.Message);
                    // The DocumentSaving code, and the field name built from the same word, let a
                    // client tell a storage failure from the RecordExists refusal earlier.
                    ServiceStack.FluentValidation.Results.ValidationFailure newValidationFailure = new ServiceStack.FluentValidation.Results.ValidationFailure(propertyName, stringMessage, docHeader.AcMagentoOrderMID, "DocumentSaving");
                    context.AddFailure(newValidationFailure);
                });
                results = saveValidator.Validate(request.CustomerMagentoOrder);
                if (!results.IsValid)
                {
                    throw results.ToException();
                }
            }

            // The response is read back from the database rather than echoed from the request, so
            // it shows the stored state after the save.
            var customerMagentoOrder = new MagentoOrder();
            // Single looks the header up by AcMagentoOrderMID and gives null when no row has that
            // key.
            customerMagentoOrder.DocumentHeader = Db.Single<AcMagentoOrderM>(x => x.AcMagentoOrderMID == docHeader.AcMagentoOrderMID);
            // Details and vouchers are again loaded in full and filtered in memory, with the same
            // keys and ItemNo order as Get, so this response matches what Get returns for the same
            // order.
            customerMagentoOrder.DocumentDetails = Db.Select<AcMagentoOrderD>().Where(o => o.AcMagentoOrderMID == docHeader.AcMagentoOrderMID).OrderBy(p => p.ItemNo).ToList();
            customerMagentoOrder.DocumentVouchers = Db.Select<AcMagentoOrderVoucher>().Where(o => o.MG_Order_ID == docHeader.MG_Order_ID).OrderBy(p => p.ItemNo).ToList();

            return new CreateMagentoOrderResponse
            {
                CustomerMagentoOrder = customerMagentoOrder
            };
        }

        /// <summary>
        /// Cancels an order that must already exist. It marks the stored rows as Cancelled and then
        /// saves the request's header, details and vouchers the way creation does, repeating the
        /// POS notification and the S2S sound and print. It uses the same permission and the same
        /// validator class as creation.
        /// </summary>
        [RequiredPermission("MagentoOrders.ADD")]
        public object Post(CancelMagentoOrder request)
        {
            // SaveOrder
            AcMagentoOrderM docHeader = request.CustomerMagentoOrder.DocumentHeader.ConvertTo<AcMagentoOrderM>();
            List<AcMagentoOrderD> docDetails = request.CustomerMagentoOrder.DocumentDetails.ConvertTo<List<AcMagentoOrderD>>();
            List<AcMagentoOrderVoucher> docVouchers = request.CustomerMagentoOrder.DocumentVouchers.ConvertTo<List<AcMagentoOrderVoucher>>();

            var updateDocHeader = new AcMagentoOrderM();
            var updateDocDetails = new List<AcMagentoOrderD>();
            var updateDocVouchers = new List<AcMagentoOrderVoucher>();

            // The static rules are the creation rules, so a cancel request must pass the same
            // field checks as a new order.
            var validator = new MagentoOrder_Add_Validator();

            ServiceStack.FluentValidation.Results.ValidationResult results = new ServiceStack.FluentValidation.Results.ValidationResult();
            results = validator.Validate(request.CustomerMagentoOrder);

            if (!results.IsValid)
            {
                throw results.ToException();
            }
            var saveValidator = new MagentoOrder_Add_Validator();
            var customValidationCommand = Db.CreateCommand();
            customValidationCommand.CommandText = "SELECT 1 As Record FROM AcMagentoOrderM WHERE AcMagentoOrderMID = @AcMagentoOrderMID";
            customValidationCommand.CommandType = CommandType.Text;
            var parameterAcMagentoOrderM_AcMagentoOrderMID = Db.CreateParam("AcMagentoOrderMID", docHeader.AcMagentoOrderMID, typeof(string));
            customValidationCommand.Parameters.Add(parameterAcMagentoOrderM_AcMagentoOrderMID);
            // Here a missing row is the error. A null scalar means no header has this
            // AcMagentoOrderMID, and the request is refused with RecordNotExists before any update
            // runs.
            if (customValidationCommand.ExecuteScalar() == null)
            {
                // Header not exists
                saveValidator.RuleFor(r => r).Custom((r, context) =>
                {
                    // IsNotExists and RecordNotExists mirror the duplicate failure of creation, so
                    // a client can handle both through one check on the error code.
                    string propertyName = context.ParentContext.PropertyChain.BuildPropertyName("IsNotExists");
                    string stringMessage = string.Format("Record not exists. MagentoOrder Number: {0}", docHeader.AcMagentoOrderMID);
                    ServiceStack.FluentValidation.Results.ValidationFailure newValidationFailure = new ServiceStack.FluentValidation.Results.ValidationFailure(propertyName, stringMessage, docHeader.AcMagentoOrderMID, "RecordNotExists");
                    context.AddFailure(newValidationFailure);
                });
            }
            // For an existing key this pass repeats only the static rules.
            results = saveValidator.Validate(request.CustomerMagentoOrder);
            if (!results.IsValid)
            {
                throw results.ToException();
            }
            // This header copy matches the create handler field for field. A change to one list
            // needs the same change here, or cancel and create store different sets of values.
            updateDocHeader.AcMagentoOrderMID = docHeader.AcMagentoOrderMID;
            updateDocHeader.AcMagentoStoreID = docHeader.AcMagentoStoreID;
            updateDocHeader.AcCompanyID = docHeader.AcCompanyID;
            updateDocHeader.MG_Order_ID = docHeader.MG_Order_ID;
            updateDocHeader.MG_Applied_Rule_IDs = docHeader.MG_Applied_Rule_IDs;
            updateDocHeader.MG_Base_Currency_Code = docHeader.MG_Base_Currency_Code;
            updateDocHeader.MG_Base_Discount_Amount = docHeader.MG_Base_Discount_Amount;
            updateDocHeader.MG_Base_Grand_Total = docHeader.MG_Base_Grand_Total;
            updateDocHeader.MG_Base_Discount_Tax_Compensation_Amount = docHeader.MG_Base_Discount_Tax_Compensation_Amount;
            updateDocHeader.MG_Base_Shipping_Amount = docHeader.MG_Base_Shipping_Amount;
            updateDocHeader.MG_Base_Shipping_Discount_Amount = docHeader.MG_Base_Shipping_Discount_Amount;
            updateDocHeader.MG_Base_Shipping_Discount_Tax_Compensation_Amnt = docHeader.MG_Base_Shipping_Discount_Tax_Compensation_Amnt;
            updateDocHeader.MG_Base_Shipping_Incl_Tax = docHeader.MG_Base_Shipping_Incl_Tax;
            updateDocHeader.MG_Base_Shipping_Tax_Amount = docHeader.MG_Base_Shipping_Tax_Amount;
            updateDocHeader.MG_Base_Subtotal = docHeader.MG_Base_Subtotal;
            updateDocHeader.MG_Base_Subtotal_Incl_Tax = docHeader.MG_Base_Subtotal_Incl_Tax;
            updateDocHeader.MG_Base_Tax_Amount = docHeader.MG_Base_Tax_Amount;
            updateDocHeader.MG_Base_Total_Due = docHeader.MG_Base_Total_Due;
            updateDocHeader.MG_Base_To_Global_Rate = docHeader.MG_Base_To_Global_Rate;
            updateDocHeader.MG_Base_To_Order_Rate = docHeader.MG_Base_To_Order_Rate;
            updateDocHeader.MG_Billing_Address_ID = docHeader.MG_Billing_Address_ID;
            updateDocHeader.MG_Coupon_Code = docHeader.MG_Coupon_Code;
            updateDocHeader.MG_Created_At = docHeader.MG_Created_At;
            updateDocHeader.MG_Customer_Email = docHeader.MG_Customer_Email;
            updateDocHeader.MG_Customer_Firstname = docHeader.MG_Customer_Firstname;
            updateDocHeader.MG_Customer_Group_ID = docHeader.MG_Customer_Group_ID;
            updateDocHeader.MG_Customer_ID = docHeader.MG_Customer_ID;
            updateDocHeader.MG_Customer_Is_Guest = docHeader.MG_Customer_Is_Guest;
            updateDocHeader.MG_Customer_Lastname = docHeader.MG_Customer_Lastname;
            updateDocHeader.MG_Customer_Note_Notify = docHeader.MG_Customer_Note_Notify;
            updateDocHeader.MG_Discount_Amount = docHeader.MG_Discount_Amount;
            updateDocHeader.MG_Discount_Description = docHeader.MG_Discount_Description;
            updateDocHeader.MG_Entity_ID = docHeader.MG_Entity_ID;
            updateDocHeader.MG_Global_Currency_Code = docHeader.MG_Global_Currency_Code;
            updateDocHeader.MG_Grand_Total = docHeader.MG_Grand_Total;
            updateDocHeader.MG_Discount_Tax_Compensation_Amount = docHeader.MG_Discount_Tax_Compensation_Amount;
            updateDocHeader.MG_Increment_ID = docHeader.MG_Increment_ID;
            updateDocHeader.MG_Is_Virtual = docHeader.MG_Is_Virtual;
            updateDocHeader.MG_Order_Currency_Code = docHeader.MG_Order_Currency_Code;
            updateDocHeader.MG_Protect_Code = docHeader.MG_Protect_Code;
            updateDocHeader.MG_Quote_ID = docHeader.MG_Quote_ID;
            updateDocHeader.MG_Remote_IP = docHeader.MG_Remote_IP;
            updateDocHeader.MG_Shipping_Amount = docHeader.MG_Shipping_Amount;
            updateDocHeader.MG_Shipping_Description = docHeader.MG_Shipping_Description;
            updateDocHeader.MG_Shipping_Discount_Amount = docHeader.MG_Shipping_Discount_Amount;
            updateDocHeader.MG_Shipping_Discount_Tax_Compensation_Amount = docHeader.MG_Shipping_Discount_Tax_Compensation_Amount;
            updateDocHeader.MG_Shipping_Incl_Tax = docHeader.MG_Shipping_Incl_Tax;
            updateDocHeader.MG_Shipping_Tax_Amount = docHeader.MG_Shipping_Tax_Amount;
            updateDocHeader.MG_State = docHeader.MG_State;
            updateDocHeader.MG_Status = docHeader.MG_Status;
            updateDocHeader.MG_Store_Currency_Code = docHeader.MG_Store_Currency_Code;
            updateDocHeader.MG_Store_ID = docHeader.MG_Store_ID;
            updateDocHeader.MG_Store_Name = docHeader.MG_Store_Name;
            updateDocHeader.MG_Store_To_Base_Rate = docHeader.MG_Store_To_Base_Rate;
            updateDocHeader.MG_Store_To_Order_Rate = docHeader.MG_Store_To_Order_Rate;
            updateDocHeader.MG_Subtotal = docHeader.MG_Subtotal;
            updateDocHeader.MG_Subtotal_Incl_Tax = docHeader.MG_Subtotal_Incl_Tax;
            updateDocHeader.MG_Tax_Amount = docHeader.MG_Tax_Amount;
            updateDocHeader.MG_Total_Due = docHeader.MG_Total_Due;
            updateDocHeader.MG_Total_Item_Count = docHeader.MG_Total_Item_Count;
            updateDocHeader.MG_Total_Qty_Ordered = docHeader.MG_Total_Qty_Ordered;
            updateDocHeader.MG_Updated_At = docHeader.MG_Updated_At;
            updateDocHeader.MG_Weight = docHeader.MG_Weight;
            updateDocHeader.MG_Address_Type = docHeader.MG_Address_Type;
            updateDocHeader.MG_Address_City = docHeader.MG_Address_City;
            updateDocHeader.MG_Address_Country_ID = docHeader.MG_Address_Country_ID;
            updateDocHeader.MG_Address_Customer_Address_ID = docHeader.MG_Address_Customer_Address_ID;
            updateDocHeader.MG_Address_Email = docHeader.MG_Address_Email;
            updateDocHeader.MG_Address_Entity_ID = docHeader.MG_Address_Entity_ID;
            updateDocHeader.MG_Address_Firstname = docHeader.MG_Address_Firstname;
            updateDocHeader.MG_Address_Lastname = docHeader.MG_Address_Lastname;
            updateDocHeader.MG_Address_Parent_ID = docHeader.MG_Address_Parent_ID;
            updateDocHeader.MG_Address_Postcode = docHeader.MG_Address_Postcode;
            updateDocHeader.MG_Address_Region = docHeader.MG_Address_Region;
            updateDocHeader.MG_Address_Region_Code = docHeader.MG_Address_Region_Code;
            updateDocHeader.MG_Address_Street = docHeader.MG_Address_Street;
            updateDocHeader.MG_Address_Telephone = docHeader.MG_Address_Telephone;
            updateDocHeader.MG_Payment_Account_Status = docHeader.MG_Payment_Account_Status;
            updateDocHeader.MG_Payment_Additional_Information = docHeader.MG_Payment_Additional_Information;
            updateDocHeader.MG_Payment_Amount_Ordered = docHeader.MG_Payment_Amount_Ordered;
            updateDocHeader.MG_Payment_Base_Amount_Ordered = docHeader.MG_Payment_Base_Amount_Ordered;
            updateDocHeader.MG_Payment_Base_Amount_Shipping = docHeader.MG_Payment_Base_Amount_Shipping;
            updateDocHeader.MG_Payment_CC_Exp_Year = docHeader.MG_Payment_CC_Exp_Year;
            updateDocHeader.MG_Payment_CC_Last4 = docHeader.MG_Payment_CC_Last4;
            updateDocHeader.MG_Payment_CC_SS_Start_Month = docHeader.MG_Payment_CC_SS_Start_Month;
            updateDocHeader.MG_Payment_MG_Payment_CC_SS_Start_Year = docHeader.MG_Payment_MG_Payment_CC_SS_Start_Year;
            updateDocHeader.MG_Payment_Entity_ID = docHeader.MG_Payment_Entity_ID;
            updateDocHeader.MG_Payment_Method = docHeader.MG_Payment_Method;
            updateDocHeader.MG_Payment_Parent_ID = docHeader.MG_Payment_Parent_ID;
            updateDocHeader.MG_Payment_Shipping_Amount = docHeader.MG_Payment_Shipping_Amount;
            updateDocHeader.OrderDate = docHeader.OrderDate;
            updateDocHeader.IsOrderPostedToSales = docHeader.IsOrderPostedToSales;

            updateDocHeader.CreateBy = docHeader.CreateBy;
            updateDocHeader.CreateDate = docHeader.CreateDate;
            updateDocHeader.EditBy = docHeader.EditBy;
            updateDocHeader.EditDate = docHeader.EditDate;
            updateDocHeader.Stamp = docHeader.Stamp;

            updateDocHeader.MG_Ext_Caring_Points_Applied = docHeader.MG_Ext_Caring_Points_Applied;
            updateDocHeader.MG_Ext_Caring_Wallets_Applied = docHeader.MG_Ext_Caring_Wallets_Applied;
            updateDocHeader.MG_Ext_Collection_Code = docHeader.MG_Ext_Collection_Code;
            updateDocHeader.MG_Ext_O2O_Type = docHeader.MG_Ext_O2O_Type;
            updateDocHeader.MG_Ext_Caring_Member_ID = docHeader.MG_Ext_Caring_Member_ID;
            updateDocHeader.MG_Ext_Pickup_Store_ID = docHeader.MG_Ext_Pickup_Store_ID;
            updateDocHeader.MG_Ext_Voucher_List = docHeader.MG_Ext_Voucher_List;

            updateDocHeader.MG_CRM_Incard_User_ID = docHeader.MG_CRM_Incard_User_ID;
            updateDocHeader.MG_CRM_Card_Number = docHeader.MG_CRM_Card_Number;
            updateDocHeader.MG_CRM_X_Multiplier = docHeader.MG_CRM_X_Multiplier;
            updateDocHeader.MG_CRM_Mobile_Number = docHeader.MG_CRM_Mobile_Number;
            updateDocHeader.MG_CRM_Order_Date = docHeader.MG_CRM_Order_Date;
            updateDocHeader.MG_CRM_Invoice_No = docHeader.MG_CRM_Invoice_No;
            updateDocHeader.MG_CRM_Amount = docHeader.MG_CRM_Amount;
            updateDocHeader.MG_CRM_Ppoints = docHeader.MG_CRM_Ppoints;
            updateDocHeader.MG_CRM_Product = docHeader.MG_CRM_Product;

            var detailValidator = new MagentoOrder_Add_Validator();
            // Details and vouchers are rebuilt as in creation and saved again below, so through
            // Save's insert-or-update a cancel request also changes or adds the lines it carries.
            foreach (var sourceDetail in docDetails)
            {
                var destDetail = new AcMagentoOrderD();
                destDetail.AcMagentoOrderDID = sourceDetail.AcMagentoOrderDID;
                destDetail.AcMagentoOrderMID = sourceDetail.AcMagentoOrderMID;
                destDetail.AcMagentoStoreID = sourceDetail.AcMagentoStoreID;
                destDetail.AcCompanyID = sourceDetail.AcCompanyID;
                destDetail.AcStockID = sourceDetail.AcStockID;
                destDetail.AcStockUOMID = sourceDetail.AcStockUOMID;

                destDetail.MG_Order_ID = sourceDetail.MG_Order_ID;
                destDetail.ItemNo = sourceDetail.ItemNo;
                destDetail.MG_Amount_Refunded = sourceDetail.MG_Amount_Refunded;
                destDetail.MG_Applied_Rule_IDs = sourceDetail.MG_Applied_Rule_IDs;
                destDetail.MG_Base_Amount_Refunded = sourceDetail.MG_Base_Amount_Refunded;
                destDetail.MG_Base_Discount_Amount = sourceDetail.MG_Base_Discount_Amount;
                destDetail.MG_Base_Discount_Invoiced = sourceDetail.MG_Base_Discount_Invoiced;
                destDetail.MG_Base_Discount_Tax_Compensation_Amount = sourceDetail.MG_Base_Discount_Tax_Compensation_Amount;
                destDetail.MG_Base_Original_Price = sourceDetail.MG_Base_Original_Price;
                destDetail.MG_Base_Price = sourceDetail.MG_Base_Price;
                destDetail.MG_Base_Price_Incl_Tax = sourceDetail.MG_Base_Price_Incl_Tax;
                destDetail.MG_Base_Row_Invoiced = sourceDetail.MG_Base_Row_Invoiced;
                destDetail.MG_Base_Row_Total = sourceDetail.MG_Base_Row_Total;
                destDetail.MG_Base_Row_Total_Incl_Tax = sourceDetail.MG_Base_Row_Total_Incl_Tax;
                destDetail.MG_Base_Tax_Amount = sourceDetail.MG_Base_Tax_Amount;
                destDetail.MG_Base_Tax_Invoiced = sourceDetail.MG_Base_Tax_Invoiced;

                destDetail.MG_Created_At = sourceDetail.MG_Created_At;
                destDetail.MG_Discount_Amount = sourceDetail.MG_Discount_Amount;
                destDetail.MG_Discount_Invoiced = sourceDetail.MG_Discount_Invoiced;
                destDetail.MG_Discount_Percent = sourceDetail.MG_Discount_Percent;
                destDetail.MG_Free_Shipping = sourceDetail.MG_Free_Shipping;
                destDetail.MG_Discount_Tax_Compensation_Amount = sourceDetail.MG_Discount_Tax_Compensation_Amount;
                destDetail.MG_Discount_Tax_Compensation_Canceled = sourceDetail.MG_Discount_Tax_Compensation_Canceled;
                destDetail.MG_Is_Qty_Decimal = sourceDetail.MG_Is_Qty_Decimal;
                destDetail.MG_Is_Virtual = sourceDetail.MG_Is_Virtual;
                destDetail.MG_Item_ID = sourceDetail.MG_Item_ID;
                destDetail.MG_Name = sourceDetail.MG_Name;
                destDetail.MG_No_Discount = sourceDetail.MG_No_Discount;
                destDetail.MG_Original_Price = sourceDetail.MG_Original_Price;
                destDetail.MG_Price = sourceDetail.MG_Price;
                destDetail.MG_Price_Incl_Tax = sourceDetail.MG_Price_Incl_Tax;
                destDetail.MG_Product_ID = sourceDetail.MG_Product_ID;
                destDetail.MG_Product_Type = sourceDetail.MG_Product_Type;
                destDetail.MG_Qty_Canceled = sourceDetail.MG_Qty_Canceled;
                destDetail.MG_Qty_Invoiced = sourceDetail.MG_Qty_Invoiced;
                destDetail.MG_Qty_Ordered = sourceDetail.MG_Qty_Ordered;
                destDetail.MG_Qty_Refunded = sourceDetail.MG_Qty_Refunded;
                destDetail.MG_Qty_Shipped = sourceDetail.MG_Qty_Shipped;
                destDetail.MG_Quote_Item_ID = sourceDetail.MG_Quote_Item_ID;
                destDetail.MG_Row_Invoiced = sourceDetail.MG_Row_Invoiced;
                destDetail.MG_Row_Total = sourceDetail.MG_Row_Total;
                destDetail.MG_Row_Total_Incl_Tax = sourceDetail.MG_Row_Total_Incl_Tax;
                destDetail.MG_Row_Weight = sourceDetail.MG_Row_Weight;
                destDetail.MG_SKU = sourceDetail.MG_SKU;
                destDetail.MG_Store_ID = sourceDetail.MG_Store_ID;
                destDetail.MG_Tax_Amount = sourceDetail.MG_Tax_Amount;
                destDetail.MG_Tax_Canceled = sourceDetail.MG_Tax_Canceled;
                destDetail.MG_Tax_Invoiced = sourceDetail.MG_Tax_Invoiced;
                destDetail.MG_Tax_Percent = sourceDetail.MG_Tax_Percent;
                destDetail.MG_Updated_At = sourceDetail.MG_Updated_At;
                destDetail.MG_Weight = sourceDetail.MG_Weight;

                destDetail.CreateBy = sourceDetail.CreateBy;
                destDetail.CreateDate = sourceDetail.CreateDate;
                destDetail.EditBy = sourceDetail.EditBy;
                destDetail.EditDate = sourceDetail.EditDate;
                destDetail.Stamp = sourceDetail.Stamp;

                updateDocDetails.Add(destDetail);

            }

            foreach (var sourceDetail in docVouchers)
            {
                var destDetail = new AcMagentoOrderVoucher();
                destDetail.AcMagentoOrderVoucherID = sourceDetail.AcMagentoOrderVoucherID;
                destDetail.AcMagentoStoreID = sourceDetail.AcMagentoStoreID;
                destDetail.AcCompanyID = sourceDetail.AcCompanyID;

                destDetail.MG_Order_ID = sourceDetail.MG_Order_ID;
                destDetail.ItemNo = sourceDetail.ItemNo;
                destDetail.MG_Voucher_ID = sourceDetail.MG_Voucher_ID;
                destDetail.MG_Voucher_Code = sourceDetail.MG_Voucher_Code;
                destDetail.MG_Voucher_Amount = sourceDetail.MG_Voucher_Amount;
                destDetail.MG_Voucher_ApprovalNo = sourceDetail.MG_Voucher_ApprovalNo;
                destDetail.AcStockID = sourceDetail.AcStockID;
                destDetail.AcStockUOMID = sourceDetail.AcStockUOMID;
                destDetail.BonusBuyNumber = sourceDetail.BonusBuyNumber;

                destDetail.CreateBy = sourceDetail.CreateBy;
                destDetail.CreateDate = sourceDetail.CreateDate;
                destDetail.EditBy = sourceDetail.EditBy;
                destDetail.EditDate = sourceDetail.EditDate;
                destDetail.Stamp = sourceDetail.Stamp;

                updateDocVouchers.Add(destDetail);

            }

            // Update Cancelled Order
            {
                // This update runs in its own T-SQL transaction, which commits within the same
                // batch before the OrmLite transaction below opens. A later failure of that save
                // does not undo it.
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("BEGIN TRAN");
                    // Rows are matched by MG_Increment_ID, not by the AcMagentoOrderMID checked
                    // above, so every header with this increment ID is marked. The update sets
                    // POS_Status to Cancelled and PrintIsSuccess and SoundNotifyIsSuccess back to
                    // N.
                    sb.AppendLine("UPDATE AcMagentoOrderM SET AcMagentoOrderM.POS_Status = 'Cancelled', PrintIsSuccess = 'N', SoundNotifyIsSuccess = 'N' WHERE MG_Increment_ID = @MG_Increment_ID ");
                    sb.AppendLine("COMMIT TRAN");
                    var command = Db.CreateCommand();
                    command.CommandText = sb.ToString();
                    command.CommandType = CommandType.Text;
                    // The parameter is built from the value alone, so its database type is
                    // inferred. It binds to @MG_Increment_ID in the batch text.
                    var parameterAcMagentoOrderM_MG_Increment_ID = Db.CreateParam("MG_Increment_ID", (object)docHeader.MG_Increment_ID);
                    command.Parameters.Add(parameterAcMagentoOrderM_MG_Increment_ID);
                    // The affected row count is not checked, so changing zero rows is not treated
                    // as an error.
                    command.ExecNonQuery();
                }
                catch (Exception ex)
                {
                    // A failed status update ends the request here with a DocumentPosting
                    // validation error, before any save happens. Like the other run-time rules,
                    // this one adds its failure unconditionally.
                    saveValidator.RuleFor(r => r).Custom((r, context) =>
                    {
                        string propertyName = context.ParentContext.PropertyChain.BuildPropertyName("DocumentPosting");
                        // This message identifies the order by MG_Increment_ID, the key the update
                        // used, while the save-failure message below uses AcMagentoOrderMID.
                        string stringMessage = string.Format("Document failed to update to cancelled. Document Number: {0}{1}{1}{2}", docHeader.MG_Increment_ID, Environment.NewLine, ex.Message);
                        ServiceStack.FluentValidation.Results.ValidationFailure newValidationFailure = new ServiceStack.FluentValidation.Results.ValidationFailure(propertyName, stringMessage, docHeader.MG_Increment_ID, "DocumentPosting");
                        context.AddFailure(newValidationFailure);
                    });
                    results = saveValidator.Validate(request.CustomerMagentoOrder);
                    if (!results.IsValid)
                    {
                        throw results.ToException();
                    }
                }

                // Set VAR DB Timeout for save long process
                Db.SetCommandTimeout(600);

                // This is the same all-or-nothing save as in creation, running after the status
                // update has committed. Saving the header writes every column AcMagentoOrderM maps
                // for this key, so the request's values land on top of that update.
                IDbTransaction dbTrans = Db.OpenTransaction();
                // As in creation, the POS file and the S2S sound and print run after commit inside
                // this try. A cancelled S2S order is therefore announced and printed again.
                try
                {

                    // Save Order Header
                    Db.Save(updateDocHeader);

                    // Save Order Detail
                    foreach (var sourceDetail in updateDocDetails)
                    {
                        Db.Save(sourceDetail);
                    }

                    // Save Order Voucher
                    foreach (var sourceDetail in updateDocVouchers)
                    {
                        Db.Save(sourceDetail);
                    }

                    // Commit all save event
                    dbTrans.Commit();

                    // Notify POS to see new item
                    NotifyPOSForNewMagentoOrder(updateDocHeader.MG_Increment_ID);

                    // When Service Type is Ship to Store
                    // then play notification and send to printer
                    // otherwise, send to POS to process order (whithout printing immedietly
                    if (docHeader.MG_Ext_O2O_Type?.ToUpper() == "S2S")
                    {
                        // Play Notification Sound
                        PlayMagentoNotificationSound(updateDocHeader.MG_Increment_ID);

                        // Print SolvaDex Order
                        PrintMagentoOrder(updateDocHeader.MG_Increment_ID);
                    }

                }
                catch (Exception ex)
                {
                    // A committed transaction has no connection left and nothing to roll back.
                    if (dbTrans.Connection != null) dbTrans.Rollback();
                    // Like the create handler's save rule, this one always fails the request. Only
                    // the wording differs, saying cancel, and the error code stays DocumentSaving
                    // in both handlers.
                    saveValidator.RuleFor(r => r).Custom((r, context) =>
                    {
                        string propertyName = context.ParentContext.PropertyChain.BuildPropertyName("DocumentSaving");
                        string stringMessage = string.Format("Document failed to cancel. Document Number: {0}{1}{1}{2}", docHeader.AcMagentoOrderMID, Environment.NewLine, ex.Message);
                        ServiceStack.FluentValidation.Results.ValidationFailure newValidationFailure = new ServiceStack.FluentValidation.Results.ValidationFailure(propertyName, stringMessage, docHeader.AcMagentoOrderMID, "DocumentSaving");
                        context.AddFailure(newValidationFailure);
                    });
                    results = saveValidator.Validate(request.CustomerMagentoOrder);
                    if (!results.IsValid)
                    {
                        throw results.ToException();
                    }
                }

                // The reload matches the one after creation, so the caller sees the header as
                // stored after both the status update and the save.
                var customerMagentoOrder = new MagentoOrder();
                customerMagentoOrder.DocumentHeader = Db.Single<AcMagentoOrderM>(x => x.AcMagentoOrderMID == docHeader.AcMagentoOrderMID);
                customerMagentoOrder.DocumentDetails = Db.Select<AcMagentoOrderD>().Where(o => o.AcMagentoOrderMID == docHeader.AcMagentoOrderMID).OrderBy(p => p.ItemNo).ToList();
                customerMagentoOrder.DocumentVouchers = Db.Select<AcMagentoOrderVoucher>().Where(o => o.MG_Order_ID == docHeader.MG_Order_ID).OrderBy(p => p.ItemNo).ToList();

                // Cancel answers with the create response type, holding the reloaded order.
                return new CreateMagentoOrderResponse
                {
                    CustomerMagentoOrder = customerMagentoOrder
                };
            }
        }

        /// <summary>
        /// Plays the configured new-order sound and records the outcome on every header with the
        /// given MG_Increment_ID. Errors raised inside the try are written to SoundNotifyLog and
        /// never reach the caller.
        /// </summary>
        private void PlayMagentoNotificationSound(string paramMG_Increment_ID)
        {
            // The repository is built on this service's own connection, so its read shares the Db
            // used by the order save.
            var sysSettingRepo = new SysSettingRepo(Db);
            try
            {
                // If this returns null, reading the flag on the next line throws, and the catch
                // records that as a failed notification.
                var sysSetting = sysSettingRepo.GetFirstSysSetting();

                // Only an exact Y enables the sound, taking its file path from the same setting
                // row. Any other value, including y or null, skips both playing and the status
                // update, so SoundNotifyIsSuccess keeps its previous value.
                if (sysSetting.SolvaDexOrderIsEnableSoundNotification == "Y")
                {
                    var solvaDexNotificationHelper = new SolvaDexNotificationHelper(
                        sysSetting.SolvaDexOrderSoundNotificationFilePath
                    );
                    // The success flag is written right after this call returns, so it records
                    // that the call, made with IsSyncPlay false, did not throw.
                    solvaDexNotificationHelper.PlayNotificationSound(IsSyncPlay: false);

                    var command = Db.CreateCommand();
                    // GETDATE uses the database server's clock, not this machine's. Clearing
                    // SoundNotifyLog keeps an earlier error text from sitting next to a success
                    // flag.
                    command.CommandText = "UPDATE AcMagentoOrderM SET SoundNotifyIsSuccess = 'Y', SoundNotifyDate = GETDATE(), SoundNotifyLog = ''  WHERE MG_Increment_ID = @MG_Increment_ID";
                    command.CommandType = CommandType.Text;
                    var parameterAcMagentoOrderM_MG_Increment_ID = Db.CreateParam("MG_Increment_ID", paramMG_Increment_ID, typeof(string));
                    command.Parameters.Add(parameterAcMagentoOrderM_MG_Increment_ID);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // ex.ToString includes the exception type and stack trace as well as the message,
                // so the stored log is longer than Message alone.
                var stringErrorMessage = string.Format("Error when playing new order Notification. Message: {0}", ex.ToString());
                // Set Error to DB if failed transaction
                try
                {
                    var command = Db.CreateCommand();
                    // This writes N, the server time and the error text, matched on the same
                    // MG_Increment_ID. When no row has that ID, nothing changes.
                    command.CommandText = "UPDATE AcMagentoOrderM SET SoundNotifyIsSuccess = 'N', SoundNotifyDate = GETDATE(), SoundNotifyLog = @SoundNotifyLog  WHERE MG_Increment_ID = @MG_Increment_ID";
                    command.CommandType = CommandType.Text;
                    var parameterAcMagentoOrderM_MG_Increment_ID = Db.CreateParam("MG_Increment_ID", paramMG_Increment_ID, typeof(string));
                    var parameterAcMagentoOrderM_SoundNotifyLog = Db.CreateParam("SoundNotifyLog", stringErrorMessage, typeof(string));
                    command.Parameters.Add(parameterAcMagentoOrderM_MG_Increment_ID);
                    command.Parameters.Add(parameterAcMagentoOrderM_SoundNotifyLog);
                    command.ExecuteNonQuery();
                }
                catch (Exception exServer)
                {
                    // A failure to store the error goes no further than this local, so the caller
                    // carries on as if the sound step had completed.
                    var logUpdateError = exServer.Message;
                }

            }
        }

        /// <summary>
        /// Overwrites a notification file under the configured POS directory with the order number
        /// and time. It writes only when the file already exists, so a missing file turns the
        /// notification off without any error.
        /// </summary>
        private void NotifyPOSForNewMagentoOrder(string paramMG_Increment_ID)
        {
            // The config file of the running executable is opened on every call, so a changed
            // POSDirectory takes effect with the next order.
            var appSettings = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings;

            // POSDirectory must be present in appSettings. For a missing key the indexer returns
            // null, and reading Value then throws before the try below is reached.
            string paramPOSDirectory = appSettings.Settings["POSDirectory"].Value;
            // The directory is joined by plain concatenation, so it needs a trailing backslash.
            // PosRoot\ gives PosRoot\OnlineOrderNotification\MagentoOrder.mo, while PosRoot gives
            // PosRootOnlineOrderNotification\MagentoOrder.mo.
            var stringActualFileName = string.Format("{0}OnlineOrderNotification\\MagentoOrder.mo", paramPOSDirectory);

            if (File.Exists(stringActualFileName))
            {
                // The text is a single line: the increment ID, then the local time in 24-hour
                // yyyy-MM-dd HH:mm:ss form.
                try
                {
                    // Write order information to .mo file
                    // POS side will read this file and do 
                    // action then logic is built in.
                    var stringSaveContext = string.Format("Order Number: {0}. Date: {1}",
                                                          paramMG_Increment_ID,
                                                          DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    // WriteAllText replaces the whole file, so it only ever holds the latest
                    // order. Two orders saved in quick succession leave only the second one for
                    // the POS side.
                    File.WriteAllText(stringActualFileName, stringSaveContext);
                }
                catch (Exception exceptionWhenEdit)
                {
                    // Write errors such as a locked file stay in this local. The order save is
                    // unaffected, and nothing records the missed notification.
                    var strNotifyErrorMessage = exceptionWhenEdit.Message;
                }
            }
        }

        /// <summary>
        /// Prints an order from a report template under the POS directory. Two queries fill one
        /// DataSet, the report is rendered and sent to the printer, and the outcome goes into the
        /// print columns of every header with this MG_Increment_ID.
        /// </summary>
        private void PrintMagentoOrder(string paramMG_Increment_ID)
        {
            var appSettings = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings;
            // The same POSDirectory rule applies as for the notification: the key must exist, and
            // the value needs a trailing backslash because the path below is built by
            // concatenation.
            string paramPOSDirectory = appSettings.Settings["POSDirectory"].Value;

            var stringActualFileName = string.Format("{0}Report\\MagentoOrder.mrt", paramPOSDirectory);

            // Name of the DataSet table filled by the order query. RegData registers tables under
            // their names, so this must match the data source name inside the template.
            const string dataSourceName = "MagentoOrder";

            // Without the template file nothing is printed and no print column is touched, so
            // PrintIsSuccess keeps its earlier value.
            if (File.Exists(stringActualFileName))
            {
                var sqlScriptBuilder = new StringBuilder();
                // The order data comes from the pfRpMagentoOrder procedure, called from a text
                // command with the increment ID as a parameter.
                sqlScriptBuilder.AppendLine("Exec pfRpMagentoOrder @MG_Increment_ID");

                StiReport stiReport = new StiReport();
                // Load runs before the try below, so an error while loading the template is not
                // written to PrintLog.
                stiReport.Load(stringActualFileName);

                #region "Load query to dataset"

                DataSet dataSet = new DataSet();

                try
                {
                    // One company profile row goes into a table named SysCompanyProfile, next to
                    // the order data in the same DataSet.
                    IDbCommand cmdCompanyProfile = Db.CreateCommand();

                    cmdCompanyProfile.CommandText = "Select top 1 * from syscompanyProfile";
                    cmdCompanyProfile.CommandType = CommandType.Text;
                    // Both read commands allow 120 seconds each, set per command regardless of the
                    // 600-second timeout the handlers set.
                    cmdCompanyProfile.CommandTimeout = 120;

                    // The using block disposes the reader as soon as Load has consumed it, which
                    // frees the connection for the next command.
                    using (IDataReader reader = cmdCompanyProfile.ExecuteReader()) dataSet.Load(reader, LoadOption.OverwriteChanges, "SysCompanyProfile");

                    IDbCommand cmd = Db.CreateCommand();
                    cmd.CommandText = sqlScriptBuilder.ToString();
                    cmd.CommandType = CommandType.Text;
                    // This parameter is a SqlParameter, so this step expects a SQL Server
                    // connection, unlike the other commands here that build parameters through
                    // Db.CreateParam.
                    cmd.Parameters.Add(new SqlParameter("MG_Increment_ID", paramMG_Increment_ID));
                    cmd.CommandTimeout = 120;

                    using (IDataReader reader = cmd.ExecuteReader()) dataSet.Load(reader, LoadOption.OverwriteChanges, dataSourceName);

                    // RegData hands both tables to the report. Render(false) builds the pages
                    // without a progress window, and Print(false, printCount) sends one copy to
                    // the printer without a print dialog.
                    stiReport.RegData(dataSet);
                    stiReport.Render(false);

                    short printCount = 1;
                    stiReport.Print(false, printCount);

                    // Update Success Print
                    var command = Db.CreateCommand();
                    // On success PrintCount goes up by one, so reprinting an order already printed
                    // twice leaves it at 3. PrintBy is the literal API, and the log is cleared.
                    command.CommandText = "UPDATE AcMagentoOrderM SET PrintIsSuccess = 'Y', PrintCount = PrintCount + 1, PrintDate = GETDATE(), PrintBy = 'API', PrintLog = ''  WHERE MG_Increment_ID = @MG_Increment_ID";
                    command.CommandType = CommandType.Text;
                    var parameterAcMagentoOrderM_MG_Increment_ID = Db.CreateParam("MG_Increment_ID", paramMG_Increment_ID, typeof(string));
                    command.Parameters.Add(parameterAcMagentoOrderM_MG_Increment_ID);
                    command.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    // Failures in the queries, the rendering, the printing or the success update
                    // all land here, and their full text is stored in PrintLog.
                    var stringErrorMessage = string.Format("Error when print new order. Message: {0}", ex.ToString());
                    // Set Error to DB if failed transaction
                    try
                    {
                        var command = Db.CreateCommand();
                        // A failure resets PrintCount to 0 rather than keeping the total: an order
                        // printed twice that then fails reads PrintIsSuccess N and PrintCount 0.
                        command.CommandText = "UPDATE AcMagentoOrderM SET PrintIsSuccess = 'N', PrintCount = 0, PrintDate = GETDATE(), PrintBy = 'API', PrintLog = @PrintLog  WHERE MG_Increment_ID = @MG_Increment_ID";
                        command.CommandType = CommandType.Text;
                        var parameterAcMagentoOrderM_MG_Increment_ID = Db.CreateParam("MG_Increment_ID", paramMG_Increment_ID, typeof(string));
                        var parameterAcMagentoOrderM_PrintLog = Db.CreateParam("PrintLog", stringErrorMessage, typeof(string));
                        command.Parameters.Add(parameterAcMagentoOrderM_MG_Increment_ID);
                        command.Parameters.Add(parameterAcMagentoOrderM_PrintLog);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception exServer)
                    {
                        // An error while storing the print failure stays in this local, and the
                        // caller never sees it.
                        var logUpdateError = exServer.Message;
                    }

                }
                #endregion
            }
        }
    }
}
