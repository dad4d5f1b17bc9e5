/*
 * Checks a cash-sale creation request before it is handled. The constructor registers rules in a
 * fixed order: the body and order master must be present, and the address and remark lengths are
 * checked by the injected order-master helper. It then checks the product list and each barcode,
 * the required total codes, the payment table, and the delivery type. The Validate override
 * returns early when the body is null, so none of the rules run in that case. The barcode and
 * table checks open database connections through the injected factory and hand them to repository
 * classes.
 */
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Validators;
using ServiceStack.FluentValidation;
using ServiceStack.Data;
using System;
using System.Linq;
using ServiceStack.FluentValidation.Results;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    public class CreateCashSaleMRequestValidator : AbstractValidator<CreateCashSaleMRequest>
    {
        /// <summary>
        /// Each length rule reads this inside a lambda when validation runs, not at construction,
        /// so it must be assigned before Validate is called.
        /// </summary>
        public IOrder_MasterValidator order_MasterValidator { get; set; }
        /// <summary>
        /// Used by the barcode and table checks, each of which opens and disposes its own
        /// connection per call.
        /// </summary>
        public IDbConnectionFactory _dbConnectionFactory { get; set; }

        public CreateCashSaleMRequestValidator()
        {
            // 1. Setup the validator to stop at the first error
            this.CascadeMode = ServiceStack.FluentValidation.CascadeMode.Stop; // Stop validating all rules when encounter on failure.

            // 2. Check CreateCashSaleMRequestBody in request is not null 
            RuleFor(request => request.createCashSaleMRequestBody).NotNull().WithMessage("Requestbody is null. CreateCashSalesMRequestBody can not be null.")
                .WithErrorCode("400 Bad Request");

            // Check order_master_detail is not null; the validator stops at this failure, so the
            // rules below never read a null order_master_detail.
            RuleFor(request => request.createCashSaleMRequestBody.order_master_detail).NotNull().WithMessage("order_master_detail must not be null.")
                .WithErrorCode("Bad Request");

            // 3. Check the description string has length larger than 100 (max)
            RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Address1).Must(address => order_MasterValidator.AddessLengthLimit(address))
                .WithMessage("order_master_detail Address1 Field length is larger than 100 characters")
                .WithErrorCode("Bad Request");

            // Uses the same rule as Address1: null or empty passes, and any longer string passes
            // only up to 100 characters, so 101 characters fails.
            RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Address2).Must(address2 => order_MasterValidator.AddessLengthLimit(address2))
                .WithMessage("order_master_detail Address2 Field length is larger than 100 characters")
                .WithErrorCode("Bad Request");

            // RemarkLengthLimit passes null and lengths up to 100 inclusive, so a remark of
            // exactly 100 characters passes and 101 fails.
            RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.Remark).Must(remark => order_MasterValidator.RemarkLengthLimit(remark))
                .WithMessage("order_master_detail Remark Field length is larger than 100 characters")
                .WithErrorCode("Bad Request");         

            // Check Order_Product is not null.
            CheckOrder_Product_NotNull();

            // 4. Check the order_product array contain at least 1 element.
            RuleFor(request => request.createCashSaleMRequestBody.order_product.Length).GreaterThan(0)
                .When(request => request.createCashSaleMRequestBody.order_product != null)
                .WithMessage("order_product array length must be larger than 0. Must atleast contain one product detail.")
                .WithErrorCode("Bad Request");

            // 5. Check order_product barcode is not null or empty 
            RuleForEach(request => request.createCashSaleMRequestBody.order_product)
                .Must(detail => !string.IsNullOrWhiteSpace(detail.BarCode)).When(request => request.createCashSaleMRequestBody.order_product != null)
                .WithErrorCode("Bad Request - Missing barcode")
                .WithMessage((request, order) => $"One or more of the order_product's barcode is null, whitespace or empty. order_product's description with error: {order.Description}");

            // 6. Check order_product's barcode is exist in AcStkAll table
            RuleForEach(request => request.createCashSaleMRequestBody.order_product)
                .Must(detail => CheckProduct_Order_Barcode_IsExist(detail)).When(request => request.createCashSaleMRequestBody.order_product != null)
                .WithErrorCode("Bad Request - Barcode do not exist in database")
                .WithMessage((request, order) => $"One or more of the order_product's barcode do not exist in database. Order_product's Description:'{order.Description}' Error Barcode:'{order.BarCode}'");

            // 6. Check order_total have element with 'sub_total' code.
            string sub_total_code = "sub_total";
            // This rule has no When guard, so a null order_total fails here and again in the
            // 'total' rule below, giving two separate failures. A list holding only 'total' fails
            // just this one.
            RuleFor(request => request.createCashSaleMRequestBody.order_total)
                .Must(Order_Total => Order_Total != null && Order_Total.Any(total => total.Code == sub_total_code)).WithErrorCode("Bad Request : Missing 'sub_total' code in order_total")
                .WithMessage($"Request body's Order_total do not contain any code with '{sub_total_code}'.");

            // 7. Check order_total have element with 'total' code.
            string total_code = "total";
            // Matching uses ==, which is exact and case sensitive, so a code of 'Total' does not
            // satisfy it.
            RuleFor(request => request.createCashSaleMRequestBody.order_total)
                .Must(Order_Total => Order_Total != null && Order_Total.Any(total => total.Code == total_code)).WithErrorCode("Bad Request : Missing 'total' code in order_total")
                .WithMessage($"Request body's Order_total do not contain any code with '{total_code}'.");

            // 8. Check database contain the AcSolvaDexPayment table.
            RuleFor(r => r).Must(r => CheckAcAcSolvaDexPaymentTableExist()).WithErrorCode("Bad Request: Database not update to latest")
                .WithMessage($"Database do not contain table 'AcSolvaDexPayment', please run the latest script.");

            // 9: Check OrderMaster.DeliveryType Parameter's Value is "SelfPickUp" or "ExpressDelivery" since the DB column is not string type".
            string deliveryTypeFormat = $"Invalid DeliveryType: Please use 'SelfPickUp' or 'ExpressDelivery' (case sentitive) in 'DeliveryType' field.";

            // Only DeliveryTypeEnum.None is rejected. Any other enum value passes.
            RuleFor(request => request.createCashSaleMRequestBody.order_master_detail.DeliveryType).Must(DeliveryType => DeliveryType != Enum.DeliveryTypeEnum.None).WithMessage((request, deliveryType) => string.Format(deliveryTypeFormat, deliveryType.ToString()))
                .WithErrorCode("Bad Request - Invalid Delivery Type.");
        }

        /// <summary>
        /// Registers its rule in the constructor's sequence, so the null check for order_product is
        /// added before the rules that read its elements.
        /// </summary>
        private void CheckOrder_Product_NotNull()
        {
            RuleFor(request => request.createCashSaleMRequestBody.order_product).NotNull().WithMessage("order_product must not be null. Must atleast contain one product detail.")
                .WithErrorCode("Bad Request");
        }

        /// <summary>
        /// Every rule reads createCashSaleMRequestBody's members, so a null body is caught here
        /// first and the registered rules are skipped entirely.
        /// </summary>
        public override ValidationResult Validate(ValidationContext<CreateCashSaleMRequest> instance)
        {          
            // The JSON shape in this message shows the wrapper property the client must send.
            string detail = "CreateCashSaleMRequestBody is null. Check request json body is format of {\"createCashSaleMRequestBody\": {...}}";

            if (instance.InstanceToValidate.createCashSaleMRequestBody == null)
            {
                // This failure carries only a property name and message, with no error code,
                // unlike the rule-based failures.
                var failures = new ValidationFailure[] { new ValidationFailure(propertyName: nameof(CreateCashSaleMRequest), errorMessage: detail) };

                return new ValidationResult(failures);
            }

            // A non-null body runs every registered rule through the base validator.
            return base.Validate(instance);
        }

        /// <summary>
        /// Runs once per order_product element, so a request with three products opens three
        /// connections and performs three lookups.
        /// </summary>
        private bool CheckProduct_Order_Barcode_IsExist(Order_Product product)
        {
            // Open Database Connection
            using (var db = _dbConnectionFactory.OpenDbConnection())
            {
                // Get stock by barcode
                var stockRepo = new ServiceInterface.Repository.StockRepo(db);
                // Trimming means a padded barcode such as '  ABC ' is looked up as 'ABC'.
                var rspBarcode = product.BarCode.Trim();
                // A null result from the repository means no stock row matches, and that fails the
                // rule for this product.
                var getAcStkAll = stockRepo.GetStockByBarcode(rspBarcode);

                // Check the the requested barcodes is found in db
                if (getAcStkAll == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The rule calling this targets the whole request, so the check runs on every validation
        /// that reaches the base rules, whatever the request contains.
        /// </summary>
        private bool CheckAcAcSolvaDexPaymentTableExist()
        {
            // Open Database Connection
            using (var db = _dbConnectionFactory.OpenDbConnection())
            {
                var AcPaymentMethodRepo = new ServiceInterface.Repository.AcSolvaDexPaymentRepo(db);

                // The repository decides how table existence is detected. A false result fails the
                // rule with the database-update message.
                return AcPaymentMethodRepo.CheckTableExist();
            }
        }
    }
}
