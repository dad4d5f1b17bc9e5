/*
 * Delivery method, with None as the zero default.
 */
namespace ServiceStack_SelfHost.ServiceModel.Enum
{
    public enum DeliveryTypeEnum
    {
        None,
        SelfPickUp,
        ExpressDelivery
    }
}
