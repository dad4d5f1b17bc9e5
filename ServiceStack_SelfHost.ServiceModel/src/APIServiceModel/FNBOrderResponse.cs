/*
 * Response DTO that carries a success flag, document number, header record, line records and
 * payment record.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Web;
using System.Xml.Serialization;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public class FNBOrderResponse : IHasResponseStatus
    {
        public bool IsSuccess { get; set; }
        public string DocumentNo { get; set; }
        public AcCSM AcCsm { get; set; }
        public AcCSD[] AcCsd { get; set; }
        public AcCSMPayment AcCsmPayment { get; set; }
        /// <summary>
        /// ServiceStack fills this with error details through IHasResponseStatus when the service
        /// throws.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }
    }    
}
