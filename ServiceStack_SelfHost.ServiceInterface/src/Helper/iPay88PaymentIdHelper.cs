using ServiceStack_SelfHost.ServiceModel.Enum;
using System;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// Turns an iPay88 payment ID into a readable payment method name.
    /// </summary>
    public class iPay88PaymentIdHelper
    {
        /// <summary>
        /// Returns null for a null or zero ID. An ID with no matching enum member comes back as its
        /// number in text, e.g. 999 gives "999".
        /// </summary>
        public string GetPaymentIDDescription(int? paymentID)
        {
            string paymentIDDescription = null;
            IPay88PaymentTypeEnum paymentType = default(IPay88PaymentTypeEnum);

            if (paymentID != null && paymentID != 0)
            {
                int internalPaymentID = paymentID.HasValue ? paymentID.Value : 0;
                paymentType = GetPaymentTypeIDByInteger(internalPaymentID);

                /*I am using isDefined instead of HasValue because enum object is never nullable, if value of integer is invalid, the result
                would be that e.g. paymentType equal to 0 and HasValue would be passed*/
                if (!Enum.IsDefined(typeof(IPay88PaymentTypeEnum), paymentType))
                {
                    paymentIDDescription = paymentID.ToString();
                }
                else
                {
                    paymentIDDescription = IPay88PaymentTypeHelper
                                            .GetInstance().GetPaymentTypeNameByEnum(paymentType);
                }
            }

            return paymentIDDescription;
        }

        private IPay88PaymentTypeEnum GetPaymentTypeIDByInteger(int paymentID)
        {
            // Casting any int to an enum succeeds even without a matching member, so callers check
            // the result with Enum.IsDefined.
            IPay88PaymentTypeEnum paymentType = (IPay88PaymentTypeEnum)paymentID;
            return paymentType;
        }
    }
}
