/*
 * Declares the flat record types for a Magento order and groups them into one aggregate with
 * FluentValidation rules. AcMagentoOrderM holds one header per document, AcMagentoOrderD holds the
 * line rows and AcMagentoOrderVoucher holds voucher rows. MagentoOrder bundles one header with its
 * line and voucher lists for transfer. Line rows point back to the header through
 * AcMagentoOrderMID, while voucher rows share only MG_Order_ID, AcMagentoStoreID and AcCompanyID
 * with it. MG_ columns hold Magento-side values, and Ac columns plus the audit fields at the end
 * of each type hold local identifiers and bookkeeping.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    using ServiceStack.DataAnnotations;
    using System.Collections.Generic;
    
    using System;
    using ServiceStack;
    using ServiceStack.FluentValidation;
    
    /// <summary>
    /// One order line, keyed by its own AcMagentoOrderDID and tied to its document by
    /// AcMagentoOrderMID.
    /// </summary>
    public class AcMagentoOrderD
    {
        /// <summary>
        /// PrimaryKey from ServiceStack.DataAnnotations marks the table key for OrmLite. ApiMember
        /// only feeds the API metadata, so the NVARCHAR(40) type and IsRequired flag it states are
        /// not checked by the attribute itself.
        /// </summary>
        [PrimaryKey]
        [ApiMember(DataType = "NVARCHAR(40)", IsRequired = true, Description = "Record ID")]
        public string AcMagentoOrderDID { get; set; }

        /// <summary>
        /// A line belongs to a header only when this value equals the header's AcMagentoOrderMID.
        /// Nothing in these types enforces that match.
        /// </summary>
        [ApiMember(DataType = "NVARCHAR(40)", IsRequired = true, Description = "Document Number")]
        public string AcMagentoOrderMID { get; set; }

        public string AcMagentoStoreID { get; set; }

        public string AcCompanyID { get; set; }

        public string AcStockID { get; set; }

        public string AcStockUOMID { get; set; }

        /// <summary>
        /// The same numeric Magento order id also appears on the header and on voucher rows, stored
        /// as long in all three.
        /// </summary>
        public long MG_Order_ID { get; set; }

        public int ItemNo { get; set; }

        public decimal MG_Amount_Refunded { get; set; }

        public string MG_Applied_Rule_IDs { get; set; }

        public decimal MG_Base_Amount_Refunded { get; set; }

        public decimal MG_Base_Discount_Amount { get; set; }

        public decimal MG_Base_Discount_Invoiced { get; set; }

        public decimal MG_Base_Discount_Tax_Compensation_Amount { get; set; }

        public decimal MG_Base_Original_Price { get; set; }

        public decimal MG_Base_Price { get; set; }

        public decimal MG_Base_Price_Incl_Tax { get; set; }

        public decimal MG_Base_Row_Invoiced { get; set; }

        public decimal MG_Base_Row_Total { get; set; }

        public decimal MG_Base_Row_Total_Incl_Tax { get; set; }

        public decimal MG_Base_Tax_Amount { get; set; }

        public decimal MG_Base_Tax_Invoiced { get; set; }

        /// <summary>
        /// DateTime fields here are non-nullable, so an unset value is DateTime.MinValue rather
        /// than null.
        /// </summary>
        public System.DateTime MG_Created_At { get; set; }

        public decimal MG_Discount_Amount { get; set; }

        public decimal MG_Discount_Invoiced { get; set; }

        public decimal MG_Discount_Percent { get; set; }

        /// <summary>
        /// Yes/no style values such as MG_Free_Shipping and MG_Is_Virtual are kept as strings, not
        /// bool, so whatever text arrives is stored as is.
        /// </summary>
        public string MG_Free_Shipping { get; set; }

        public decimal MG_Discount_Tax_Compensation_Amount { get; set; }

        public string MG_Discount_Tax_Compensation_Canceled { get; set; }

        public string MG_Is_Qty_Decimal { get; set; }

        public string MG_Is_Virtual { get; set; }

        public long MG_Item_ID { get; set; }

        public string MG_Name { get; set; }

        public string MG_No_Discount { get; set; }

        public decimal MG_Original_Price { get; set; }

        public decimal MG_Price { get; set; }

        public decimal MG_Price_Incl_Tax { get; set; }

        public long MG_Product_ID { get; set; }

        public string MG_Product_Type { get; set; }

        /// <summary>
        /// Quantity fields are int, while prices, amounts and weights are decimal, so a quantity
        /// cannot hold a fraction.
        /// </summary>
        public int MG_Qty_Canceled { get; set; }

        public int MG_Qty_Invoiced { get; set; }

        public int MG_Qty_Ordered { get; set; }

        public int MG_Qty_Refunded { get; set; }

        public int MG_Qty_Shipped { get; set; }

        public long MG_Quote_Item_ID { get; set; }

        public int MG_Row_Invoiced { get; set; }

        public decimal MG_Row_Total { get; set; }

        public decimal MG_Row_Total_Incl_Tax { get; set; }

        public decimal MG_Row_Weight { get; set; }

        public string MG_SKU { get; set; }

        public int MG_Store_ID { get; set; }

        public decimal MG_Tax_Amount { get; set; }

        public string MG_Tax_Canceled { get; set; }

        public decimal MG_Tax_Invoiced { get; set; }

        public decimal MG_Tax_Percent { get; set; }

        public System.DateTime MG_Updated_At { get; set; }

        public decimal MG_Weight { get; set; }

        /// <summary>
        /// Audit columns with the same names and types appear at the end of all three record types.
        /// </summary>
        public string CreateBy { get; set; }

        public System.DateTime CreateDate { get; set; }

        public string EditBy { get; set; }

        public System.DateTime EditDate { get; set; }

        public int Stamp { get; set; }
    }
    
    /// <summary>
    /// Document header, one row per order, keyed by AcMagentoOrderMID, which
    /// MagentoOrder_Add_Validator requires to be non-empty. Customer, address and payment values
    /// are flattened into this same row rather than held in child records.
    /// </summary>
    public class AcMagentoOrderM
    {
        [PrimaryKey]
        [ApiMember(DataType = "NVARCHAR(40)", IsRequired = true, Description = "Document Number")]
        public string AcMagentoOrderMID { get; set; }

        public string AcMagentoStoreID { get; set; }

        public string AcCompanyID { get; set; }

        public long MG_Order_ID { get; set; }

        public string MG_Applied_Rule_IDs { get; set; }

        public string MG_Base_Currency_Code { get; set; }

        public decimal MG_Base_Discount_Amount { get; set; }

        public decimal MG_Base_Grand_Total { get; set; }

        public decimal MG_Base_Discount_Tax_Compensation_Amount { get; set; }

        public decimal MG_Base_Shipping_Amount { get; set; }

        public decimal MG_Base_Shipping_Discount_Amount { get; set; }

        public decimal MG_Base_Shipping_Discount_Tax_Compensation_Amnt { get; set; }

        public decimal MG_Base_Shipping_Incl_Tax { get; set; }

        public decimal MG_Base_Shipping_Tax_Amount { get; set; }

        public decimal MG_Base_Subtotal { get; set; }

        public decimal MG_Base_Subtotal_Incl_Tax { get; set; }

        public decimal MG_Base_Tax_Amount { get; set; }

        public decimal MG_Base_Total_Due { get; set; }

        /// <summary>
        /// Conversion rates are decimal, like the amounts they relate, so no floating-point
        /// rounding enters stored values.
        /// </summary>
        public decimal MG_Base_To_Global_Rate { get; set; }

        public decimal MG_Base_To_Order_Rate { get; set; }

        public long MG_Billing_Address_ID { get; set; }

        public string MG_Coupon_Code { get; set; }

        public System.DateTime MG_Created_At { get; set; }

        public string MG_Customer_Email { get; set; }

        public string MG_Customer_Firstname { get; set; }

        public string MG_Customer_Group_ID { get; set; }

        public string MG_Customer_ID { get; set; }

        public string MG_Customer_Is_Guest { get; set; }

        public string MG_Customer_Lastname { get; set; }

        public string MG_Customer_Note_Notify { get; set; }

        public decimal MG_Discount_Amount { get; set; }

        public string MG_Discount_Description { get; set; }

        public long MG_Entity_ID { get; set; }

        public string MG_Global_Currency_Code { get; set; }

        public decimal MG_Grand_Total { get; set; }

        public decimal MG_Discount_Tax_Compensation_Amount { get; set; }

        public string MG_Increment_ID { get; set; }

        public string MG_Is_Virtual { get; set; }

        public string MG_Order_Currency_Code { get; set; }

        public string MG_Protect_Code { get; set; }

        public int MG_Quote_ID { get; set; }

        public string MG_Remote_IP { get; set; }

        public decimal MG_Shipping_Amount { get; set; }

        public string MG_Shipping_Description { get; set; }

        public decimal MG_Shipping_Discount_Amount { get; set; }

        public decimal MG_Shipping_Discount_Tax_Compensation_Amount { get; set; }

        public decimal MG_Shipping_Incl_Tax { get; set; }

        public decimal MG_Shipping_Tax_Amount { get; set; }

        public string MG_State { get; set; }

        public string MG_Status { get; set; }

        public string MG_Store_Currency_Code { get; set; }

        public int MG_Store_ID { get; set; }

        public string MG_Store_Name { get; set; }

        public decimal MG_Store_To_Base_Rate { get; set; }

        public decimal MG_Store_To_Order_Rate { get; set; }

        public decimal MG_Subtotal { get; set; }

        public decimal MG_Subtotal_Incl_Tax { get; set; }

        public decimal MG_Tax_Amount { get; set; }

        public decimal MG_Total_Due { get; set; }

        public int MG_Total_Item_Count { get; set; }

        public int MG_Total_Qty_Ordered { get; set; }

        public System.DateTime MG_Updated_At { get; set; }

        public decimal MG_Weight { get; set; }

        /// <summary>
        /// The MG_Address_ columns hold a single address per header row; MG_Address_Type is the
        /// only field naming which kind it is.
        /// </summary>
        public string MG_Address_Type { get; set; }

        public string MG_Address_City { get; set; }

        public string MG_Address_Country_ID { get; set; }

        public int MG_Address_Customer_Address_ID { get; set; }

        public string MG_Address_Email { get; set; }

        public long MG_Address_Entity_ID { get; set; }

        public string MG_Address_Firstname { get; set; }

        public string MG_Address_Lastname { get; set; }

        public long MG_Address_Parent_ID { get; set; }

        public string MG_Address_Postcode { get; set; }

        public string MG_Address_Region { get; set; }

        public string MG_Address_Region_Code { get; set; }

        public string MG_Address_Street { get; set; }

        public string MG_Address_Telephone { get; set; }

        /// <summary>
        /// The MG_Payment_ columns likewise hold exactly one payment per header row.
        /// </summary>
        public string MG_Payment_Account_Status { get; set; }

        public string MG_Payment_Additional_Information { get; set; }

        public decimal MG_Payment_Amount_Ordered { get; set; }

        public decimal MG_Payment_Base_Amount_Ordered { get; set; }

        public decimal MG_Payment_Base_Amount_Shipping { get; set; }

        public int MG_Payment_CC_Exp_Year { get; set; }

        /// <summary>
        /// Held as int, so leading zeros are lost: a last-four of 0123 is stored as 123.
        /// </summary>
        public int MG_Payment_CC_Last4 { get; set; }

        public int MG_Payment_CC_SS_Start_Month { get; set; }

        public int MG_Payment_MG_Payment_CC_SS_Start_Year { get; set; }

        public long MG_Payment_Entity_ID { get; set; }

        public string MG_Payment_Method { get; set; }

        public long MG_Payment_Parent_ID { get; set; }

        public decimal MG_Payment_Shipping_Amount { get; set; }

        public System.DateTime OrderDate { get; set; }

        /// <summary>
        /// String flag, not bool, like the other yes/no values in these types.
        /// </summary>
        public string IsOrderPostedToSales { get; set; }

        public string CreateBy { get; set; }

        public System.DateTime CreateDate { get; set; }

        public string EditBy { get; set; }

        public System.DateTime EditDate { get; set; }

        public int Stamp { get; set; }

        /// <summary>
        /// The MG_Ext_ and MG_CRM_ groups are further flat columns on the same row;
        /// MG_CRM_Order_Date, being a DateTime, also defaults to DateTime.MinValue when unset.
        /// </summary>
        public int MG_Ext_Caring_Points_Applied { get; set; }

        public int MG_Ext_Caring_Wallets_Applied { get; set; }

        public string MG_Ext_Collection_Code { get; set; }

        public string MG_Ext_O2O_Type { get; set; }

        public int MG_Ext_Caring_Member_ID { get; set; }

        public int MG_Ext_Pickup_Store_ID { get; set; }

        /// <summary>
        /// A single string on the header, separate from the per-voucher rows in
        /// AcMagentoOrderVoucher.
        /// </summary>
        public string MG_Ext_Voucher_List { get; set; }

        public string MG_CRM_Incard_User_ID { get; set; }

        public string MG_CRM_Card_Number { get; set; }

        public string MG_CRM_X_Multiplier { get; set; }

        public string MG_CRM_Mobile_Number { get; set; }

        public System.DateTime MG_CRM_Order_Date { get; set; }

        public string MG_CRM_Invoice_No { get; set; }

        public decimal MG_CRM_Amount { get; set; }

        public int MG_CRM_Ppoints { get; set; }

        public string MG_CRM_Product { get; set; }
    }
    
    /// <summary>
    /// One voucher row, keyed by its own AcMagentoOrderVoucherID. It has no AcMagentoOrderMID
    /// column, so matching it to a header must go through MG_Order_ID, AcMagentoStoreID and
    /// AcCompanyID.
    /// </summary>
    public class AcMagentoOrderVoucher
    {
        [PrimaryKey]
        [ApiMember(DataType = "NVARCHAR(40)", IsRequired = true, Description = "Record ID")]
        public string AcMagentoOrderVoucherID { get; set; }

        public string AcMagentoStoreID { get; set; }

        public string AcCompanyID { get; set; }

        public long MG_Order_ID { get; set; }

        public int ItemNo { get; set; }

        public string MG_Voucher_ID { get; set; }

        public string MG_Voucher_Code { get; set; }

        public decimal MG_Voucher_Amount { get; set; }

        public string MG_Voucher_ApprovalNo { get; set; }

        public string AcStockID { get; set; }

        public string AcStockUOMID { get; set; }

        public string BonusBuyNumber { get; set; }

        public string CreateBy { get; set; }

        public System.DateTime CreateDate { get; set; }

        public string EditBy { get; set; }

        public System.DateTime EditDate { get; set; }

        public int Stamp { get; set; }
    }
    
    /// <summary>
    /// Transfer aggregate of one header with its lines and vouchers.
    /// </summary>
    public class MagentoOrder
    {
        /// <summary>
        /// Only the two lists are created; DocumentHeader stays null until assigned. The response
        /// constructors that call this therefore also start with a null header.
        /// </summary>
        public MagentoOrder()
        {
            this.DocumentDetails = new List<AcMagentoOrderD>();
            this.DocumentVouchers = new List<AcMagentoOrderVoucher>();
        }
        
        public AcMagentoOrderM DocumentHeader { get; set; }

        public List<AcMagentoOrderD> DocumentDetails { get; set; }

        public List<AcMagentoOrderVoucher> DocumentVouchers { get; set; }
    }
    
    public class MagentoOderValidator : AbstractValidator<MagentoOrder>
    {
        public MagentoOderValidator()
        {
        }
    }

    public class MagentoOrder_Add_Validator : AbstractValidator<MagentoOrder>
    {
        public MagentoOrder_Add_Validator()
        {
            // NotEmpty on a string fails for null, "" and whitespace-only values, so a header
            // whose AcMagentoOrderMID is "   " is rejected just like a missing one.
            base.RuleFor(ur => ur.DocumentHeader.AcMagentoOrderMID).NotEmpty();
        }
    }
}
