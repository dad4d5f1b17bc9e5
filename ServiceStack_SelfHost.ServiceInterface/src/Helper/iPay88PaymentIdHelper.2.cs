/*
 * Turns a nullable iPay88 payment ID into a display description. Null or zero gives null. An ID
 * that matches a defined enum member is mapped to its name by IPay88PaymentTypeHelper, and any
 * other ID is returned as its own digits.
 */
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Enum;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Responses;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class iPay88PaymentIdHelper
    {         
        public string GetPaymentIDDescription(int? paymentID)
        {
            string onlinePaymentDesc = null;
            IPay88PaymentTypeEnum paymentType = default(IPay88PaymentTypeEnum);


          //Convert to client payment type.
            if(paymentID.HasValue && paymentID!= 0)
            {                
                //Convert To Paymnet Type Interger
                int paymentIDInt = (paymentID.HasValue) ? paymentID.Value : 0;
                // The cast accepts any integer, so undefined values are caught by the IsDefined
                // check below.
                paymentType = GetPaymentTypeIDByInteger(paymentIDInt);
                //IF Payment Type not defined, set custom.
                if (!Enum.IsDefined(typeof(IPay88PaymentTypeEnum), paymentType))
                {
                    // An unknown ID such as 999 is returned as the text "999".
                    onlinePaymentDesc = paymentID.ToString(); //Custom PaymentType Setting.
                }
                else
                {
                    onlinePaymentDesc = IPay88PaymentTypeHelper.GetInstance().GetPaymentTypeNameByEnum(paymentType);
                }
            }
            return onlinePaymentDesc;
        }

        private IPay88PaymentTypeEnum GetPaymentTypeIDByInteger(int paymentID)
        {

            // A plain enum cast; it never throws, even for values outside the enum.
            return (IPay88PaymentTypeEnum)paymentID;

        }
    }
}
