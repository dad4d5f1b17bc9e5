/*
 * Order states numbered from 0 in declaration order; NEW is the default value.
 */
namespace ServiceStack_SelfHost.ServiceModel.Enum
{
    public enum OrderStatusEnum
    {
        NEW,
        PROCESSING,
        READYTOSHIP,
        SHIPPEDOUT,
        DELIVERED,
        COMPLETE,
        UNDELIVERED,
        CANCELLED,
        PENDING,
    }
}
