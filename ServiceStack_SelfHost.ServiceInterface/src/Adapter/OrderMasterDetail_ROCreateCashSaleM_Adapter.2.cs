/*
 * Turns one cash sale request into a master record, detail lines, an order-total record, payment
 * codes and vouchers, returned together in one ROCreateCashSaleMasterDetail.
 * ConvertToROCreateCashSaleM drives the steps. It builds the master record and product lines
 * first, then parses the order_total entries into the order record and payment codes. After that
 * it may append a shipping line, and only then does it sum the master amounts from the detail
 * lines. Each lookup builds its own repository on the connection given to the constructor and
 * reads settings, stock, category and payment tables from it.
 */
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Enum;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel.Validators;

namespace ServiceStack_SelfHost.ServiceInterface.Adapter
{
    // Convert and represent the OrderMasterDetail Object to ROCreateCashSaleM cash sales master detail object
    public class OrderMasterDetail_ROCreateCashSaleM_Adapter
    {
        /// <summary>
        /// Order total codes are compared after ToLower, so these constants must stay lower case or
        /// no entry will ever match them.
        /// </summary>
        public const string ORDERTOTAL_SUBTOTAL_CODE = "sub_total";
        public const string ORDERTOTAL_TOTAL_CODE = "total";
        public const string ORDERTOTAL_VOUCHER_CODE = "vouchercode";
        /// <summary>
        /// Used both as the CreateBy stamp on every record built here and as the payment type
        /// searched for in AcPayment when a fallback payment code is built.
        /// </summary>
        public const string ORDER_CREATEBY = "SOLVADEX";
        public const string ORDERTOTAL_SHIPPING = "shipping";
        /// <summary>
        /// The one connection that every helper hands to a new repository; the class never opens or
        /// closes it itself.
        /// </summary>
        private IDbConnection _db;

        /// <summary>
        /// Stores the connection only, so it must stay usable for the whole conversion, since every
        /// lookup below runs on it.
        /// </summary>
        public OrderMasterDetail_ROCreateCashSaleM_Adapter(IDbConnection db)
        {
            this._db = db;
        }

        public ROCreateCashSaleMasterDetail ConvertToROCreateCashSaleM(CreateCashSaleMRequest cashSaleRequest)
        {
            ROCreateCashSaleMasterDetail retDetail = new ROCreateCashSaleMasterDetail();

            CreateCashSaleMRequestBody cashRequestBody = cashSaleRequest.createCashSaleMRequestBody;

            Order_Master orderMaster = cashRequestBody.order_master_detail;

            // Create CashSaleM Object
            ROCreateCashSaleM masterRecord = convert_OrderMasterDetail_ROCreateCashSaleM(orderMaster);
            // The master record is attached before its amounts exist; SetOrderAmountInMasterRecord
            // fills Amount, GSTAmount, NetAmount, FinalAmount, RoundCent and InCardRedeemAmount at
            // the end.
            retDetail.rOCreateCashSaleM = masterRecord;
            // Payment ID
            int? paymentID = cashRequestBody.order_master_detail.PaymentID;
            // The same payment ID is passed to ExtractOrderTotal, where it becomes the description
            // of the total payment code.
            retDetail.PaymentID = orderMaster.PaymentID;

            // Create CashSaleDetail Object
            Order_Product[] productDetailList = cashRequestBody.order_product;

            ROCreateCashSaleDetail[] cashSaleDetailList = convertOrder_Product_ROCreateCashSaleDetail(orderMaster, productDetailList);
            retDetail.rOCreateCashSaleDetail = cashSaleDetailList;

            // Create SolvaDex object
            ROCreateSolvaDexOrder orderTotal = convertOrderMasterDetail_ROCreateSolvaDexOrder(orderMaster);

            AcCSMPaymentCode[] AcCSMPaymentCodeArray = null;
            Order_Total[] order_totalList = cashRequestBody.order_total;

            // Must run before the shipping and final amount steps, because they read ShippingFee,
            // ShippingDiscount, Rounding and InCardPoint from the object it fills. An unknown
            // order_total code aborts the whole conversion here.
            orderTotal = ExtractOrderTotal(orderTotal, order_totalList, paymentID, out AcCSMPaymentCodeArray);
            retDetail.CustomPaymentCodeArray = AcCSMPaymentCodeArray;

            // Add JsonReference Body of CashSaleMRequest
            orderTotal.JsonRequestBody = cashSaleRequest.ToJson();
            retDetail.rOCreateSolvaDexOrder = orderTotal;

            // Create CSMPaymentVoucher
            AcCSMPaymentVoucher[] vouchers = convertOrderMasterDetail_AcCSMPaymentVoucher(order_totalList);
            retDetail.VoucherList = vouchers;

            // Add Shipping Fee into CashSaleDetail and SubTotal in CashSaleM if shipping fee exist and shipping type is not selfpickup
            float shippingFeeAmount = retDetail.rOCreateSolvaDexOrder.ShippingFee;
            // Only the presence of a shipping code decides this. The fee itself comes from the
            // parsed ShippingFee, and self-pickup orders are filtered out inside the called
            // method.
            if (order_totalList.Any(code => code.Code.ToLower() == ORDERTOTAL_SHIPPING))
            {
                retDetail = AddShippingFeeIntoCashSaleDetail(shippingFeeAmount, orderMaster, retDetail);

            }

             // Runs last so the summed amounts include the shipping line appended just above.
             retDetail = SetOrderAmountInMasterRecord(retDetail);

            return retDetail;

        }

