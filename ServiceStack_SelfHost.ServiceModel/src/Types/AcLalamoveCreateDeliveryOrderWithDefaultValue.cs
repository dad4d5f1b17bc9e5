/*
 * Holds a document number with a default vehicle service type and a scheduled time for a Lalamove
 * delivery order, plus who created it and when.
 */
using System;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcLalamoveCreateDeliveryOrderWithDefaultValue
    {
        public string DocumentNo { get; set; }

        //Default Vehicle Service Type
        public string DefaultVehicleServiceType { get; set; }
        //Default Pickup Time
        public DateTime DefaultDeliveryScheduleTime { get; set; }

        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
