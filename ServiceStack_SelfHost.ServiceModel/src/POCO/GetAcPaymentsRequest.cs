/*
 * Declares the GET request DTOs for payment codes: one lists all, one selects by AcPaymentCode and
 * one by PaymentType, each taking its key from the route path. All three return
 * GetAcPaymentsResponse, whose Result list carries the AcPayment rows and whose ResponseStatus
 * lets ServiceStack report errors.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Collections.Generic;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    [Tag("POS Module")]
    [Route("/AcPayments", "GET")]
    public class GetAcPaymentsRequest : IReturn<GetAcPaymentsResponse> { }

    /// <summary>
    /// 20210629 - Request AcPayment with specific code
    /// </summary>
    [Route("/AcPayments/{AcPaymentCode}", "GET")]
    public class GetAcPaymentByCodeRequest : IReturn<GetAcPaymentsResponse>
    {
        public string AcPaymentCode { get; set; }
    }

    /// <summary>
    /// 20210629 - Request AcPayment with specific PaymentType
    /// </summary>
    [Route("/AcPayments/Type/{PaymentType}", "GET")]
    public class GetAcPaymentByPaymentTypeRequest : IReturn<GetAcPaymentsResponse>
    {
        public string PaymentType { get; set; }
    }

    public class GetAcPaymentsResponse : IHasResponseStatus
    {
        public ResponseStatus ResponseStatus { get; set; }

        public List<AcPayment> Result { get; set; }
    }
}
