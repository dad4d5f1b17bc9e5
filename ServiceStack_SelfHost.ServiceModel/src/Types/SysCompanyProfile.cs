/*
 * Holds the company's TaxSVT and TaxSLT registration numbers and its GST code.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class SysCompanyProfile
    {
        public string TaxSVTRegistrationNo { get; set; }

        public string TaxSLTRegistrationNo { get; set; }

        public string GstCode { get; set; }
    }
}