        /// <summary>
        /// InCardPoint keeps its sign in ExtractOrderTotal; here it is stored as a positive redeem
        /// amount, e.g. an incard_point of -12.5 gives InCardRedeemAmount 12.5.
        /// </summary>
        private ROCreateCashSaleM SetInCardPointAmount(ROCreateCashSaleM masterRecord, 
            ROCreateSolvaDexOrder orderTotal)
        {

            float inCardPoint = Math.Abs(orderTotal.InCardPoint);
            masterRecord.InCardRedeemAmount = inCardPoint;

            return masterRecord;
        }

        /// <summary>
        /// Copies header fields from the order master and stamps the creator and the current time.
        /// Amounts are left for SetOrderAmountInMasterRecord, and the payment status text is PAID
        /// or UNPAID from the Paid flag.
        /// </summary>
        private ROCreateCashSaleM convert_OrderMasterDetail_ROCreateCashSaleM(Order_Master orderMaster)
        {
            ROCreateCashSaleM rOCreateCashSaleM = new ROCreateCashSaleM
            {
                HoldBillNo = String.Empty,
                CreateBy = ORDER_CREATEBY,
                CreateDate = DateTime.Now
            };

            SqlDateTime documentDate = orderMaster.CreateDate;
            rOCreateCashSaleM.DocumentDate = documentDate;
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
            // The incoming HoldBillNo is kept as SolvaDexOrderID, while the record's own
            // HoldBillNo stays empty as set above.
            rOCreateCashSaleM.SolvaDexOrderID = orderMaster.HoldBillNo;
            rOCreateCashSaleM.ShipAttention = orderMaster.Receiver;
            string shoopePaymentStatus = (orderMaster.Paid) ? "PAID" : "UNPAID";
            rOCreateCashSaleM.SolvaDexPaymentStatus = shoopePaymentStatus;

            // handle vendor value before submitting to staging table
            string vendor = GetSolvaDexVendor();

            // A vendor set in the first SysSetting row wins; only a null, empty or whitespace
            // value falls back to the order's own VendorChannel.
            if (String.IsNullOrWhiteSpace(vendor))
            {
                vendor = orderMaster.VendorChannel;
            }
            rOCreateCashSaleM.VendorChannelID = vendor;
            rOCreateCashSaleM.ParcelHandlingMethod = orderMaster.ParcelHandlingMethod.ToString();
            rOCreateCashSaleM.TableNo = orderMaster.tableNo;

            return rOCreateCashSaleM;
        }

        /// <summary>
        /// Builds the order record from address and delivery data; the totals are added later by
        /// ExtractOrderTotal, which takes this object and returns it.
        /// </summary>
        private ROCreateSolvaDexOrder convertOrderMasterDetail_ROCreateSolvaDexOrder(Order_Master orderMaster)
        {
            // Map all SolvaDexOrder fields
            ROCreateSolvaDexOrder rOCreateSolvaDexOrder = new ROCreateSolvaDexOrder
            {
                MemberCardNumber =  orderMaster.MemberCardNumber,
                City = orderMaster.City,
                PostCode = orderMaster.PostCode,
                State = orderMaster.State,
                DeliveryType = orderMaster.DeliveryType.ToString()
            };
            // Handle payment method
            // convert the payment method string to title case, e.g. "pay at counter = Pay At Counter".
            string paymentMethod = orderMaster.PaymentMethod;
            paymentMethod = OrderStatusHelper.GetInstance().GetPaymentTypeTitleCase(paymentMethod);

            rOCreateSolvaDexOrder.PaymentMethod = paymentMethod;
            rOCreateSolvaDexOrder.PreferredSlot = orderMaster.PreferredSlot;
            rOCreateSolvaDexOrder.NextDayDelivery = orderMaster.NextDayDelivery;

            // handle order status
            // convert the order status string to title case.
            string orderStatus = OrderStatusEnum.READY.ToString();
            orderStatus = OrderStatusHelper.GetInstance().GetOrderStatusTitleCase(orderStatus);
            rOCreateSolvaDexOrder.OrderStatus = orderStatus;
            rOCreateSolvaDexOrder.ShippingAddress1 = orderMaster.Address1;
            rOCreateSolvaDexOrder.ShippingAddress2 = orderMaster.Address2;
            rOCreateSolvaDexOrder.VerificationCode = orderMaster.CollectionCode;
            return rOCreateSolvaDexOrder;
        }

