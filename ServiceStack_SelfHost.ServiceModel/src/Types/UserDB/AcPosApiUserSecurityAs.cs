/*
 * Holds one permission row linking an API user to an API object and a security entry, with IsAllow
 * as a text flag, create and edit audit fields, and an integer Stamp.
 */
using System;

namespace ServiceStack_SelfHost.ServiceModel.Types.UserDB
{
    public class AcPosApiUserSecurityAs
    {
        public string AcPosApiUserSecurityAsID { get; set; }

        public string AcPosApiUserID { get; set; }

        public string AcPosApiObjectID { get; set; }

        public string AcPosApiObjectSecurityID { get; set; }

        public string IsAllow { get; set; }

        public string CreateBy { get; set; }

        public DateTime CreateDate { get; set; }

        public string EditBy { get; set; }

        public DateTime EditDate { get; set; }

        public int Stamp { get; set; }
    }
}
