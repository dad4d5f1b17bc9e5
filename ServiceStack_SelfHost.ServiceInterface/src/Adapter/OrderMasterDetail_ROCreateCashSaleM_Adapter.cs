/*
 * Converts an incoming cash-sale request into database-ready records: a cash-sale master, line
 * items (products, their modifiers and an optional shipping line), an order record filled from the
 * order totals, matching payment codes and vouchers. ConvertToROCreateCashSaleM is the one public
 * entry point. It builds the master and product lines first, then parses the totals into the order
 * record, then appends shipping. Only after that does it sum the line totals into the master
 * amounts, so shipping is counted. Every lookup goes through a repository created on the
 * connection given to the constructor, and unknown total codes or empty setting tables raise
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Helper;

namespace ServiceStack_SelfHost.ServiceInterface.Adapter
{
 /// <summary>
 /// Represents a Class that provides the functionality to convert request data from SolvaDex to database ready format.
 /// </summary>
 public class OrderMasterDetail_ROCreateCashSaleM_Adapter
 {
  /// <summary>
  /// Shared by every repository this class creates; it is only held here, never opened or closed.
  /// </summary>
  private IDbConnection _db;
  /// <summary>
  /// Order-total codes are compared in lowercase against the lowercased Code of each total.
  /// </summary>
  public const string ORDERTOTAL_SUBTOTAL_CODE = "sub_total";
  public const string ORDERTOTAL_TOTAL_CODE = "total";
  public const string ORDERTOTAL_VOUCHER_CODE = "vouchercode";
  /// <summary>
  /// Also serves as the AcPayment type for the default payment code.
  /// </summary>
  public const string ORDER_CREATEBY = "SOLVADEX";
  public const string ORDERTOTAL_SHIPPING = "shipping";

  public OrderMasterDetail_ROCreateCashSaleM_Adapter(IDbConnection db)
  {
   _db = db;
  }

  /// <summary>
  /// Converts the request data from <see cref="ServiceModel.CreateCashSaleMRequest"/> type to <see cref="ROCreateCashSaleMasterDetail"/> type.
  /// </summary>
  /// <param name="cashSaleRequest">The cash sale request.</param>
  /// <returns></returns>
  public ROCreateCashSaleMasterDetail ConvertToROCreateCashSaleM(CreateCashSaleMRequest cashSaleRequest)
  {
   ROCreateCashSaleMasterDetail masterDetail = new ROCreateCashSaleMasterDetail();
   CreateCashSaleMRequestBody cashSaleMRequest = cashSaleRequest.createCashSaleMRequestBody;
   Order_Master order_Master = cashSaleMRequest.order_master_detail;
   // Builds the master from customer, location and address fields; amounts are filled at the end
   // by SetOrderAmountInMasterRecord.
   ROCreateCashSaleM rOCreateCashSaleM = convert_OrderMasterDetail_ROCreateCashSaleM(order_Master);
   masterDetail.rOCreateCashSaleM = rOCreateCashSaleM;
   int? PaymentID = cashSaleMRequest.order_master_detail.PaymentID;
   masterDetail.PaymentID = PaymentID;

   Order_Product[] order_Products = cashSaleMRequest.order_product;
   // Lines are numbered from 1 without gaps, and a product's modifiers take the numbers right
   // after it.
   ROCreateCashSaleDetail[] rOCreateCashSaleDetail_array = convertOrder_Product_ROCreateCashSaleDetail(order_Master, order_Products);
   masterDetail.rOCreateCashSaleDetail = rOCreateCashSaleDetail_array;
   ROCreateSolvaDexOrder rOCreateSolvaDexOrder = convertOrderMasterDetail_ROCreateSolvaDexOrder(order_Master);
   AcCSMPaymentCode[] acCSMPaymentCodeArray = null;

   Order_Total[] order_Totals = cashSaleMRequest.order_total;
   // Fills Total, SubTotal, tax, rounding and other amounts. It throws ArgumentException on any
   // unknown total code, which aborts the whole conversion.
   rOCreateSolvaDexOrder = ExtractOrderTotal(rOCreateSolvaDexOrder, order_Totals, PaymentID, out acCSMPaymentCodeArray);

   masterDetail.CustomPaymentCodeArray = acCSMPaymentCodeArray;
   // The full original request is kept as JSON on the order record.
   rOCreateSolvaDexOrder.JsonRequestBody = cashSaleRequest.ToJson();
   masterDetail.rOCreateSolvaDexOrder = rOCreateSolvaDexOrder;

   AcCSMPaymentVoucher[] aAcCSMPaymentVoucherArray = convertOrderMasterDetail_AcCSMPaymentVoucher(order_Totals);
   // Null when the request has no voucher totals.
   masterDetail.VoucherList = aAcCSMPaymentVoucherArray;


   float shippingFeeAmount = masterDetail.rOCreateSolvaDexOrder.ShippingFee;
   // The check runs on the raw totals, matching the code case-insensitively, even if that total's
   // amount did not parse.
   bool containsShippingFee = order_Totals
    .Any((code) => code.Code.ToLower() == ORDERTOTAL_SHIPPING);
   if (containsShippingFee)
   {
    // Self-pickup orders come back unchanged; any other delivery type gets one extra shipping
    // line.
    masterDetail = AddShippingFeeIntoCashSaleDetail(shippingFeeAmount, order_Master, masterDetail);
   }

   // Must run last so the master amount includes the shipping line.
   masterDetail = SetOrderAmountInMasterRecord(masterDetail);
   return masterDetail;
  }

  /// <summary>
  /// The order record keeps the points amount signed, while the master stores its magnitude, e.g.
  /// -12.5 becomes 12.5.
  /// </summary>
  private ROCreateCashSaleM SetInCardPointAmount(ROCreateCashSaleM masterRecord, ROCreateSolvaDexOrder orderTotal)
  {
   float inCardPoint = orderTotal.InCardPoint;
   float converted = Math.Abs(inCardPoint);
   masterRecord.InCardRedeemAmount = converted;
   return masterRecord;
  }

  private ROCreateCashSaleM convert_OrderMasterDetail_ROCreateCashSaleM(Order_Master orderMaster)
  {
   ROCreateCashSaleM rOCreateCashSaleM = new ROCreateCashSaleM();
   rOCreateCashSaleM.HoldBillNo = string.Empty;
   rOCreateCashSaleM.CreateBy = ORDER_CREATEBY;

   // CreateDate is the server's current time, while DocumentDate comes from the order; the
   // explicit SqlDateTime conversion throws SqlTypeException for dates outside the SQL Server
   // datetime range (before 1753).
   rOCreateCashSaleM.CreateDate = (SqlDateTime)DateTime.Now;
   DateTime documentDate = orderMaster.CreateDate;
   rOCreateCashSaleM.DocumentDate = (SqlDateTime)documentDate;
   rOCreateCashSaleM.LocationID = orderMaster.LocationID;
   rOCreateCashSaleM.TerminalID = orderMaster.TerminalID;

   // An empty or missing card number is stored as null.
   rOCreateCashSaleM.InCardNo = string.IsNullOrEmpty(orderMaster.MemberCardNumber) ? null : orderMaster.MemberCardNumber;
   rOCreateCashSaleM.CustomerName = orderMaster.CustomerName;
   rOCreateCashSaleM.Address1 = orderMaster.Address1;
   rOCreateCashSaleM.Address2 = orderMaster.Address2;
   rOCreateCashSaleM.Address3 = orderMaster.Address3;
   rOCreateCashSaleM.Address4 = orderMaster.Address4;
   rOCreateCashSaleM.Email = orderMaster.Email;
   rOCreateCashSaleM.Handphone = orderMaster.HandPhone;

   rOCreateCashSaleM.Paid = orderMaster.Paid;
   rOCreateCashSaleM.Remark = orderMaster.Remark;
   // The request's HoldBillNo becomes the external order ID, while the master's own HoldBillNo
   // stays empty.
   rOCreateCashSaleM.SolvaDexOrderID = orderMaster.HoldBillNo;
   rOCreateCashSaleM.ShipAttention = orderMaster.Receiver;

   string SolvaDexPaymentStatus = orderMaster.Paid ? "PAID" : "UNPAID";
   rOCreateCashSaleM.SolvaDexPaymentStatus = SolvaDexPaymentStatus;
   // The vendor in the first sysSetting row wins; the request's VendorChannel is used only when
   // the setting is null, empty or whitespace. An empty sysSetting table throws
   // InvalidOperationException.
   string VendorChannelID = GetSolvaDexVendor();
   if (string.IsNullOrWhiteSpace(VendorChannelID))
    VendorChannelID = orderMaster.VendorChannel;
   rOCreateCashSaleM.VendorChannelID = VendorChannelID;
   // Stored as its ToString text.
   rOCreateCashSaleM.ParcelHandlingMethod = orderMaster.ParcelHandlingMethod.ToString();
   rOCreateCashSaleM.TableNo = orderMaster.tableNo;

   return rOCreateCashSaleM;
  }

  /// <summary>
  /// Builds the order record's delivery and contact fields; amounts are added later by
  /// ExtractOrderTotal.
  /// </summary>
  private ROCreateSolvaDexOrder convertOrderMasterDetail_ROCreateSolvaDexOrder(Order_Master orderMaster)
  {
   ROCreateSolvaDexOrder solvaDexOrder = new ROCreateSolvaDexOrder();
   solvaDexOrder.MemberCardNumber = orderMaster.MemberCardNumber;
   solvaDexOrder.City = orderMaster.City;
   solvaDexOrder.PostCode = orderMaster.PostCode;
   solvaDexOrder.State = orderMaster.State;

   solvaDexOrder.DeliveryType = orderMaster.DeliveryType.ToString();
   string paymentMethod = orderMaster.PaymentMethod;
   // Payment method and status are stored in the title-case form that OrderStatusHelper returns.
   paymentMethod = OrderStatusHelper.GetInstance().GetPaymentTypeTitleCase(paymentMethod);
   solvaDexOrder.PaymentMethod = paymentMethod;
   solvaDexOrder.PreferredSlot = orderMaster.PreferredSlot;
   solvaDexOrder.NextDayDelivery = orderMaster.NextDayDelivery;
   // A new order always starts as PENDING.
   string OrderStatusEnum = ServiceModel.Enum.OrderStatusEnum.PENDING.ToString();
   OrderStatusEnum = OrderStatusHelper.GetInstance().GetOrderStatusTitleCase(OrderStatusEnum);
   solvaDexOrder.OrderStatus = OrderStatusEnum;

   solvaDexOrder.ShippingAddress1 = orderMaster.Address1;
   solvaDexOrder.ShippingAddress2 = orderMaster.Address2;
   // The request's CollectionCode is stored as the verification code.
   solvaDexOrder.VerificationCode = orderMaster.CollectionCode;

   return solvaDexOrder;
  }


  /// <summary>
  /// Each total that parses is routed by code into one field of the order record, and then a
  /// payment code is looked up for it. Example: totals total "105.50", vouchercode "-5" and
  /// vouchercode "-3" give Total 105.5 and Coupon 8. A repeated single-value code overwrites the
  /// earlier value, while vouchers accumulate.
  /// </summary>
  private ROCreateSolvaDexOrder ExtractOrderTotal(ROCreateSolvaDexOrder rOCreateSolvaDexOrder, Order_Total[] order_Totals, int? paymentID, out AcCSMPaymentCode[] AcCSMPaymentCodeArray)
  {
   float TotalVoucherAmount = 0;
   List<AcCSMPaymentCode> list = new List<AcCSMPaymentCode>();
   foreach (Order_Total target in order_Totals)
   {
    float FloatAmount = 0;
    // The amount is read with a dot as the decimal point, whatever the machine's culture. A total
    // whose amount does not parse is skipped entirely, so it sets no field and adds no payment code.
    bool isConvert = float.TryParse(target.Amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out FloatAmount);
    if (!isConvert)
    {
     continue;
    }

    string OrderCodeLowerCase = target.Code.ToLower();
    // Most fields store the magnitude, so "-5" and "5" both give 5; incard_point and rounding keep
    // the sign.
    float AmountAbsoluteValue = Math.Abs(FloatAmount);

    switch (OrderCodeLowerCase)
    {
     case ORDERTOTAL_TOTAL_CODE:
      {
       rOCreateSolvaDexOrder.Total = AmountAbsoluteValue;
      }
      break;
     case ORDERTOTAL_SUBTOTAL_CODE:
      {
       rOCreateSolvaDexOrder.SubTotal = AmountAbsoluteValue;
      }
      break;
     case ORDERTOTAL_VOUCHER_CODE:
      {
       TotalVoucherAmount += AmountAbsoluteValue;
      }
      break;
     case "incard_point":
      {
       // Kept signed here; SetInCardPointAmount takes the absolute value for the master.
       rOCreateSolvaDexOrder.InCardPoint = FloatAmount;
      }
      break;
     case "incard_credit":
      {
       rOCreateSolvaDexOrder.InCardCredit = AmountAbsoluteValue;
      }
      break;
     case "sst":
      {
       rOCreateSolvaDexOrder.TaxAmount = AmountAbsoluteValue;
      }
      break;
     case "rounding":
      {
       // Kept signed because it is copied unchanged into the master's RoundCent.
       rOCreateSolvaDexOrder.Rounding = FloatAmount;
      }
      break;
     case ORDERTOTAL_SHIPPING:
      {
       rOCreateSolvaDexOrder.ShippingFee = AmountAbsoluteValue;
      }
      break;
     case "shippingdiscount":
      {
       rOCreateSolvaDexOrder.ShippingDiscount = AmountAbsoluteValue;
      }
      break;
     // Any code other than these nine throws before the payment table is consulted, so table rows
     // cannot admit new codes.
     default:
      {
       string ExceptionMessage = string.Format("Error: Code not exist in AcSolvaDexPayment. Custom code in order_total '{0}' is not allowed.", OrderCodeLowerCase);
       throw new ArgumentException(ExceptionMessage);
      }
    }

    // Check AcSolvaDex table for the order total code
    AcCSMPaymentCode code = LookUpAcSolvaDexPaymentTable(OrderCodeLowerCase, FloatAmount, paymentID);
    if (code != null)
    {
     list.Add(code);
    }
    else
    {
     // If Code not found, look for the default payment code
     code = GetDefaultSolvaDexPaymentCode(OrderCodeLowerCase, FloatAmount, paymentID);
    }
   }

   // Empty rather than null when no code matched.
   AcCSMPaymentCodeArray = list.ToArray();
   rOCreateSolvaDexOrder.Coupon = TotalVoucherAmount;

   return rOCreateSolvaDexOrder;
  }

  /// <summary>
  /// Builds a payment code from the AcPayment row of type SOLVADEX, using the description derived
  /// from the order-total code.
  /// </summary>
  private AcCSMPaymentCode GetDefaultSolvaDexPaymentCode(string orderCodeLowercase, float amount, int? paymentID)
  {
   AcPayment payment = GetSOLVADEXPaymentType();
   string description = GetEWalletDescriptionByOrderCode(orderCodeLowercase, paymentID);
   AcCSMPaymentCode code = new AcCSMPaymentCode(payment.AcPaymentCode, amount, description);
   return code;
  }

  /// <summary>
  /// Reads the whole AcSolvaDexPayment table on every call (once per parsed total). It takes the
  /// first row whose code equals the lowercased order code exactly, and returns null when none
  /// matches.
  /// </summary>
  private AcCSMPaymentCode LookUpAcSolvaDexPaymentTable(string orderCode, float amount, int? paymentID)
  {
   AcSolvaDexPaymentRepo acSolvaDexPaymentRepo = new AcSolvaDexPaymentRepo(_db);
   List<AcSolvaDexPayment> list = acSolvaDexPaymentRepo.GetAllAcSolvaDexPayment();
   AcSolvaDexPayment acSolvaDexPayment = list
    .Where((pay) => pay.SolvaDexPaymentCode == orderCode.ToLower())
    .FirstOrDefault();

   AcCSMPaymentCode code = null;
   if (acSolvaDexPayment != null)
   {
    string description = GetEWalletDescriptionByOrderCode(orderCode, paymentID);
    code = new AcCSMPaymentCode(acSolvaDexPayment.AcPaymentCode, amount, description);
   }

   return code;
  }

  /// <summary>
  /// total gets the payment ID as text, the three loyalty and voucher codes get fixed labels, and
  /// any other code gets null.
  /// </summary>
  private string GetEWalletDescriptionByOrderCode(string orderCode, int? paymentID)
  {
   string description = null;
   switch (orderCode.ToLower())
   {
    case ORDERTOTAL_TOTAL_CODE:
     {
      description = GetPaymentIDDescription(paymentID);
      break;
     }
    case ORDERTOTAL_VOUCHER_CODE:
     {
      description = "CASHREBATE";
      break;
     }
    case "incard_point":
     {
      description = "INCARD PTS";
      break;
     }
    case "incard_credit":
     {
      description = "INCARD PRE";
      break;
     }
   }
   return description;
  }

  private string GetPaymentIDDescription(int? paymentID)
  {
   // Null gives "0"; 7 gives "7".
   string paymentIDStr = paymentID.HasValue ? paymentID.ToString() : "0";
   return paymentIDStr;
  }

  private AcCSMPaymentVoucher[] convertOrderMasterDetail_AcCSMPaymentVoucher(Order_Total[] order_Totals)
  {
   // Every vouchercode total is included, whether or not its amount parses.
   Order_Total[] vouchers = order_Totals
    .Where((o) => o.Code.ToLower() == ORDERTOTAL_VOUCHER_CODE)
    .ToArray();
   if (vouchers.Count() < 1)
    return null;

   List<AcCSMPaymentVoucher> list = new List<AcCSMPaymentVoucher>();

   foreach (Order_Total item in vouchers)
   {
    AcCSMPaymentVoucher acCSMPaymentVoucher = new AcCSMPaymentVoucher(item);
    list.Add(acCSMPaymentVoucher);
   }

   return list.ToArray();
  }

  /// <summary>
  /// Example: product A with two modifiers, then product B, gives A as ItemNo 1 and PositionNo 1,
  /// modifiers as ItemNo 2 and 3 with PositionNo 1, and B as ItemNo 4 and PositionNo 4. All product
  /// rows share one CreateDate taken before the loop.
  /// </summary>
  private ROCreateCashSaleDetail[] convertOrder_Product_ROCreateCashSaleDetail(Order_Master orderMaster, Order_Product[] order_Products)
  {
   List<ROCreateCashSaleDetail> list = new List<ROCreateCashSaleDetail>();
   string CreateBy = ORDER_CREATEBY;
   SqlDateTime CreateDate = (SqlDateTime)DateTime.Now;
   int ItemNo = 1;

   for (int i = 0; i < order_Products.Length; i++)
   {
    Order_Product Order_Product = order_Products[i];
    ROCreateCashSaleDetail rOCreateCashSaleDetail = new ROCreateCashSaleDetail();

    rOCreateCashSaleDetail.HoldBillNo = string.Empty;
    rOCreateCashSaleDetail.ItemNo = ItemNo;
    rOCreateCashSaleDetail.PositionNo = ItemNo;
    int ParentPositionNo = ItemNo;
    // Incremented before the modifiers are handled, so the first modifier gets the next number.
    ItemNo++;
    rOCreateCashSaleDetail.CreateBy = CreateBy;
    rOCreateCashSaleDetail.CreateDate = CreateDate;

    rOCreateCashSaleDetail.BarCode = Order_Product.BarCode;
    rOCreateCashSaleDetail.Description = Order_Product.Description;
    rOCreateCashSaleDetail.Qty = Order_Product.Qty;
    rOCreateCashSaleDetail.Price = Order_Product.Price;
    rOCreateCashSaleDetail.ItemAmount = Order_Product.ItemAmount;
    rOCreateCashSaleDetail.Discount = Order_Product.Discount;
    rOCreateCashSaleDetail.DiscountWGST = Order_Product.Discount;

    rOCreateCashSaleDetail.ItemTotal = Order_Product.ItemTotal;
    rOCreateCashSaleDetail.ItemTotalWGST = Order_Product.ItemTotalWGST;

    // Ratio of taxed to untaxed total, set to 0 when ItemTotal is 0 to avoid dividing by zero. For
    // example, ItemTotal 10 and ItemTotalWGST 10.6 give 1.06, so Price 5 becomes PriceWGST 5.3.
    float Multiplier = Order_Product.ItemTotal == 0 ? 0 : Order_Product.ItemTotalWGST / Order_Product.ItemTotal;
    float PriceWGST = Order_Product.Price * Multiplier;
    rOCreateCashSaleDetail.PriceWGST = PriceWGST;
    rOCreateCashSaleDetail.SetIsModifier(false);
    list.Add(rOCreateCashSaleDetail);

    Order_Product.ProductModifier[] productModifiers = Order_Product.Product_Modifier;
    // A null or empty modifier list adds no rows.
    if (productModifiers != null && productModifiers.Length != 0)
    {
     foreach (Order_Product.ProductModifier item in productModifiers)
     {
      ROCreateCashSaleDetail detail = convertOrder_Product_HandleProductModifier(item, ItemNo, CreateBy, CreateDate, Order_Product.BarCode, ParentPositionNo);

      ItemNo++;
      list.Add(detail);
     }
    }
   }

   return list.ToArray();
  }

  /// <summary>
  /// A modifier whose barcode exists in AcModifier becomes a priced stock line. Any other becomes a
  /// zero-amount text line tied to the parent's stock. For example, price 2, quantity 3 and
  /// discount 1 give TotalPrice 5.
  /// </summary>
  private ROCreateCashSaleDetail convertOrder_Product_HandleProductModifier(Order_Product.ProductModifier modifier, int itemNo, string createBy, SqlDateTime createDate, string parentBarcode, int parentPositionNo)
  {
   string Name = modifier.Name;
   float Price = modifier.Price;
   float Discount = modifier.Discount;
   int Quantity = modifier.Quantity;
   float TotalPrice = Price * Quantity - Discount;

   bool isAcModifier = false;
   string barcode = modifier.Barcode;
   StockModifierRepo repo = new StockModifierRepo(_db);
   AcModifier acModifier = repo.GetAcModifierByBarcode(barcode);
   if (acModifier != null)
   {
    isAcModifier = true;
   }
   // Unmatched modifiers lose their barcode and all amounts, so they add nothing to the master
   // totals.
   if (!isAcModifier)
   {
    barcode = null;
    Quantity = 0;
    TotalPrice = 0;

    Price = 0;
    Discount = 0;
   }

   ROCreateCashSaleDetailModifier detail = new ROCreateCashSaleDetailModifier();
   detail.ItemNo = itemNo;
   detail.sIsGSTCom = "N";
   detail.PositionNo = parentPositionNo;
   detail.BarCode = barcode;
   detail.CreateBy = createBy;
   // Stores the date only, without the time of day.
   detail.CreateDate = (SqlDateTime)DateTime.Now.Date;

   detail.BarCode = barcode;
   // " *" marks a matched modifier and " **" an unmatched one.
   string modifierDescription = isAcModifier ? " *" + Name : " **" + Name;
   detail.Description = modifierDescription;
   // Qty starts at 0 and is replaced only for matched modifiers; ItemAmount holds the quantity
   // here, not a price.
   detail.Qty = 0;
   detail.PriceWGST = Price;
   detail.ItemAmount = Quantity;
   detail.DiscountWGST = Discount;
   detail.ItemTotal = TotalPrice;

   detail.ItemTotalWGST = TotalPrice;
   detail.SetIsModifier(true);

   // For Actual AcModifier
   if (isAcModifier)
   {
    // Empty string when no stock row has this barcode.
    detail.StockID = GetStockIDByBarcode(detail.BarCode);
    detail.UomQty = Quantity;
    detail.Qty = (float)Quantity;
    detail.RecNo = itemNo.ToString();
    // Uses the sysSetting terminal, falling back to the first sysTerminalSetting row when that is
    // blank.
    detail.OrderTerminal = GetOrderTerminalFromDB();
    detail.TaxPerc = "0";
    detail.IsDiscPrice = "N";
    detail.Printer = GetPrinterValueByBarcode(barcode);
   }
   else
   {
    // An unmatched modifier takes the parent product's stock ID and printer; the printer defaults
    // to "0" when no category row matches.
    detail.StockID = GetStockIDByBarcode(parentBarcode);
    detail.UomQty = 0;
    detail.Qty = 0;

    detail.RecNo = "";
    detail.OrderTerminal = null;
    detail.TaxPerc = null;
    detail.IsDiscPrice = null;
    detail.sIsGSTCom = null;
    string printer = GetPrinterValueByBarcode(parentBarcode);
    if (printer == null)
    {
     detail.Printer = "0";
    }
    else
    {
     detail.Printer = printer;
    }
   }

   return detail;
  }

  /// <summary>
  /// Returns Printer1 as text from the category row matched by stock barcode, or null when none
  /// matches.
  /// </summary>
  private string GetPrinterValueByBarcode(string barcode)
  {
   var repo = new AcCATRepo(_db);
   AcCAT result = repo.GetAcCATByAcStkAllBarcode(barcode);
   string value = null;
   if (result != null)
   {
    value = result.Printer1.ToString();
   }
   return value;
  }

  /// <summary>
  /// Self-pickup is compared case-insensitively. Otherwise one line is appended with Qty 1, the fee
  /// as price and amount, and the magnitude of ShippingDiscount as discount. For example, fee 8 and
  /// discount -3 give ItemTotal 5.
  /// </summary>
  private ROCreateCashSaleMasterDetail AddShippingFeeIntoCashSaleDetail(float shippingFeeAmount, Order_Master orderMaster, ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
  {
   bool isSelfPickUp = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder.DeliveryType.ToUpper() == "SelfPickUp".ToUpper();
   if (isSelfPickUp)
   {
    return rOCreateCashSaleMasterDetail;
   }

   ROCreateCashSaleMasterDetail CashSaleMasterDetail = rOCreateCashSaleMasterDetail;
   ROCreateCashSaleDetail[] rOCreateCashSaleDetailArray = CashSaleMasterDetail.rOCreateCashSaleDetail;
   List<ROCreateCashSaleDetail> list = rOCreateCashSaleDetailArray.ToList();

   // Since line numbers run 1..n without gaps, Count + 1 is the next free number.
   int length = list.Count + 1;
   float TotalPrice = shippingFeeAmount;
   // Empty string when the configured shipping stock item is not found.
   string barcode = GetShippingBarcode();
   string description = "Shipping Fee";

   ROCreateCashSaleDetail detail = new ROCreateCashSaleDetail();
   detail.ItemNo = length;
   detail.PositionNo = length;
   detail.CreateBy = ORDER_CREATEBY;
   SqlDateTime CreateDate = (SqlDateTime)DateTime.Now.Date;
   detail.CreateDate = CreateDate;
   detail.BarCode = barcode;
   detail.Description = description;
   detail.Qty = 1;
   detail.Price = TotalPrice;
   detail.PriceWGST = TotalPrice;
   detail.ItemAmount = TotalPrice;
   float discount = CashSaleMasterDetail.rOCreateSolvaDexOrder.ShippingDiscount;
   discount = Math.Abs(discount);
   detail.Discount = discount;
   detail.DiscountWGST = discount;
   float ItemTotal = TotalPrice - discount;
   detail.ItemTotal = ItemTotal;
   detail.ItemTotalWGST = ItemTotal;

   list.Add(detail);
   rOCreateCashSaleDetailArray = list.ToArray();
   CashSaleMasterDetail.rOCreateCashSaleDetail = rOCreateCashSaleDetailArray;

   return CashSaleMasterDetail;
  }

  /// <summary>
  /// Sums ItemTotal into Amount and ItemTotalWGST into GSTAmount, NetAmount and FinalAmount. For
  /// example, lines of 10/10.6 and 5/5.3 give Amount 15 and 15.9 for the other three.
  /// </summary>
  private ROCreateCashSaleMasterDetail SetOrderAmountInMasterRecord(ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
  {
   ROCreateCashSaleMasterDetail detail = rOCreateCashSaleMasterDetail;
   ROCreateCashSaleM order = detail.rOCreateCashSaleM;

   ROCreateCashSaleDetail[] cashSaleDetails = detail.rOCreateCashSaleDetail;
   ROCreateSolvaDexOrder solvaDex = detail.rOCreateSolvaDexOrder;

   float MasterAmount = 0.0f;
   float MasterGSTAmount = 0.0f;

   foreach (ROCreateCashSaleDetail item in cashSaleDetails)
   {
    MasterAmount += item.ItemTotal;
    MasterGSTAmount += item.ItemTotalWGST;
   }

   order.Amount = MasterAmount;
   order.GSTAmount = MasterGSTAmount;
   order.NetAmount = MasterGSTAmount;
   order.FinalAmount = MasterGSTAmount;
   order.RoundCent = solvaDex.Rounding;

   order = SetInCardPointAmount(order, solvaDex);

   detail.rOCreateCashSaleM = order;
   return detail;
  }

  private string GetShippingBarcode()
  {
   SysSettingRepo repo = new SysSettingRepo(_db);
   SysSetting setting = repo.GetFirstSysSetting();
   // The shipping stock item is identified by stock ID plus UOM ID from the first sysSetting row.
   string AcStockIDShipping = setting.AcStockIDShipping;
   string AcStockUOMIDShipping = setting.AcStockUOMIDShipping;
   StockRepo stockRepo = new StockRepo(_db);
   AcStkAll AcStkAll = stockRepo.GetStockByStockIDByOUM(AcStockIDShipping, AcStockUOMIDShipping);

   string barcode = AcStkAll != null ? AcStkAll.BarCode : string.Empty;
   return barcode;
  }

  private string GetStockIDByBarcode(string barcode)
  {
   StockRepo repo = new StockRepo(_db);
   AcStkAll AcStkAll = repo.GetStockByBarcode(barcode);
   string StockID = AcStkAll != null ? AcStkAll.Code : string.Empty;
   return StockID;
  }

  /// <summary>
  /// Rewraps InvalidOperationException with a message naming the setting and table; other
  /// exceptions pass through unchanged.
  /// </summary>
  private string GetSolvaDexVendor()
  {
   SysSettingRepo repo = new SysSettingRepo(_db);
   string SolvaDexVendor = "";
   try
   {
    SolvaDexVendor = repo.GetFirstSysSetting().SolvaDexVendor;
   }
   catch (InvalidOperationException e)
   {
    throw new InvalidOperationException("Failed to get " + "SolvaDexVendor" + ", 'sysSetting' database table do not contain any record. Inner message: " + e.Message);
   }

   return SolvaDexVendor;
  }

  private string GetOrderTerminalFromDB()
  {
   string orderTerminal = string.Empty;
   orderTerminal = GetOrderTerminalFromSysSetting();
   // Falls back only when the sysSetting value is null, empty or whitespace.
   if (string.IsNullOrWhiteSpace(orderTerminal))
   {
    orderTerminal = GetOrderTerminalFromSysTerminalSetting();
   }
   return orderTerminal;
  }

  private string GetOrderTerminalFromSysSetting()
  {
   SysSettingRepo repo = new SysSettingRepo(_db);
   string SolvaDexTerminal = "";
   try
   {
    SolvaDexTerminal = repo.GetFirstSysSetting().SolvaDexTerminal;
   }
   catch (InvalidOperationException e)
   {
    throw new InvalidOperationException("Failed to get " + "SysSetting" + ", 'sysSetting' database table do not contain any record. Inner message: " + e.Message);
   }

   return SolvaDexTerminal;
  }

  private string GetOrderTerminalFromSysTerminalSetting()
  {
   SysTerminalSettingRepo repo = new SysTerminalSettingRepo(_db);
   string result = "";
   try
   {
    result = repo.GetFirst().Terminal;
   }
   catch (InvalidOperationException e)
   {
    throw new InvalidOperationException("Failed to get " + "orderTerminal" + ", 'sysSetting' database table do not contain any record. Inner message: " + e.Message);
   }

   return result;
  }

  private AcPayment GetSOLVADEXPaymentType()
  {
   // The same "SOLVADEX" constant used for CreateBy is the payment type key here.
   AcPayment acPayment = GetFirstByAcPaymentByType(ORDER_CREATEBY);

   if (acPayment == null)
   {
    string ExceptionMessage = string.Format("Error: SOLVADEX Code not exist in AcPayment. No default payment code to fall back.");
    throw new ArgumentException(ExceptionMessage);
   }

   return acPayment;
  }

  private AcPayment GetFirstByAcPaymentByType(string PaymentType)
  {
   AcPaymentRepo repo = new AcPaymentRepo(_db);
   AcPayment result = null;
   try
   {
    // Returns the first matching row, or null when none matches.
    result = repo.GetByPaymentType(PaymentType).FirstOrDefault();
   }
   catch (Exception ex)
   {
    throw ex;
   }
   return result;
  }
 }
}