        /// <summary>
        /// Walks every order_total entry once. An entry whose Amount does not parse is skipped
        /// entirely, even when its code is unknown. Most fields take the absolute value, but
        /// incard_point and rounding keep the sign. Vouchercode entries add up into Coupon instead
        /// of overwriting, e.g. amounts -5 and 3 give Coupon 8.
        /// </summary>
        private ROCreateSolvaDexOrder ExtractOrderTotal(
            ROCreateSolvaDexOrder rOCreateSolvaDexOrder,
            Order_Total[] order_Totals, 
            int? paymentID, 
            out AcCSMPaymentCode[] AcCSMPaymentCodeArray)
        {
            float voucher_amount = 0.0f;

            List<AcCSMPaymentCode> paymentCodeList = new List<AcCSMPaymentCode>();
            foreach (Order_Total ototal in order_Totals)
            {
                float amount = 0.0f;

                // Invariant culture with thousands allowed means "1,234.50" parses as 1234.5
                // whatever the server locale, and a comma decimal such as "12,50" becomes 1250.
                if (Single.TryParse(ototal.Amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out amount))
                {
                    string orderCodeLowercase = ototal.Code.ToLower();
                    float actualAmount = Math.Abs(amount);

                    switch (orderCodeLowercase) {

                        case ORDERTOTAL_TOTAL_CODE:
                            // A repeated code such as total overwrites the earlier value; only
                            // vouchercode accumulates.
                            rOCreateSolvaDexOrder.Total = actualAmount;
                            break;
                        case ORDERTOTAL_SUBTOTAL_CODE:
                            rOCreateSolvaDexOrder.SubTotal = actualAmount;
                            break;
                        case ORDERTOTAL_VOUCHER_CODE:
                            voucher_amount += actualAmount;
                            break;
                        case "incard_point":
                            rOCreateSolvaDexOrder.InCardPoint = amount;
                            break;
                        case "incard_credit":
                            rOCreateSolvaDexOrder.InCardCredit = actualAmount;
                            break;
                        case "sst":
                            rOCreateSolvaDexOrder.TaxAmount = actualAmount;
                            break;
                        case "rounding":
                            rOCreateSolvaDexOrder.Rounding = amount;
                            break;
                        case ORDERTOTAL_SHIPPING:
                            rOCreateSolvaDexOrder.ShippingFee = actualAmount;
                            break;
                        case "shippingdiscount":
                            rOCreateSolvaDexOrder.ShippingDiscount = actualAmount;
                            break;
                        default:
                            // Throwing here stops the loop, so no later entries are processed and
                            // the caller gets no result.
                            throw new ArgumentException("Error: Code not exist in AcSolvaDexPayment. " +
                                "Custom code in order_total '"+ orderCodeLowercase +"' is not allowed.");

                    }
                    // Payment codes carry the signed amount, not the absolute value. Only codes
                    // that have a row in AcSolvaDexPayment reach the output array.
                    AcCSMPaymentCode paymentCode = LookUpAcSolvaDexPaymentTable(orderCodeLowercase, amount, paymentID);
                    if (paymentCode != null) {
                        paymentCodeList.Add(paymentCode);
                    }
                    else {
                        // The fallback code is built but never added to the list. It still throws
                        // when the SOLVADEX payment type is missing from AcPayment.
                        paymentCode = GetDefaultSolvaDexPaymentCode(orderCodeLowercase, amount, paymentID);
                    }
                }
            } // for loop
            // Payment codes keep the order of the order_total entries that matched a row in
            // AcSolvaDexPayment.
            AcCSMPaymentCodeArray = paymentCodeList.ToArray();
            rOCreateSolvaDexOrder.Coupon = voucher_amount;
            return rOCreateSolvaDexOrder;
        }
        
