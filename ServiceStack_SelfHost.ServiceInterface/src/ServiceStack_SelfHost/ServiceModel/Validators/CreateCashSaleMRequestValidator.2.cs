/*
 * Validates a cash-sale request before it is processed. A guard in Validate rejects a missing body
 * outright. Otherwise the FluentValidation rules built in the constructor check the order header,
 * the product lines and the totals. Text lengths are delegated to the injected order master
 * validator, while barcode existence and a required payment table are checked against the database
 * through the connection factory. Both injected properties are read only inside rule lambdas at
 * validation time, so they must be set before Validate runs rather than before construction.
 */
using ServiceStack.FluentValidation;
using ServiceStack.FluentValidation.Results;
using System;
using System.Linq;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Enum;
using ServiceStack_SelfHost.ServiceInterface.Repository;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    public class CreateCashSaleMRequestValidator : AbstractValidator<CreateCashSaleMRequest>
    {
        /// <summary>
        /// Must be assigned before validation runs, because the address and remark rules call it
        /// from their lambdas.
        /// </summary>
        public IOrder_MasterValidator order_MasterValidator { get; set; }

        /// <summary>
        /// Each database check opens its own connection from this factory, so validating a request
        /// with n products opens up to n + 1 connections.
        /// </summary>
        public ServiceStack.Data.IDbConnectionFactory _dbConnectionFactory { get; set; }

        public CreateCashSaleMRequestValidator()
        {
            this.CascadeMode = CascadeMode.Stop;

            this.RuleFor(Request => Request.createCashSaleMRequestBody).NotNull()
                .WithErrorCode("400 Bad Request")
                .WithMessage("Requestbody is null. CreateCashSalesMRequestBody can not be null.");

            // The validator stops at a null order_master_detail, before the rules below
            // dereference it; the Validate override only guards the body itself.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_master_detail).NotNull()
            .WithErrorCode("Bad Request")
            .WithMessage("order_master_detail must not be null.");

            // AddessLengthLimit passes null and empty text and fails only above 100 characters, so
            // an address of exactly 100 characters is accepted and one of 101 is rejected.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Address1)
            .Must(address => { return order_MasterValidator.AddessLengthLimit(address); })
            .WithErrorCode("Bad Request")
            .WithMessage("order_master_detail Address1 Field length is larger than 100 characters");

            this.RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Address2)
            .Must(address2 => { return order_MasterValidator.AddessLengthLimit(address2); })
            .WithErrorCode("Bad Request")
            .WithMessage("order_master_detail Address2 Field length is larger than 100 characters");

            // RemarkLengthLimit likewise lets a null remark through and rejects only lengths over
            // 100.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Remark)
            .Must(remark => { return order_MasterValidator.RemarkLengthLimit(remark); })
            .WithErrorCode("Bad Request")
            .WithMessage("order_master_detail Remark Field length is larger than 100 characters");

            // Registers the NotNull rule for order_product; the three product rules below skip a
            // null array through their When conditions, so a missing array is reported once, by
            // this rule.
            CheckOrder_Product_NotNull();

            //Must contain at least one product
            this.RuleFor(request => request.createCashSaleMRequestBody.order_product.Length).GreaterThan(0)
            .When(request => { return request.createCashSaleMRequestBody.order_product != null; })
            .WithErrorCode("Bad Request")
            .WithMessage("order_product array length must be larger than 0. Must atleast contain one product detail.");

            // Each product with a null, empty or whitespace barcode yields its own failure, naming
            // that product's Description.
            this.RuleForEach(request => request.createCashSaleMRequestBody.order_product)
            .Must(detail => { return !String.IsNullOrWhiteSpace(detail.BarCode); })
            .When(request => { return request.createCashSaleMRequestBody.order_product != null; })
            .WithErrorCode("Bad Request - Missing barcode")
            .WithMessage((request, order) =>
            {
                return $"One or more of the order_product's barcode is null, whitespace or empty. order_product's description with error: {order.Description}";
            });

            // Blank barcodes return true in CheckProduct_Order_Barcode_IsExist, so they fail only
            // the rule above and are not reported again as missing from the database.
            this.RuleForEach(request => request.createCashSaleMRequestBody.order_product)
            .Must(detail => { return CheckProduct_Order_Barcode_IsExist(detail); })
            .When(request => { return request.createCashSaleMRequestBody.order_product != null; })
            .WithErrorCode("Bad Request - Barcode do not exist in database")
            .WithMessage((request, order) =>
            {
                return $"One or more of the order_product's barcode do not exist in database. Order_product's Description:'{order.Description}' Error Barcode:'{order.BarCode}'";
            });

            //Order_Total Validators
            var sub_total_code = "sub_total";
            // Fails if order_total is null or no entry has exactly the code "sub_total"; the
            // comparison is ordinal and case sensitive.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_total)
             .Must((Order_Total) => { return Order_Total != null && Order_Total.Any(total => total.Code == sub_total_code); })
             .WithErrorCode("Bad Request : Missing 'sub_total' code in order_total")
             .WithMessage($"Request body's Order_total do not contain any code with '{sub_total_code}'.");

            var total_code = "total";
            // Checked separately from sub_total, so an order_total holding neither code produces
            // two failures, and a null order_total fails both.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_total)
             .Must((Order_Total) => { return Order_Total != null && Order_Total.Any(total => total.Code == total_code); })
             .WithErrorCode("Bad Request : Missing 'total' code in order_total")
             .WithMessage($"Request body's Order_total do not contain any code with '{total_code}'.");

            // Attached to the whole request rather than a property: it ignores the request content
            // and checks the database schema on every validation.
            this.RuleFor(r => r).Must(r => CheckAcAcSolvaDexPaymentTableExist())
            .WithErrorCode("Bad Request: Database not update to latest")
            .WithMessage($"Database do not contain table 'AcSolvaDexPayment', please run the latest script.");

            var deliveryTypeFormat = "Invalid DeliveryType: Please use 'SelfPickUp' or 'ExpressDelivery' (case sentitive) in 'DeliveryType' field.";
            // Only the two values the message names pass.
            this.RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.DeliveryType)
                .Must(DeliveryType => { return DeliveryType == DeliveryTypeEnum.SelfPickUp || DeliveryType == DeliveryTypeEnum.ExpressDelivery; })
                .WithErrorCode("Bad Request - Invalid Delivery Type.")
                .WithMessage((request, deliveryType) =>
                {
                    return $"{string.Format(deliveryTypeFormat, deliveryType.ToString())}";
                });
        }
        private void CheckOrder_Product_NotNull()
        {
            this.RuleFor(request => request.createCashSaleMRequestBody.order_product).NotNull()
            .WithErrorCode("Bad Request")
            .WithMessage("order_product must not be null. Must atleast contain one product detail.");
        }
        /// <summary>
        /// Returns a single failure before any rule runs when the body is missing, so through this
        /// overload every rule that reaches into the body sees a non-null body.
        /// </summary>
        public override ServiceStack.FluentValidation.Results.ValidationResult Validate(ValidationContext<CreateCashSaleMRequest> instance)
        {
            string messageError = "CreateCashSaleMRequestBody is null. Check request json body is format of {\"createCashSaleMRequestBody\": {...}}";
            if(instance.InstanceToValidate.createCashSaleMRequestBody == null)
            {
                // The failure uses the request type name as its property name and sets no error
                // code, unlike the rule failures.
                return new ValidationResult(new ValidationFailure[] { new ValidationFailure(nameof(CreateCashSaleMRequest), messageError) });
            }


            return base.Validate(instance);
            
        }

        /// <summary>
        /// Reports whether a product's barcode matches a stock record.
        /// </summary>
        private bool CheckProduct_Order_Barcode_IsExist(Order_Product product)
        {
            if (String.IsNullOrWhiteSpace(product.BarCode))
            {
                return true;
            }

            // Opens a new connection on every call and disposes it when the check returns.
            using var db = _dbConnectionFactory.OpenDbConnection();
            var repo = new StockRepo(db);
            // Trimmed before lookup, so a barcode sent as ' 123 ' is searched as '123'.
            var barcode = product.BarCode.Trim();
            var result = repo.GetStockByBarcode(barcode);
            // No stock record for the barcode fails the rule.
            if (result == null)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Opens its own connection and returns the repository's table-existence answer directly.
        /// </summary>
        private bool CheckAcAcSolvaDexPaymentTableExist()
        {
            using var db = _dbConnectionFactory.OpenDbConnection();
            var repo = new AcSolvaDexPaymentRepo(db);
            return repo.CheckTableExist();
        }
    }
}
