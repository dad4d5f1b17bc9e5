/*
 * Writes one ordered item and its modifiers as detail rows through CreateNewAcCSDRecord. Prices
 * for each row come from AcCSDItemDetailPriceCalculator, using the row's price, discount, quantity
 * and tax code. All rows share one document number and take item numbers from the caller's
 * currentItemNo. Modifier rows point back at their item through PositionNo. Modifier rows are
 * first built in a list; SetModifierGroupInAcCSDModifiers walks the parent stock's chain of
 * modifier groups and stamps a group on matching rows, and only then are the rows inserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.Logging;
using APIServiceModel = ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface
{
    #region FNB Service Interface
    public partial class DirectCashSalesService : Service
    {
        /// <summary>
        /// Writes the row for a main item. ItemNo and PositionNo both take currentItemNo, which
        /// this method reads but does not advance. RecNo carries recNo as text. The row is inserted
        /// before the method returns.
        /// </summary>
        private void HandleOrderDetailItemAndSaveIntoDB(DirectOrderRepo orderRepo,
            string documentNo,
            APIServiceModel.DirectOrderMaster orderMaster,
            APIServiceModel.DirectOrderDetailItem orderDetailItem,
            ref int currentItemNo,
            int recNo)
        {
            // First fetch itemTaxCode before create itemDetail Record
            var itemTaxCode = GetProductTaxCode(orderDetailItem.Barcode);

            var orderDetailCreateParam = new DirectOrderRepo.CreateNewAcCSDRecordParam();
            orderDetailCreateParam.DocumentNo = documentNo;
            orderDetailCreateParam.ItemNo = currentItemNo;
            orderDetailCreateParam.PositionNo = currentItemNo;
            orderDetailCreateParam.RecNo = recNo.ToString();

            // use calculate ...WithDiscount to get Tax excluded price and Total Discount post calculation.
            AcCSDItemDetailPriceCalculator priceCalculator;
            // The item's discount goes in as TotalDiscountBeforeTax, while modifier rows pass
            // TotalDiscountAfterTax into the same calculator.
            priceCalculator = new AcCSDItemDetailPriceCalculator(
                    Db, orderDetailItem.Price, orderDetailItem.TotalDiscountBeforeTax,
                    orderDetailItem.Quantity, itemTaxCode
                );

            // construct parameter for Create Each AcCSD Detail Item
            orderDetailCreateParam.Barcode = orderDetailItem.Barcode;
            orderDetailCreateParam.TableNo = orderMaster.TableNo;
            orderDetailCreateParam.Description = orderDetailItem.Description;
            orderDetailCreateParam.Price = orderDetailItem.Price;
            orderDetailCreateParam.PriceWithTax = priceCalculator.PriceWithTax;
            orderDetailCreateParam.TotalPriceWithoutTax = priceCalculator.itemTotalWithoutDiscount;
            orderDetailCreateParam.ItemTotal = priceCalculator.ItemTotal;
            orderDetailCreateParam.ItemTotalWithTax = priceCalculator.ItemTotalWithTax;
            orderDetailCreateParam.Discount = priceCalculator.Discount;
            orderDetailCreateParam.TotalDiscountBeforeTax = priceCalculator.TotalDiscountBeforeTax;
            orderDetailCreateParam.TotalDiscountAfterTax = priceCalculator.TotalDiscountAfterTax;
            orderDetailCreateParam.TaxAmount = priceCalculator.TaxAmount;
            orderDetailCreateParam.Quantity = priceCalculator.Quantity;
            orderDetailCreateParam.TaxCode = itemTaxCode;
            orderDetailCreateParam.CreateDate = orderMaster.OrderDateTime;
            // "N" marks a main item row; modifier rows are written with "Y".
            orderDetailCreateParam.IsModifier = "N";

            orderDetailCreateParam.AcDocumentChannelID = orderMaster.VendorChannel;

            var serviceTypeAdapter = new APIServiceModel.FNBServiceTypeAdapter();
            // Type is the text form of the item's FNB service type; modifier rows copy their
            // parent item's type as well.
            orderDetailCreateParam.Type = serviceTypeAdapter.GetServiceTypeString(orderDetailItem.FNBServiceType);

            orderRepo.CreateNewAcCSDRecord(orderDetailCreateParam);

            // function No returns here because we have more data to process here e.g. orderDetail & orderDetail.modifier
            // we only return these in the HTTP Router handling
        }

        /// <summary>
        /// Writes one row per entry in orderDetailItem.ItemModifier. Each row takes the counter as
        /// its ItemNo, then advances it through the ref parameter. With currentItemNo at 5 and two
        /// modifiers, the rows get 5 and 6 and the caller sees 7. PositionNo is parentItemNo on
        /// every row, and an empty modifier list inserts nothing.
        /// </summary>
        private void HandleDetailModifierItemAndSaveIntoDB(
            DirectOrderRepo orderRepo,
            string documentNo,
            APIServiceModel.DirectOrderMaster orderMaster,
            APIServiceModel.DirectOrderDetailItem orderDetailItem,
            ref int currentItemNo,
            int parentItemNo)
        {
            var stockBarCode = orderDetailItem.Barcode;
            var stockRepo = new StockRepo(Db);
            var stock = stockRepo.GetStockByBarcode(stockBarCode);
            // If no stock row has the parent's barcode, non-stock modifiers get an empty StockID.
            var parentStockID = stock != null ? stock.Code : string.Empty;

            // Rows are held back here so their modifier groups can be set before any of them is
            // inserted.
            var orderDetailModifierList = new List<DirectOrderRepo.CreateNewAcCSDRecordParam>();

            // Create Modifier Items.
            foreach (APIServiceModel.DirectOrderItemModifier modifierItem in orderDetailItem.ItemModifier)
            {
                var modifierCreateParam = new DirectOrderRepo.CreateNewAcCSDRecordParam();
                modifierCreateParam.DocumentNo = documentNo;
                modifierCreateParam.ItemNo = currentItemNo;
                modifierCreateParam.PositionNo = parentItemNo;
                modifierCreateParam.RecNo = string.Empty; // set as default "", static empty value for browser to display properly
                currentItemNo++;

                // Check IsStk. if "Y", use barcode; else use description
                bool isModifierBarCodeInStock = false; // false is default for isStk
                var stockModifierRepo = new StockModifierRepo(Db);
                var modifierBarCode = modifierItem.Barcode;
                var modifier = stockModifierRepo.GetAcModifierByBarcode(modifierBarCode);

                if (modifier != null)
                {
                    // A modifier counts as a stock item only when IsStk is exactly "Y". An unknown
                    // barcode or any other value makes it a non-stock modifier.
                    isModifierBarCodeInStock = (modifier.IsStk == "Y");
                }

                // A non-stock modifier is recorded under the parent's stock code with no barcode
                // or UOM. The null barcode is also what lets SetModifierGroupInAcCSDModifiers
                // match it by description.
                if (!isModifierBarCodeInStock)
                {
                    // parameter IsUseAPIStockID set to Y and Stock ID Set to Parent Stock id
                    modifierCreateParam.IsUseAPIStockID = "Y";
                    modifierCreateParam.StockID = parentStockID;
                    modifierCreateParam.UOM = null;
                    modifierCreateParam.Barcode = null;
                }
                else
                {
                    // parameter IsUseAPIStockID set to N, bring along barcode.
                    modifierCreateParam.IsUseAPIStockID = "N";
                    modifierCreateParam.Barcode = modifierBarCode;
                }

                modifierCreateParam.TableNo = orderMaster.TableNo;
                var modifierName = modifierItem.Name;
                // The prefix tells stock rows (" *") from non-stock rows (" **"), e.g. " **Extra
                // Cheese". SetModifierGroupInAcCSDModifiers strips these characters again before
                // comparing names.
                modifierCreateParam.Description = isModifierBarCodeInStock ? " *" + modifierName : " **" + modifierName;

                // get productTaxCode for calculation
                var productTaxCode = string.Empty;
                // Non-stock modifiers keep an empty tax code, and the calculator receives that
                // empty code.
                if (isModifierBarCodeInStock)
                {
                    productTaxCode = GetProductTaxCode(modifierItem.Barcode);
                }

                // calculate Price with Tax
                AcCSDItemDetailPriceCalculator priceCalculator;
                priceCalculator = new AcCSDItemDetailPriceCalculator(
                    Db, modifierItem.Price, modifierItem.TotalDiscountAfterTax,
                    modifierItem.Quantity, productTaxCode
                );
                modifierCreateParam.Price = modifierItem.Price;

                modifierCreateParam.PriceWithTax = priceCalculator.PriceWithTax;
                modifierCreateParam.TotalPriceWithoutTax = priceCalculator.itemTotalWithoutDiscount;
                modifierCreateParam.ItemTotal = priceCalculator.ItemTotal;
                modifierCreateParam.ItemTotalWithTax = priceCalculator.ItemTotalWithTax;
                modifierCreateParam.Discount = priceCalculator.Discount;
                modifierCreateParam.TotalDiscountBeforeTax = priceCalculator.TotalDiscountBeforeTax;
                modifierCreateParam.TotalDiscountAfterTax = priceCalculator.TotalDiscountAfterTax;
                modifierCreateParam.TaxAmount = priceCalculator.TaxAmount;
                // Price and totals still come from the calculator for non-stock modifiers; only
                // the quantity is forced to zero.
                modifierCreateParam.Quantity = isModifierBarCodeInStock ? priceCalculator.Quantity : 0; // for modifier not in stock qty is 0
                modifierCreateParam.TaxCode = productTaxCode;
                modifierCreateParam.CreateDate = orderMaster.OrderDateTime;
                modifierCreateParam.IsModifier = "Y";

                modifierCreateParam.AcDocumentChannelID = orderMaster.VendorChannel;

                var serviceTypeAdapter = new APIServiceModel.FNBServiceTypeAdapter();
                modifierCreateParam.Type = serviceTypeAdapter.GetServiceTypeString(orderDetailItem.FNBServiceType);

                orderDetailModifierList.Add(modifierCreateParam);
            }
            // Must run before the insert loop below, because it writes ModifierGroup into these
            // same param objects; inserting first would store the rows without a group.
            SetModifierGroupInAcCSDModifiers(stockBarCode, orderDetailModifierList);

            // Insert Details after setting modifier group on its respective items.
            foreach (var param in orderDetailModifierList)
            {
                // Rows are inserted in the order the modifiers arrived, each carrying whatever
                // group was set above.
                orderRepo.CreateNewAcCSDRecord(param);
            }
        }

        /// <summary>
        /// Follows the parent stock's modifier groups page by page, starting at its first group and
        /// moving on through each page's NextModifierGroup. On each page, the first row in list
        /// order that matches any modifier of that page gets the page's group, unless it already
        /// has one. The walk stops when a page has no modifiers, no row matches, or there is no
        /// next page.
        /// </summary>
        private void SetModifierGroupInAcCSDModifiers(
            string parentBarCode,
            List<DirectOrderRepo.CreateNewAcCSDRecordParam> AcCSDRecordParamList
        )
        {
            var modifierRepo = new StockModifierRepo(Db);
            var firstModifierGroupRecord = modifierRepo.GetFirstModifierGroup(parentBarCode);
            if (firstModifierGroupRecord == null) {
                // With no first group for the parent barcode, no row gets a group and rows are
                // inserted with the ModifierGroup they already had.
                return;
            }
            string nextModifierGroup = firstModifierGroupRecord.FirstModifierGroup;
            // Stays false until a page finds a next page. A break on a later page leaves it at the
            // previous page's value, which the final step reads.
            bool hasNextPage = false;
            // for each item in orderDetailModifierList, we need find their position modifier in the ac_stk_modifier list
            // 1) get all the child modifiers from ac_modifier using actStkId=parentBarCode
            do
            {
                // obtain all modifiers for the current group
                var modifiersInGroup = modifierRepo.GetAcModifierByModifierGroup(nextModifierGroup);
                // get out from loop if no record
                if (modifiersInGroup.Length < 1)
                {
                    break;
                }
                // Assume only 1 "AcCSDRecordParams" will match the query in modifiersInGroup.
                // thus we can break after a match has been made.
                // "next" is a List<CreateNewAcCSDRecordParam> AcCSDRecordParamList
                // "matchCSDRecord" is a CreateNewAcCSDRecordParam
                DirectOrderRepo.CreateNewAcCSDRecordParam matchCSDRecord = null;
                // "current" is a AcModifier[] modifiersInGroup
                // "matchModifier" is a AcModifier
                AcModifier matchModifier = null;
                bool nextMatchFound = false;
                foreach (var next in AcCSDRecordParamList)
                {
                    foreach (var current in modifiersInGroup)
                    {
                        // case1: AcRefKt is populated, match with barCode
                        if (next.Barcode == current.Barcode)
                        {
                            matchCSDRecord = next;
                            matchModifier = current;
                            nextMatchFound = true;
                            break;
                        }
                        // case2: AcRefKt is null, match with description
                        else
                        {
                            var isBarCodeEmpty = String.IsNullOrWhiteSpace(next.Barcode);
                            // Compares without case after stripping leading spaces and asterisks
                            // from the row's description. For example, " **extra cheese" becomes
                            // "EXTRA CHEESE", which is found inside a modifier named "Add Extra
                            // Cheese". Only rows without a barcode can match this way.
                            var isModifierFoundOnList = current.Modifier.ToUpper().Contains(next.Description.TrimStart(' ', '*').ToUpper());
                            if (isBarCodeEmpty && isModifierFoundOnList)
                            {
                                matchCSDRecord = next;
                                matchModifier = current;
                                nextMatchFound = true;
                                break;
                            }
                        }
                    }
                    // Only the first matching pair is kept, so at most one row is given a group
                    // per page.
                    if (nextMatchFound) break;
                }

                //1. select 1st matching row from tbl_orderdetail
                //2. get the matching row's parentId from tbl_AcModifier
                if (!nextMatchFound) break;
                // A row that already has a group keeps it, so the earliest page that matches a row
                // decides its group.
                if (string.IsNullOrWhiteSpace(matchCSDRecord.ModifierGroup))
                {
                    matchCSDRecord.ModifierGroup = matchModifier.ModifierGroup;
                }
      
                var acModifierItem = modifierRepo.GetAcModifierItemByModifierGroup(parentBarCode, nextModifierGroup);
                var nextPageCode = acModifierItem.NextModifierGroup;
                // A blank NextModifierGroup ends the chain, and nextModifierGroup then still names
                // the last page read.
                hasNextPage = !String.IsNullOrWhiteSpace(nextPageCode);
                if (hasNextPage)
                {
                    nextModifierGroup = nextPageCode;
                }
            } while (hasNextPage);

            // Set modifier group to the last item in CSDRecordParams 
            if (!hasNextPage && !String.IsNullOrWhiteSpace(nextModifierGroup))
            {
                // Runs when the chain ended on a blank next page or the walk broke on its first
                // page. A break on a later page leaves hasNextPage true and skips this step. Only
                // the last row in the list gets the group held in nextModifierGroup, and only if
                // it has none. An empty list changes nothing.
                int count = 0;
                var size = AcCSDRecordParamList.Count;
                foreach (DirectOrderRepo.CreateNewAcCSDRecordParam param in AcCSDRecordParamList)
                {
                    count++;
                    if (count == size && String.IsNullOrWhiteSpace(param.ModifierGroup))
                    {
                        param.ModifierGroup = nextModifierGroup;
                    }
                }
            }
        }
    }
    #endregion FNB Service Interface
}