        /// <summary>
        /// Builds a payment code from the AcPaymentCode of the first AcPayment whose type is
        /// ORDER_CREATEBY, with the same amount and the same description rules as the table lookup.
        /// </summary>
        private AcCSMPaymentCode GetDefaultSolvaDexPaymentCode(string orderCodeLowercase, float amount, int? paymentID)
        {
            // Query the payment table for its matching AcPaymentCode with orderCode column
            AcPayment shoopePaymentType = GetSOLVADEXPaymentType();

            string ewalletDesc = GetEWalletDescriptionByOrderCode(orderCodeLowercase, paymentID);

            AcCSMPaymentCode acCSMPaymentCode = new AcCSMPaymentCode(
                shoopePaymentType.AcPaymentCode,
                amount,
                ewalletDesc);

            return acCSMPaymentCode;
        }

        /// <summary>
        /// Loads every AcSolvaDexPayment row and uses the first one whose code equals the
        /// lower-cased order code.
        /// </summary>
        private AcCSMPaymentCode LookUpAcSolvaDexPaymentTable(string orderCode, float amount, int? paymentID)
        {
            // Each call loads the full AcSolvaDexPayment table and filters it in memory, so one
            // request reads the table once per parsed order_total entry.
            AcSolvaDexPaymentRepo s2gpay_repo = new AcSolvaDexPaymentRepo(this._db);

            // Only the order code side is lower-cased, so table codes must be stored in lower case
            // to match.
            var co = from pay in s2gpay_repo.GetAllAcSolvaDexPayment()
                     where pay.SolvaDexPaymentCode == orderCode.ToLower()
                     select pay;

            AcSolvaDexPayment ret = co.FirstOrDefault();

            AcCSMPaymentCode acCSMPaymentCode = null;
            if (ret != null)
            {
                string ewalletDesc = GetEWalletDescriptionByOrderCode(orderCode, paymentID);
                acCSMPaymentCode = new AcCSMPaymentCode(
                    ret.AcPaymentCode,
                    amount,
                    ewalletDesc);
            }
            return acCSMPaymentCode;
        }

        /// <summary>
        /// Only total, vouchercode, incard_point and incard_credit get a description; sub_total,
        /// sst, rounding, shipping, shippingdiscount and any other code give null.
        /// </summary>
        private string GetEWalletDescriptionByOrderCode(String orderCode, int? paymentID)
        {
            string ewalletDesc = null;
            switch (orderCode.ToLower())
            {
                case ORDERTOTAL_TOTAL_CODE:
                    ewalletDesc = GetPaymentIDDescription(paymentID);
                    break;
                case ORDERTOTAL_VOUCHER_CODE:
                    ewalletDesc = "CASHREBATE";
                    break;
                case "incard_point":
                    ewalletDesc = "INCARD PTS";
                    break;
                case "incard_credit":
                    ewalletDesc = "INCARD PRE"; // stands for prepaid
                    break;
            }
            return ewalletDesc;
        }

        /// <summary>
        /// A missing payment ID becomes "0"; otherwise it becomes its digits, e.g. 15 gives "15".
        /// </summary>
        private string GetPaymentIDDescription(int? paymentID)
        {
            if (!paymentID.HasValue)
            {
                return "0";
            }
            else
            {
                return paymentID.ToString();
            }
        }

        /// <summary>
        /// Picks vouchercode entries by code alone, so unlike ExtractOrderTotal it also keeps
        /// entries whose Amount does not parse. Returns null, not an empty array, when none match,
        /// which leaves VoucherList null.
        /// </summary>
        private AcCSMPaymentVoucher[] convertOrderMasterDetail_AcCSMPaymentVoucher(
            Order_Total[] order_Totals)
        {

            Order_Total[] order_totals_array = order_Totals.Where(o => o.Code.ToLower() == ORDERTOTAL_VOUCHER_CODE)
                .ToArray();
            if (order_totals_array.Count() < 1)
            {
                return null;
            }

            List<AcCSMPaymentVoucher> acCSM_Payment_vouchers_list = new List<AcCSMPaymentVoucher>();
            foreach (Order_Total ototal in order_totals_array)
            {
                AcCSMPaymentVoucher voucher = new
                    AcCSMPaymentVoucher(ototal);
                acCSM_Payment_vouchers_list.Add(voucher);
            }
            return acCSM_Payment_vouchers_list.ToArray();
        }

