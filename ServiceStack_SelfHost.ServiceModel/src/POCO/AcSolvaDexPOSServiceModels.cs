/*
 * Payment lines for orders: voucher and card rows are built from an Order_Total whose amount text
 * is parsed, and a code row is built from values already known.
 */
using System.Globalization;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
	public class AcCSMPaymentVoucher
	{
		public string Title { get; set; }
		public float Amount { get; set; }

		public AcCSMPaymentVoucher()
		{
		}

		public AcCSMPaymentVoucher(Order_Total order) : this()
		{
			this.Title = order.Title;

			float amount = 0;
			// Amounts are read with a dot as the decimal point, whatever the machine's culture.
			bool isParsed = float.TryParse(order.Amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out amount);
			// An amount that is null or will not parse becomes 0; "1,234.50" parses to 1234.5
			// because thousands separators are allowed.
			Amount = (isParsed) ? amount : 0;
		}
	}

	public class AcCSMPaymentInCard
	{
		public string Code { get; set; }
		public float Amount { get; set; }

		public AcCSMPaymentInCard()
		{
		}

		public AcCSMPaymentInCard(Order_Total order) : this()
		{
			this.Code = order.Code;

			float amount = 0;
			// Parsed exactly as in AcCSMPaymentVoucher.
			bool isParsed = float.TryParse(order.Amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out amount);
			Amount = (isParsed) ? amount : 0;
		}
	}

	public class AcCSMPaymentCode
	{
		public string Code { get; set; }
		public float Amount { get; set; }
		public string eWalletColumn { get; set; }

		/// <summary>
		/// There is no parameterless constructor, so every instance needs all three values.
		/// </summary>
		public AcCSMPaymentCode(string paymentCode, float amount, string eWalletColumn)
		{
			this.Code = paymentCode;
			this.Amount = amount;
			this.eWalletColumn = eWalletColumn;
		}
	}
}
