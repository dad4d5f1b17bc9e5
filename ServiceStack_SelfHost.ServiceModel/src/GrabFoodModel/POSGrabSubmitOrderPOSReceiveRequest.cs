/*
 * Request DTO for a Grab food order sent to the POS, with nested types for currency, flags,
 * prices, dine-in, receiver, readiness estimation, items, modifiers and campaigns. It implements
 * IGrabFoodOrder so that AcGrabFoodOrderM and the item factory can read it. Its money fields are
 * minor units that those consumers scale by currency.exponent. The request returns nothing to the
 * caller.
 */
using System;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
	/// <summary>
	/// Hidden from ServiceStack's metadata pages; the route names no verbs, so it answers any HTTP
	/// method.
	/// </summary>
	[ExcludeMetadata]
	[Api("POS receive Grab Food order info from Galsaro.", 1)]
	[Tag("Grab API Module")]
	[Route("/smartgrab/orders")]
	public class POSGrabSubmitOrderPOSReceiveRequest : IReturnVoid, IGrabFoodOrder
	{
		public string AcGrabFoodOrderMID { get; set; }

		public string orderID { get; set; }
		public string shortOrderNumber { get; set; }
		public string merchantID { get; set; }
		public string partnerMerchantID { get; set; }

		public string paymentType { get; set; }

		/// <summary>
		/// Stored on the header as "Y" or "N".
		/// </summary>
		public bool cutlery { get; set; }

		public DateTime orderTime { get; set; }
		public DateTime submitTime { get; set; }
		/// <summary>
		/// completeTime and scheduledTime are non-nullable; one missing from the body keeps
		/// default(DateTime), which the header's setter clamps to SqlDateTime.MinValue.
		/// </summary>
		public DateTime completeTime { get; set; }
		public DateTime scheduledTime { get; set; }

		public Currency currency { get; set; }

		public Featureflags featureFlags { get; set; }

		public Item[] items { get; set; }

		public Campaign[] campaigns { get; set; }

		public Price price { get; set; }

		public Dinein dineIn { get; set; }
		public Receiver receiver { get; set; }

		public OrderReadyEstimation orderReadyEstimation { get; set; }


		public string membershipID { get; set; }

		/// <summary>
		/// The explicit implementation exposes the typed Item array as the interface's array
		/// through array covariance.
		/// </summary>
		IGrabFoodOrderItem[] IGrabFoodOrder.items
		{
			get
			{
				return items;
			}
			set
			{
				// The setter casts back, so an array whose runtime type is not Item[] throws
				// InvalidCastException.
				items = (Item[])value;
			}
		}


		#region Inner class
		public class Currency
		{
			public string code { get; set; }
			public string symbol { get; set; }
			/// <summary>
			/// Decimal places used to scale every amount; with 2, 1234 becomes 12.34.
			/// </summary>
			public int exponent { get; set; }
		}

		public class Featureflags
		{
			public string orderAcceptedType { get; set; }
			public string orderType { get; set; }
			public bool isMexEditOrder { get; set; }
		}

		/// <summary>
		/// All totals are whole minor units.
		/// </summary>
		public class Price
		{
			public int grabFundPromo { get; set; }
			public int merchantFundPromo { get; set; }
			public int deliveryFee { get; set; }
			public int merchantChargeFee { get; set; }
			public int tax { get; set; }
			public int subtotal { get; set; }
			public int basketPromo { get; set; }
			public int eaterPayment { get; set; }
		}

		public class Dinein
		{
			public string tableID { get; set; }
			public int eaterCount { get; set; }
		}

		/// <summary>
		/// When a receiver is given its address must be present too, since the header reads it
		/// without null checks.
		/// </summary>
		public class Receiver
		{
			public string name { get; set; }
			public string phones { get; set; }

			public Address address { get; set; }
		}

		public class Address
		{
			public string unitNumber { get; set; }
			public string deliveryInstruction { get; set; }
			public string poiSource { get; set; }
			public string poiID { get; set; }
			public string address { get; set; }
			public string postcode { get; set; }
			public Coordinates coordinates { get; set; }
		}

		public class Coordinates
		{
			public string latitude { get; set; }
			public string longitude { get; set; }
		}

		public class OrderReadyEstimation
		{
			public bool allowChange { get; set; }
			public DateTime estimatedOrderReadyTime { get; set; }
			public DateTime maxOrderReadyTime { get; set; }
			public DateTime newOrderReadyTime { get; set; }
		}

		public class Item : IGrabFoodOrderItem, IGrabFoodStockInfo
		{
			public string id { get; set; }
			public string grabItemID { get; set; }
			public string AcStockID { get; set; }
			public string AcStockUOMID { get; set; }
			public int quantity { get; set; }
			/// <summary>
			/// Item and modifier price and tax are floats but still minor units, scaled the same
			/// way.
			/// </summary>
			public float price { get; set; }
			public float tax { get; set; }
			
			public string specifications { get; set; }
			
			public Modifier[] modifiers { get; set; }

			IGrabFoodOrderItemModifier[] IGrabFoodOrderItem.modifiers
			{
				get
				{
					return modifiers;
				}
				set
				{
					// As with items, only an actual Modifier[] can be assigned through the
					// interface.
					modifiers = (Modifier[])value;
				}
			}
		}

		public class Modifier : IGrabFoodOrderItemModifier, IGrabFoodStockInfo
		{
			public string id { get; set; }
			public string AcStockID { get; set; }
			public string AcStockUOMID { get; set; }
			public float price { get; set; }
			public int quantity { get; set; }
			public float tax { get; set; }
		}

		public class Campaign
		{
			public string id { get; set; }
			public string name { get; set; }
			public string level { get; set; }
			public string type { get; set; }
			public int usageCount { get; set; }
			/// <summary>
			/// Copied into the campaign row as is, without scaling.
			/// </summary>
			public int mexFundedRatio { get; set; }
			/// <summary>
			/// Minor units, scaled like the order totals, as is the free item's price.
			/// </summary>
			public int deductedAmount { get; set; }
			public string deductedPart { get; set; }
			public string[] appliedItemIDs { get; set; }
			public Freeitem freeItem { get; set; }
		}

		public class Freeitem
		{
			public string id { get; set; }
			public string name { get; set; }
			public int quantity { get; set; }
			public int price { get; set; }
		}
		#endregion
	}
}