        /// <summary>
        /// Numbers lines in output order: each product takes the next ItemNo and uses it as
        /// PositionNo, and each of its modifiers takes the following ItemNo but keeps the product's
        /// PositionNo. E.g. product A with two modifiers, then product B, gives ItemNo 1, 2, 3, 4
        /// with PositionNo 1, 1, 1, 4.
        /// </summary>
        private ROCreateCashSaleDetail[] convertOrder_Product_ROCreateCashSaleDetail(
            Order_Master orderMaster,
            Order_Product[] order_Products)
        {
            List<ROCreateCashSaleDetail> cashSaleDetailsList = new List<ROCreateCashSaleDetail>();

            string createBy = ORDER_CREATEBY;
            // Captured once so every product line shares the same CreateDate.
            SqlDateTime createDate = (SqlDateTime)DateTime.Now;

            int itemNo = 1;
            for (int i = 0; i < order_Products.Length; i++)
            {
                var ordProduct = order_Products[i];
                ROCreateCashSaleDetail detail = new ROCreateCashSaleDetail();

                detail.HoldBillNo = String.Empty;

                detail.ItemNo = itemNo;
                detail.PositionNo = itemNo;
                int parentPossitionNo = itemNo;
                itemNo++;

                detail.CreateBy = createBy;
                detail.CreateDate = createDate;
                detail.BarCode = ordProduct.BarCode;
                detail.Description = ordProduct.Description;
                detail.Qty = ordProduct.Qty;
                detail.Price = ordProduct.Price;
                detail.ItemAmount = ordProduct.ItemAmount;
                detail.Discount = ordProduct.Discount;
                detail.DiscountWGST = ordProduct.Discount;

                detail.ItemTotal = ordProduct.ItemTotal;
                detail.ItemTotalWGST = ordProduct.ItemTotalWGST;
                // Derives the tax ratio from the line totals and applies it to the unit price,
                // e.g. ItemTotal 100 and ItemTotalWGST 106 give 1.06, so Price 50 gives PriceWGST
                // 53. A zero ItemTotal gives ratio 0, which avoids a float division yielding NaN
                // or infinity.
                float withGSTRate = (ordProduct.ItemTotal == 0) ? 0 :  ((ordProduct.ItemTotalWGST / ordProduct.ItemTotal));
                float priceWGST = ordProduct.Price * withGSTRate;
                detail.PriceWGST = priceWGST;
                detail.SetIsModifier(false);

                // add cashsale detail into details list
                cashSaleDetailsList.Add(detail);

                // handle product modifier if exist
                var modifiers = ordProduct.Product_Modifier;
                // Null and empty modifier arrays are both skipped.
                if (modifiers != null && modifiers.Length > 0)
                {
                    foreach (var modifier in modifiers)
                    {
                        // itemNo already points past the parent line, so each modifier takes the
                        // next number and the counter advances after it.
                        ROCreateCashSaleDetail modifierDetail =
                            convertOrder_Product_HandleProductModifier(modifier, itemNo,
                                createBy, createDate, ordProduct.BarCode, parentPossitionNo);
                        itemNo++;
                        cashSaleDetailsList.Add(modifierDetail);
                    }
                }
            }

            return cashSaleDetailsList.ToArray();
        }

