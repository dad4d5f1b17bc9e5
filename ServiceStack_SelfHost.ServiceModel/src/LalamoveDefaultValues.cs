/*
 * Carries the delivery defaults a CreateCashSaleMRequest takes: a FleetVehicleTypes enum value and
 * a DeliveryTime whose documented text form uses a 24-hour clock.
 */
using System;
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel
{
    public class LalamoveDefaultValues
    {
        [ApiMember(Description = "Possible Values: 'MOTORCYCLE', 'CAR', 'VAN', 'FOURXFOUR', 'TRUCK330', 'TRUCK550'")]
        public FleetVehicleTypes FleetVehicleType { get; set; }

        [ApiMember(Description = "Delivery Time for lalamove. Format:'yy/mm/dd hh:mm:ss', hour in 24hr format ; eg: 2021/11/23 14:44:50")]
        public DateTime DeliveryTime { get; set; }
    }
}
