using System;
using System.Globalization;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceModel.Helper
{
    /// <summary>
    /// Brings order statuses and payment types to the title-cased form they are stored in,
    /// e.g. "READYTOSHIP" to "ReadyToShip" and "cod" to "COD".
    /// </summary>
    public class OrderStatusHelper
    {
        private static OrderStatusHelper _instance;
        private static readonly string[] OrderStatuses = { "New", "Processing", "ReadyToShip", "ShippedOut", "Shipping", "Delivered", "Complete", "UnDelivered", "Cancelled", "Pending" };
        private static readonly string[] PaymentTypes = { "OnlinePayment", "COD" };

        public static OrderStatusHelper GetInstance()
        {
            if (_instance == null)
            {
                _instance = new OrderStatusHelper();
            }

            return _instance;
        }

        public string GetOrderStatusTitleCase(string orderStatus)
        {
            return ToTitleCase(orderStatus, OrderStatuses);
        }

        public string GetPaymentTypeTitleCase(string paymentType)
        {
            return ToTitleCase(paymentType, PaymentTypes);
        }

        /// <summary>
        /// A known value takes its stored form whatever its case; any other is title-cased word by word.
        /// </summary>
        private static string ToTitleCase(string value, string[] knownValues)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            string trimmed = value.Trim();
            string known = knownValues.FirstOrDefault(k => string.Equals(k, trimmed, StringComparison.OrdinalIgnoreCase));
            return known ?? CultureInfo.InvariantCulture.TextInfo.ToTitleCase(trimmed.ToLowerInvariant());
        }
    }
}