        /// <summary>
        /// A modifier is internal when StockModifierRepo finds its barcode. Otherwise it is
        /// external and stays only as a zero-value descriptive line tied to the parent's stock and
        /// printer. Internal modifiers keep their own figures, e.g. price 2.5, quantity 3 and
        /// discount 1 give ItemTotal 6.5.
        /// </summary>
        private ROCreateCashSaleDetail convertOrder_Product_HandleProductModifier(
            Order_Product.ProductModifier modifier,
            int itemNo,
            String createBy,
            SqlDateTime createDate,
            string parentBarcode, // used as a substitute barcode (due to external modifier cannot be found in stockModifier table)
            int parentPositionNo)
        {
            // extract from modifier
            string modifierName = modifier.Name;
            float modifierPrice = modifier.Price;
            float totalDiscount = modifier.Discount;
            int modifierQuantity = modifier.Quantity;
            float totalPriceForQuantity = (modifierPrice * modifierQuantity) - totalDiscount;

            bool isInternalModifier = false;
            string modifierBarcode = modifier.Barcode;

            StockModifierRepo stkModRepo = new StockModifierRepo(_db);
            AcModifier stMdf = stkModRepo.GetAcModifierByBarcode(modifierBarcode);
            if (stMdf != null)
            {
                isInternalModifier = true;
            }
            if (!isInternalModifier)
            {
                modifierBarcode = null; // the main product barcode is used to retrieve its details (stockID)
                modifierQuantity = 0; // disable quantity, make it not count
                totalPriceForQuantity = 0; // disable price, make it not count
                modifierPrice = 0; // disable price, make it not count
                totalDiscount = 0; // disable discount, make it not count
            }

            ROCreateCashSaleDetailModifier cashSaleDetailModifier =
                new ROCreateCashSaleDetailModifier();
            cashSaleDetailModifier.ItemNo = itemNo;
            cashSaleDetailModifier.PositionNo = parentPositionNo;
            cashSaleDetailModifier.BarCode = modifierBarcode;
            cashSaleDetailModifier.CreateBy = createBy;
            // Modifier lines are stamped with today's date at midnight, not with the createDate
            // argument that the product lines use.
            cashSaleDetailModifier.CreateDate = (SqlDateTime)DateTime.Now.Date;
            cashSaleDetailModifier.BarCode = modifierBarcode;
            // if the modifier do not belong to the external Parent product (MainProduct) then add "*" as identifier to Ext. Parent product
            string modifierNameExt = ((isInternalModifier) ? " *" + modifierName : " **" + modifierName);
            cashSaleDetailModifier.Description = modifierNameExt;
            cashSaleDetailModifier.Qty = 0;
            cashSaleDetailModifier.PriceWGST = modifierPrice;
            cashSaleDetailModifier.ItemAmount = modifierQuantity;

            cashSaleDetailModifier.DiscountWGST = totalDiscount;
            cashSaleDetailModifier.ItemTotal = totalPriceForQuantity;
            cashSaleDetailModifier.ItemTotalWGST = totalPriceForQuantity;
            cashSaleDetailModifier.SetIsModifier(true);
            if (isInternalModifier)
            {
                // An unknown barcode gives an empty StockID rather than null.
                cashSaleDetailModifier.StockID = GetStockIDByBarcode(cashSaleDetailModifier.BarCode);
                cashSaleDetailModifier.UomQty = modifierQuantity;
                // Qty starts at 0 above and only internal modifiers get their real quantity here.
                cashSaleDetailModifier.Qty = (float)modifierQuantity;
                cashSaleDetailModifier.RecNo = itemNo.ToString();
                // Reads SysSetting's SolvaDexTerminal, falling back to the first terminal setting
                // when that value is blank.
                cashSaleDetailModifier.OrderTerminal = GetOrderTerminalFromDB();
                cashSaleDetailModifier.TaxPerc = "0";
                cashSaleDetailModifier.IsDiscPrice = "N";
                cashSaleDetailModifier.sIsGSTCom = "N";
                cashSaleDetailModifier.Printer = GetPrinterValueByBarcode(modifierBarcode);
            }
            else
            {
                // External modifiers borrow the parent's stock ID and printer. When the parent has
                // no category, the printer defaults to "0".
                cashSaleDetailModifier.StockID = GetStockIDByBarcode(parentBarcode);
                cashSaleDetailModifier.UomQty = 0;
                cashSaleDetailModifier.Qty = (float)0;
                cashSaleDetailModifier.RecNo = "";
                cashSaleDetailModifier.OrderTerminal = null;
                cashSaleDetailModifier.TaxPerc = null;
                cashSaleDetailModifier.IsDiscPrice = null;
                cashSaleDetailModifier.sIsGSTCom = null;
                string printerMdf = GetPrinterValueByBarcode(parentBarcode);
                if (printerMdf == null)
                {
                    cashSaleDetailModifier.Printer = "0";
                }
                else
                {
                    cashSaleDetailModifier.Printer = printerMdf;
                }
            }
            

            return cashSaleDetailModifier;
        }

        /// <summary>
        /// Returns the category's Printer1 as text, or null when no AcCAT row matches the barcode.
        /// Internal modifiers keep that null, while external ones replace it with "0".
        /// </summary>
        private string GetPrinterValueByBarcode(string barcode)
        {
            AcCATRepo repoCAT = new AcCATRepo(this._db);

            AcCAT cat = repoCAT.GetAcCATByAcStkAllBarcode(barcode);
            string printer1 = null;
            if (cat != null)
            {
                printer1 = cat.Printer1.ToString();
            }
            return printer1;
        }

