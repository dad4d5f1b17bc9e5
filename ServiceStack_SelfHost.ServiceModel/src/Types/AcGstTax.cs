/*
 * Describes a tax row named by AcGstTaxCode, the code that AcCSD and AcCSM also carry, with
 * account and department strings, the GSTTax value as a float, and the last-edit user and time.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcGstTax
    {
        public string AcGstTaxCode { get; set; }
        public string AcGstTaxDesc { get; set; }
        public string Account { get; set; }
        public string Description { get; set; }
        public string Department { get; set; }
        public float GSTTax { get; set; }
        public string TaxOption { get; set; }
        public string EditBy { get; set; }
        public DateTime EditDate { get; set; }
        public string TaxControl { get; set; }
        public string TaxType { get; set; }
    }
}
