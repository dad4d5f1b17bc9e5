/*
 * Converts an incoming Grab food order into storage records: one order header, numbered item rows,
 * modifier rows for each item, and campaign rows. Money arrives in minor units, and the money
 * fields pass through GrabMinorUnitToDecimal with the order's currency exponent, so header, item,
 * modifier and campaign amounts share one scale. The header constructor also moves times to local
 * time, clamps its nullable times into the SqlDateTime range, turns booleans into Y/N strings and
 * fills the audit fields. The factories take a header id, and for modifiers an item id, from the
 * caller, since the header constructor leaves its own id empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack_SelfHost.ServiceModel.Helper;

namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
	/// <summary>
	/// Storage record for one campaign applied to a Grab order, tied to the header through
	/// AcGrabFoodOrderMId.
	/// </summary>
	public class AcGrabFoodOrderCampaign : IDbGrabFoodOrderCampaign
	{
		public string AcGrabFoodOrderMId { get; set; }
		public string AcGrabFoodOrderCampaignId { get; set; }
		public string CampaignName { get; set; }
		public string CampaignLevel { get; set; }
		public string CampaignType { get; set; }
		public int UsageCount { get; set; }
		/// <summary>
		/// Copied from the request's integer ratio without minor-unit scaling, unlike
		/// DeductedAmount and FreeItemprice.
		/// </summary>
		public float MexFundedRatio { get; set; }
		public float DeductedAmount { get; set; }
		public string DeductedPart { get; set; }
		/// <summary>
		/// Comma-joined applied item ids; ids A1 and B2 are stored as "A1,B2".
		/// </summary>
		public string AppliedItemIDsArray { get; set; }
		public string FreeItemid { get; set; }
		public string FreeItemname { get; set; }
		public int FreeItemquantity { get; set; }
		public float FreeItemprice { get; set; }

		public AcGrabFoodOrderCampaign()
		{

		}

		/// <summary>
		/// exponentValue is the order's currency exponent and scales DeductedAmount and the free
		/// item price.
		/// </summary>
		public AcGrabFoodOrderCampaign(string GrabFoodOrderMId, POSGrabSubmitOrderPOSReceiveRequest.Campaign campaignRequest, int exponentValue)
		{
			this.AcGrabFoodOrderMId = GrabFoodOrderMId;
			this.AcGrabFoodOrderCampaignId = campaignRequest.id;

			this.MexFundedRatio = campaignRequest.mexFundedRatio;
			this.UsageCount = campaignRequest.usageCount;
			// appliedItemIDs must not be null, since string.Join throws on a null array; an empty
			// array gives an empty string.
			this.AppliedItemIDsArray = string.Join(",", campaignRequest.appliedItemIDs);
			this.CampaignLevel = campaignRequest.level;
			this.CampaignName = campaignRequest.name;

			this.CampaignType = campaignRequest.type;
			// A deduction of 500 minor units with exponent 2 is stored as 5.
			this.DeductedAmount = campaignRequest.deductedAmount.GrabMinorUnitToDecimal(exponentValue);
			this.DeductedPart = campaignRequest.deductedPart;

			// The free item is optional; without it the four FreeItem fields keep their defaults
			// of null and 0.
			if (campaignRequest.freeItem != null)
			{
				var freeItem = campaignRequest.freeItem;
				this.FreeItemid = freeItem.id;
				this.FreeItemname = freeItem.name;
				this.FreeItemprice = freeItem.price.GrabMinorUnitToDecimal(exponentValue);
				this.FreeItemquantity = freeItem.quantity;
			}
		}
	}

	public class AcGrabFoodOrderItem : IDbAcGrabFoodOrderItem
	{
		public string AcGrabFoodOrderMId { get; set; }
		public string AcGrabFoodOrderItemId { get; set; }
		public string AcGrabFoodMenuItemId { get; set; }
		public string AcStockID { get; set; }
		public string AcStockUOMID { get; set; }

		/// <summary>
		/// 1-based position of the item within its order, assigned by AcGrabFoodOrderItemFactory.
		/// </summary>
		public int itemNo { get; set; }
		public float Quantity { get; set; }
		public float Price { get; set; } // in decimal format / ringgit
		public float Tax { get; set; } // in decimal format / ringgit
		public string Specifications { get; set; }

		public AcGrabFoodOrderItem()
		{
		}
	}

	public class AcGrabFoodOrderItemFactory
	{
		/// <summary>
		/// items must not be null, as ToList throws on it; an empty array yields an empty result.
		/// Every row gets the given header id, and rows follow the array's order.
		/// </summary>
		public AcGrabFoodOrderItem[] CreateGrabFoodOrderItemArray(string grabFoodOrderMId, IGrabFoodOrderItem[] items, int exponent)
		{
			List<AcGrabFoodOrderItem> grabFoodOrderItemList = new List<AcGrabFoodOrderItem>();
			// Numbering restarts at 1 on each call, so three items become itemNo 1, 2 and 3.
			int itemNo_current = 1;

			items.ToList().ForEach((IGrabFoodOrderItem item) =>
			{
				var orderItem = new AcGrabFoodOrderItem
				{
					AcGrabFoodOrderMId = grabFoodOrderMId,
					AcGrabFoodOrderItemId = item.grabItemID,
					AcGrabFoodMenuItemId = item.id,
					itemNo = itemNo_current,

					Quantity = item.quantity,

					Price = item.price.GrabMinorUnitToDecimal(exponent),

					Tax = item.tax.GrabMinorUnitToDecimal(exponent),

					Specifications = item.specifications,

					AcStockID = item.AcStockID,
					AcStockUOMID = item.AcStockUOMID
				};

				grabFoodOrderItemList.Add(orderItem);

				itemNo_current++;
			});

			return grabFoodOrderItemList.ToArray();
		}
	}

	/// <summary>
	/// Storage record for one modifier of an ordered item, tied to both the header id and the item
	/// id.
	/// </summary>
	public class AcGrabFoodOrderItemModifier : IDbGrabFoodOrderItemModifier
	{
		public string AcGrabFoodOrderMId { get; set; }
		public string AcGrabFoodOrderItemId { get; set; }

		/// <summary>
		/// The modifier id taken from the request becomes the record's primary key for
		/// ServiceStack's data layer.
		/// </summary>
		[PrimaryKey]
		public string AcGrabFoodOrderItemModifierId { get; set; }
		public string AcStockID { get; set; }
		public string AcStockUOMID { get; set; }

		public float Quantity { get; set; }
		public float Price { get; set; } // in decimal format / ringgit
		public float Tax { get; set; } // in decimal format / ringgit

		public AcGrabFoodOrderItemModifier()
		{

		}
	}

	public class AcGrabFoodOrderItemModifierFactory
	{
		/// <summary>
		/// Every row receives the same header and item ids passed in, so modifiers are mapped one
		/// item at a time; unlike items they get no sequence number, and a null array throws in
		/// ToList.
		/// </summary>
		public AcGrabFoodOrderItemModifier[] CreateGrabFoodOrderItemModifierArray(string grabFoodOrderMId, string grabFoodOrderItemId, IGrabFoodOrderItemModifier[] items, int exponent)
		{
			List<AcGrabFoodOrderItemModifier> grabFoodOrderItemModifierList = new List<AcGrabFoodOrderItemModifier>();

			items.ToList().ForEach((IGrabFoodOrderItemModifier modifier) =>
			{
				var orderModifier = new AcGrabFoodOrderItemModifier
				{
					AcGrabFoodOrderMId = grabFoodOrderMId,
					AcGrabFoodOrderItemId = grabFoodOrderItemId,
					AcGrabFoodOrderItemModifierId = modifier.id,
					AcStockID = modifier.AcStockID,
					AcStockUOMID = modifier.AcStockUOMID,
					Quantity = modifier.quantity,
					Price = modifier.price.GrabMinorUnitToDecimal(exponent),
					Tax = modifier.tax.GrabMinorUnitToDecimal(exponent)

				};

				grabFoodOrderItemModifierList.Add(orderModifier);
			});

			return grabFoodOrderItemModifierList.ToArray();
		}
	}

	/// <summary>
	/// Storage record for the order header: Grab identifiers, times, currency, scaled totals,
	/// dine-in and delivery details, readiness estimates and audit fields.
	/// </summary>
	public class AcGrabFoodOrderM : IDbGrabFoodOrder
	{
		public string AcGrabFoodOrderMId { get; set; }
		public string OrderId { get; set; }
		public string ShortOrderNumber { get; set; }
		public string MerchantID { get; set; }
		public string PartnerMerchantID { get; set; }
		public string PaymentType { get; set; }
		public string Cutlery { get; set; } // Y for true, N for false
		public DateTime OrderTime { get; set; }
		public DateTime SubmitTime { get; set; }

		/// <summary>
		/// Each nullable time property below routes its setter through SetSqlDateTime, so a value
		/// set through the property lies within SqlDateTime's range, while null stays null.
		/// </summary>
		private DateTime? _CompleteTime;
		public DateTime? CompleteTime
		{
			get
			{
				return this._CompleteTime;
			}
			set
			{
				this._CompleteTime = CommonConstantValues.SetSqlDateTime(value);
			}
		}

		public DateTime? _ScheduledTime;
		public DateTime? ScheduledTime
		{
			get
			{
				return this._ScheduledTime;
			}
			set
			{
				this._ScheduledTime = CommonConstantValues.SetSqlDateTime(value);
			}
		}

		public string CurrencyCode { get; set; }
		public string CurrencySymbol { get; set; }
		/// <summary>
		/// Number of decimal places in the currency; the constructor uses it to scale every money
		/// field.
		/// </summary>
		public int CurrencyExponent { get; set; }

		public string FeatureFlagOrderAcceptType { get; set; }
		public string FeatureFlagOrderType { get; set; }
		public string FeatureFlagIsMexEditOrder { get; set; } // Y for true, N for false

		public float Subtotal { get; set; }
		public float Tax { get; set; }
		public float MerchantChargeFee { get; set; } // in decimal format / ringgit
		public float GrabFundPromo { get; set; } // in decimal format / ringgit
		public float MerchantFundPromo { get; set; } // in decimal format / ringgit
		public float BasketPromo { get; set; } // in decimal format / ringgit
		public float DeliveryFee { get; set; } // in decimal format / ringgit
		public float EaterPayment { get; set; } // in decimal format / ringgit

		public string DineInTableId { get; set; }
		public int DineInEaterCount { get; set; }

		public string ReceiverName { get; set; }
		public string ReceiverPhones { get; set; }

		public string ReceiverUnitNumber { get; set; }
		public string ReceiverDeliveryInstruction { get; set; }
		public string ReceiverPoiSource { get; set; }
		public string ReceiverPoiID { get; set; }
		public string ReceiverAddress { get; set; }
		public string ReceiverPostcode { get; set; }
		public string ReceiverLatitude { get; set; }
		public string ReceiverLongitude { get; set; }

		public string AllowChange { get; set; } // Y for true, N for false
		private DateTime? _EstimatedOrderReadyTime;
		public DateTime? EstimatedOrderReadyTime
		{
			get
			{
				return this._EstimatedOrderReadyTime;
			}
			set
			{
				this._EstimatedOrderReadyTime = CommonConstantValues.SetSqlDateTime(value);
			}
		}

		private DateTime? _MaxOrderReadyTime;
		public DateTime? MaxOrderReadyTime
		{
			get
			{
				return this._MaxOrderReadyTime;
			}
			set
			{
				this._MaxOrderReadyTime = CommonConstantValues.SetSqlDateTime(value);
			}
		}

		private DateTime? _NewOrderReadyTime;
		public DateTime? NewOrderReadyTime
		{
			get
			{
				return this._NewOrderReadyTime;
			}
			set
			{
				this._NewOrderReadyTime = CommonConstantValues.SetSqlDateTime(value);
			}
		}

		public string MembershipID { get; set; }

		public string CreateBy { get; set; }
		public DateTime CreateDate { get; set; }
		public string EditBy { get; set; }
		public DateTime EditDate { get; set; }
		/// <summary>
		/// Neither constructor sets this, so a new record carries 0.
		/// </summary>
		public int Stamp { get; set; }
		/// <summary>
		/// The raw request body as passed to the constructor, kept alongside the parsed fields.
		/// </summary>
		public string JsonRequest { get; set; }

		public AcGrabFoodOrderM()
		{
		}

		/// <summary>
		/// currency, featureFlags and price must be non-null because they are dereferenced
		/// directly; dineIn, receiver and orderReadyEstimation may be null.
		/// </summary>
		public AcGrabFoodOrderM(IGrabFoodOrder foodOrder, string requestJson) : this()
		{
			// The header id starts empty and is left for the caller to assign.
			this.AcGrabFoodOrderMId = string.Empty;
			this.OrderId = foodOrder.orderID;
			this.ShortOrderNumber = foodOrder.shortOrderNumber;
			this.MerchantID = foodOrder.merchantID;
			this.PartnerMerchantID = foodOrder.partnerMerchantID;
			this.PaymentType = foodOrder.paymentType;
			this.Cutlery = foodOrder.cutlery ? "Y" : "N";
			// ToLocalTime treats Utc and Unspecified times as UTC and shifts them to the server's
			// zone; Local times are kept.
			this.OrderTime = foodOrder.orderTime.ToLocalTime();
			this.SubmitTime = foodOrder.submitTime.ToLocalTime();
			// The non-nullable request times are wrapped as nullable and clamped by the setters; a
			// missing time, default(DateTime), ends up at SqlDateTime.MinValue.
			this.CompleteTime = foodOrder.completeTime.ToLocalTime();
			this.ScheduledTime = foodOrder.scheduledTime.ToLocalTime();

			this.CurrencyCode = foodOrder.currency.code;
			this.CurrencySymbol = foodOrder.currency.symbol;
			// Read once and reused for every amount below.
			var exponent = foodOrder.currency.exponent;
			this.CurrencyExponent = exponent;

			this.FeatureFlagOrderAcceptType = foodOrder.featureFlags.orderAcceptedType;
			this.FeatureFlagOrderType = foodOrder.featureFlags.orderType;
			this.FeatureFlagIsMexEditOrder = handleBooleanToDBValue(foodOrder.featureFlags.isMexEditOrder);

			// Subtotal 2590 with exponent 2 gives 25.9; exponent 0 leaves 2590.
			this.Subtotal = foodOrder.price.subtotal.GrabMinorUnitToDecimal(exponent);
			this.Tax = foodOrder.price.tax.GrabMinorUnitToDecimal(exponent);
			this.MerchantChargeFee = foodOrder.price.merchantChargeFee.GrabMinorUnitToDecimal(exponent);
			this.GrabFundPromo = foodOrder.price.grabFundPromo.GrabMinorUnitToDecimal(exponent);
			this.MerchantFundPromo = foodOrder.price.merchantFundPromo.GrabMinorUnitToDecimal(exponent);
			this.BasketPromo = foodOrder.price.basketPromo.GrabMinorUnitToDecimal(exponent);
			this.DeliveryFee = foodOrder.price.deliveryFee.GrabMinorUnitToDecimal(exponent);
			this.EaterPayment = foodOrder.price.eaterPayment.GrabMinorUnitToDecimal(exponent);

			// Without dine-in details DineInTableId stays null and DineInEaterCount stays 0.
			if (foodOrder.dineIn != null)
			{
				var dineIn = foodOrder.dineIn;
				this.DineInTableId = dineIn.tableID;
				this.DineInEaterCount = dineIn.eaterCount;
			}

			// When a receiver is present its address is read directly and so must be set; only the
			// coordinates may be missing.
			if (foodOrder.receiver != null)
			{
				this.ReceiverName = foodOrder.receiver.name;
				this.ReceiverPhones = foodOrder.receiver.phones;
				this.ReceiverUnitNumber = foodOrder.receiver.address.unitNumber;
				this.ReceiverDeliveryInstruction = foodOrder.receiver.address.deliveryInstruction;
				this.ReceiverPoiSource = foodOrder.receiver.address.poiSource;
				this.ReceiverPoiID = foodOrder.receiver.address.poiID;
				this.ReceiverAddress = foodOrder.receiver.address.address;
				this.ReceiverPostcode = foodOrder.receiver.address.postcode;
				// The null-conditional reads leave latitude and longitude null when coordinates
				// are absent.
				this.ReceiverLatitude = foodOrder.receiver.address?.coordinates?.latitude;
				this.ReceiverLongitude = foodOrder.receiver.address?.coordinates?.longitude;

			}

			// A missing readiness estimation gives AllowChange "N" and null for the three ready
			// times.
			this.AllowChange = handleBooleanToDBValue(foodOrder.orderReadyEstimation?.allowChange ?? false);
			this.EstimatedOrderReadyTime = foodOrder.orderReadyEstimation?.estimatedOrderReadyTime.ToLocalTime();
			this.MaxOrderReadyTime = foodOrder.orderReadyEstimation?.maxOrderReadyTime.ToLocalTime();
			this.NewOrderReadyTime = foodOrder.orderReadyEstimation?.newOrderReadyTime.ToLocalTime();

			this.MembershipID = foodOrder.membershipID;

			// The audit fields name the web API as creator and editor and use the server's local
			// clock.
			this.CreateBy = CommonConstantValues.WEBAPI_USER;
			this.EditBy = CommonConstantValues.WEBAPI_USER;
			this.CreateDate = DateTime.Now;
			this.EditDate = DateTime.Now;

			this.JsonRequest = requestJson;
		}

		/// <summary>
		/// Maps false to "N" and true to "Y", the form the Y/N string fields hold.
		/// </summary>
		private string handleBooleanToDBValue(bool boolValue)
		{
			return (boolValue == false) ? "N" : "Y";
		}
	}

    /// <summary>
    /// Extension methods that turn Grab minor-unit amounts into major units.
    /// </summary>
    public static class GrabFoodModelLib
    {
		/// <summary>
		/// Will always return decimal with no rounding.
		/// </summary>
		/// <param name="targetValue"></param>
		/// <param name="exponent"></param>
		/// <returns></returns>
		public static float GrabMinorUnitToDecimal(this float targetValue, int exponent)
        {
            // Divides by 10 to the exponent in double and narrows to float: 1999 with exponent 2
            // gives 19.99 to float precision, and a negative exponent multiplies instead.
            return (float)(targetValue / Math.Pow(10, exponent));
        }

		/// <summary>
		/// Will always return decimal with no rounding.
		/// </summary>
		/// <param name="targetValue"></param>
		/// <param name="exponent"></param>
		/// <returns></returns>
		public static float GrabMinorUnitToDecimal(this int targetValue, int exponent)
		{
			// Integer amounts are widened to float and sent through the float overload, so both
			// overloads give the same result.
			return ((float)targetValue).GrabMinorUnitToDecimal(exponent);
		}
	}

}
