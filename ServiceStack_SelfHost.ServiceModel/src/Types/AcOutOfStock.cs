/*
 * Records a barcode with the creating user and a non-nullable CreateDate.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcOutOfStock
    {
        public string Barcode { get; set; }
        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