        /// <summary>
        /// Appends one line for the shipping stock item, numbered after every existing line
        /// including modifiers, e.g. four existing lines make the shipping ItemNo and PositionNo 5.
        /// The discount is made positive, so a fee of 10 and a shippingdiscount of -2 give
        /// ItemTotal 8.
        /// </summary>
        private ROCreateCashSaleMasterDetail AddShippingFeeIntoCashSaleDetail
            (float shippingFeeAmount, Order_Master orderMaster, 
            ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
        {
            // SelfPickUp should not have shipping cost
            if (rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder.DeliveryType.ToUpper() == "SelfPickUp".ToUpper()) {
                return rOCreateCashSaleMasterDetail;
            }

            // retDetail is the same object as the argument, so the array replaced below also
            // changes the caller's object.
            ROCreateCashSaleMasterDetail retDetail = rOCreateCashSaleMasterDetail;
            // Add shipping as an item for a CashSaleDetail
            ROCreateCashSaleDetail[] cashSaleDetailArray = retDetail.rOCreateCashSaleDetail;
            List<ROCreateCashSaleDetail> cashSaleDetailList = cashSaleDetailArray.ToList();

            int itemNo = cashSaleDetailList.Count + 1;

            float dblShippingFee = shippingFeeAmount;

            // An empty barcode comes back when the stock row named in SysSetting is missing, and
            // the line is still added.
            string shippingBarcode = GetShippingBarcode();
            string shippingDescription = "Shipping Fee";

            ROCreateCashSaleDetail shippingDetail = new ROCreateCashSaleDetail();
            shippingDetail.ItemNo = itemNo;
            shippingDetail.PositionNo = itemNo;
            string createBy = ORDER_CREATEBY;
            shippingDetail.CreateBy = createBy;
            SqlDateTime createDate = (SqlDateTime)DateTime.Now.Date;
            shippingDetail.CreateDate = createDate;
            shippingDetail.BarCode = shippingBarcode;
            shippingDetail.Description = shippingDescription;
            shippingDetail.Qty = 1;
            shippingDetail.Price = dblShippingFee;
            shippingDetail.PriceWGST = dblShippingFee;

            shippingDetail.ItemAmount = dblShippingFee;

            float shippingDiscount = retDetail.rOCreateSolvaDexOrder.ShippingDiscount;
            shippingDiscount = Math.Abs(shippingDiscount);
            shippingDetail.Discount = shippingDiscount;
            shippingDetail.DiscountWGST = shippingDiscount;

            float shippingTotal = dblShippingFee - shippingDiscount;
            shippingDetail.ItemTotal = shippingTotal;
            shippingDetail.ItemTotalWGST = shippingTotal;

            // add the new item cash sale detail into detail list
            cashSaleDetailList.Add(shippingDetail);
            cashSaleDetailArray = cashSaleDetailList.ToArray();
            rOCreateCashSaleMasterDetail.rOCreateCashSaleDetail = cashSaleDetailArray;

            return retDetail;
        }

        /// <summary>
        /// Amount is the sum of every line's ItemTotal, while GSTAmount, NetAmount and FinalAmount
        /// all take the sum of ItemTotalWGST, e.g. lines of 20 and 8 give Amount 28. RoundCent
        /// keeps the signed rounding value. The master record is changed in place.
        /// </summary>
        private ROCreateCashSaleMasterDetail SetOrderAmountInMasterRecord(
            ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
        {
            ROCreateCashSaleMasterDetail retDetail = rOCreateCashSaleMasterDetail;
            ROCreateCashSaleM masterRecord = retDetail.rOCreateCashSaleM;
            ROCreateCashSaleDetail[] cashSaleDetailArray = 
                retDetail.rOCreateCashSaleDetail;
            ROCreateSolvaDexOrder orderTotal = retDetail.rOCreateSolvaDexOrder;

            // sum the total amount from all CashSale Detail items
            float cashSaleItemsTotalAmount = 0;
            float cashSaleItemsTotalAmountWGST = 0;
            float cashSaleItemsTotalDiscount = 0;
            foreach (ROCreateCashSaleDetail detail in cashSaleDetailArray)
            {
                cashSaleItemsTotalAmount += detail.ItemTotal;
                cashSaleItemsTotalAmountWGST += detail.ItemTotalWGST;
                cashSaleItemsTotalDiscount += detail.Discount;

            }
            float totalAmount = orderTotal.Total;
            masterRecord.Amount = cashSaleItemsTotalAmount;
            masterRecord.GSTAmount = cashSaleItemsTotalAmountWGST;
            masterRecord.NetAmount = cashSaleItemsTotalAmountWGST;
            masterRecord.FinalAmount = cashSaleItemsTotalAmountWGST;
            masterRecord.RoundCent = orderTotal.Rounding;

            masterRecord = SetInCardPointAmount(masterRecord, orderTotal);

            retDetail.rOCreateCashSaleM = masterRecord;

            return retDetail;

        }

        /// <summary>
        /// Reads the shipping stock ID and UOM from the first SysSetting row and returns that
        /// stock's barcode.
        /// </summary>
        private string GetShippingBarcode()
        {
            SysSettingRepo repoSysSetting = new SysSettingRepo(_db);
            SysSetting sysSettings = repoSysSetting.GetFirstSysSetting();

            string stockidShipping = sysSettings.AcStockIDShipping;
            string stockIDUOMShipping = sysSettings.AcStockUOMIDShipping;

            StockRepo repo = new StockRepo(_db);
            AcStkAll stkShippingFee = repo.GetStockByStockIDByOUM(stockidShipping, stockIDUOMShipping);
            if(stkShippingFee == null)
            {
                return string.Empty;
            }
            else
            {
                return stkShippingFee.BarCode;
            }            
        }

        /// <summary>
        /// Missing stock yields an empty string, which callers store directly as the StockID.
        /// </summary>
        private string GetStockIDByBarcode(String barcode)
        {
            StockRepo repo = new StockRepo(this._db);
            AcStkAll acStkAll = repo.GetStockByBarcode(barcode);

            if (acStkAll == null)
            {
                return String.Empty;
            }
            return acStkAll.Code;
        }

        /// <summary>
        /// An InvalidOperationException from reading the first SysSetting row is replaced by a new
        /// one with an added message. Only the inner message text is kept, not the inner exception
        /// object.
        /// </summary>
        private string GetSolvaDexVendor()
        {
            SysSettingRepo repo = new SysSettingRepo(this._db);
            string code = "";
            try
            {
                code = repo.GetFirstSysSetting().SolvaDexVendor;
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException("Failed to get SolvaDexVendor, 'sysSetting' database table do not contain any record. " +
                    "Inner message: " + e.Message);
            }

            return code;
        }

        private string GetOrderTerminalFromDB()
        {
            string orderTerminal = String.Empty;

            orderTerminal = GetOrderTerminalFromSysSetting();
            // A whitespace-only SolvaDexTerminal counts as blank and triggers the fallback.
            if (String.IsNullOrWhiteSpace(orderTerminal))
            {
                orderTerminal = GetOrderTerminalFromSysTerminalSetting();
            }
            return orderTerminal;
        }

        private string GetOrderTerminalFromSysSetting()
        {
            SysSettingRepo repo = new SysSettingRepo(this._db);
            string code = "";
            try
            {
                code = repo.GetFirstSysSetting().SolvaDexTerminal;
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException("Failed to get SysSetting, 'sysSetting' database table do not contain any record. " +
                    "Inner message: " + e.Message);
            }
            return code;
        }

        /// <summary>
        /// Takes the Terminal of the first SysTerminalSetting row returned by GetFirst.
        /// </summary>
        private string GetOrderTerminalFromSysTerminalSetting()
        {
            SysTerminalSettingRepo repo = new SysTerminalSettingRepo(this._db);
            string code = "";
            try
            {
                code = repo.GetFirst().Terminal;
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException("Failed to get orderTerminal, 'sysSetting' database table do not contain any record. " +
                    "Inner message: " + e.Message);
            }
            return code;
        }

        /// <summary>
        /// Throws when no AcPayment row has the payment type SOLVADEX, because there is then
        /// nothing to fall back to.
        /// </summary>
        private AcPayment GetSOLVADEXPaymentType()
        {
            // Verify if ORDER_CREATEBY code exist in AcPayment
            AcPayment payment = GetFirstByAcPaymentByType(ORDER_CREATEBY);
            if (payment == null)
            {
                throw new ArgumentException("Error: " + ORDER_CREATEBY + " Code not exist in AcPayment. " + "No default payment code to fall back.");
            }

            return payment;
        }

        /// <summary>
        /// Returns the first AcPayment whose type matches, or null when there is none; exceptions
        /// from the repository reach the caller.
        /// </summary>
        private AcPayment GetFirstByAcPaymentByType(string PaymentType)
        {
            AcPaymentRepo acPaymentRepo = new AcPaymentRepo(this._db);
            AcPayment payment = null;
            try
            {
                payment = acPaymentRepo.GetByPaymentType(PaymentType).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return payment;
        }



    }
}
