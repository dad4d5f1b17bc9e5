/*
 * Service type of an order line; None is the zero default.
 */
using ServiceStack;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public enum FNBServiceTypeEnum
    {
        None ,
        DineIn,
        TakeAway,
    }
}
