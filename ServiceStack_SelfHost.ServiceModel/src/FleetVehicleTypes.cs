/*
 * Vehicle types numbered from 0; NONE is the default value.
 */
namespace ServiceStack_SelfHost.ServiceModel
{
    public enum FleetVehicleTypes
    {
        NONE,
        MOTORCYCLE,
        CAR,
        VAN,
        FOURXFOUR,
        TRUCK330,
        TRUCK550,
    }
}
