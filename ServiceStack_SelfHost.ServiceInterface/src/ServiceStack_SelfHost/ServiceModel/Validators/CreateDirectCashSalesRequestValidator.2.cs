/*
 * Validates a CreateDirectCashSales request before it is processed. It always requires an
 * OrderMaster and checks its Remark length and TableNo when present. It checks payments and order
 * details only when the OrderMaster status is neither "C" nor "O". The table, payment-code and
 * barcode checks each open their own database connection through the injected factory. Both public
 * properties must be assigned before validation runs, because the rule lambdas read them at that
 * time, not at construction.
 */
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceModel.Enum;
using ServiceStack.FluentValidation;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    public class CreateDirectCashSalesRequestValidator : AbstractValidator<CreateDirectCashSales>
    {
        /// <summary>
        /// Supplies the Remark length rule; read only when Validate runs.
        /// </summary>
        public IOrder_MasterValidator order_MasterValidator { get; set; }
        public ServiceStack.Data.IDbConnectionFactory _dbConnectionFactory { get; set; }

        /// <summary>
        /// Rules are registered once here; their lambdas run on every Validate call.
        /// </summary>
        public CreateDirectCashSalesRequestValidator()
        {
            // Within a rule chain, the first failure stops the rest. For OrderDetail below, a null
            // array fails NotNull, so the Length check is never evaluated on null.
            CascadeMode = CascadeMode.Stop;
            RuleFor(Request => Request.OrderMaster).NotNull().WithErrorCode("400 Bad Request").WithMessage("OrderMaster is null. OrderMaster can not be null."); //Must has OrderMaster

            // The When guard means a null OrderMaster or null Remark never reaches
            // RemarkLengthLimit.
            RuleFor(request => request.OrderMaster.Remark).Must(remark => order_MasterValidator.RemarkLengthLimit(remark)).When(request => request.OrderMaster != null && request.OrderMaster.Remark != null).WithErrorCode("Bad Request - Remark field exceed max")
                .WithMessage("OrderMaster's Remark Field length is larger than 100 characters"); //Remark not exceed max

            // Null or empty TableNo is accepted without a database lookup.
            RuleFor(Request => Request.OrderMaster.TableNo).Must(tableNo => CheckTableNoExist(tableNo)).When(Request => Request.OrderMaster != null && !string.IsNullOrEmpty(Request.OrderMaster.TableNo)).WithErrorCode("Bad Request - TableNo not Exist")
                .WithMessage("OrderMaster's TableNo do not exist in POS table.");

            When(request => request.OrderMaster != null && request.OrderMaster.Status != "C" && request.OrderMaster.Status != "O", () =>
            {
                // Every payment's code is checked; an empty or null array has nothing to check.
                RuleForEach(request => request.OrderPayment).Must(payment => CheckPaymentCodeExists(payment.PaymentCode)).When(request => request.OrderPayment != null && request.OrderPayment.Length > 0).WithMessage("OrderPayment's PaymentCode does not exist in AcPayment table.");

                CheckOrder_Product_NotNull();

                // OrderDetail may be reported twice when null, once from this rule and once from
                // the helper above.
                RuleFor(request => request.OrderDetail).NotNull().WithErrorCode("Bad Request").WithMessage("OrderDetail cannot be null.")
                    .Must(details => details.Length > 0).WithErrorCode("Bad Request").WithMessage("OrderDetail array must contain at least one product detail.");

                RuleForEach(request => request.OrderDetail)
                    .ChildRules(detail =>
                    {
                        // A whitespace-only barcode fails here and is excluded from the lookup
                        // rule below.
                        detail.RuleFor(d => d.Barcode).NotEmpty().WithErrorCode("Bad Request - Missing barcode").WithMessage(d => "OrderDetail's barcode is null, whitespace, or empty. OrderDetail's description: " + d.Description);

                        // Validates the whole detail so the message can include both Description
                        // and Barcode.
                        detail.RuleFor(d => d).Must(d => CheckProduct_Order_Barcode_IsExist(d)).When(d => !string.IsNullOrWhiteSpace(d.Barcode)).WithErrorCode("Bad Request - Barcode/MultiBarcode do not exist in database")
                            .WithMessage(d => "OrderDetail's Barcode/MultiBarcode does not exist in database. OrderDetail's Description: '" + d.Description + "' Error Barcode: '" + d.Barcode +"'");
                    });
            });
        }

        /// <summary>
        /// Returns whatever the repository reports for the given table number.
        /// </summary>
        private bool CheckTableNoExist(string tableNo)
        {
            // The connection opened here is disposed when the check returns.
            using var dbConnection = _dbConnectionFactory.OpenDbConnection();
            POSTableRepo tableRepo = new POSTableRepo(dbConnection); 
            return tableRepo.IsAcPOSTableExist(tableNo);
        }

        /// <summary>
        /// A payment code is valid when the repository finds a record for it.
        /// </summary>
        public bool CheckPaymentCodeExists(string paymentCode)
        {                        
            using var dbConnection = _dbConnectionFactory.OpenDbConnection();
            AcPaymentRepo acPaymentRepo = new AcPaymentRepo(dbConnection);
            return acPaymentRepo.GetByPaymentCode(paymentCode) != null;
        }

        private void CheckOrder_Product_NotNull()
        {
            RuleFor(request => request.OrderDetail).NotNull().WithErrorCode("Bad Request")
                .WithMessage("OrderDetail must not be null. Must atleast contain one product detail.");
        }

        /// <summary>
        /// Called only for non-whitespace barcodes, so the Trim below never sees null.
        /// </summary>
        private bool CheckProduct_Order_Barcode_IsExist(DirectOrderDetailItem product)
        {
            // This opens a connection for each detail line and disposes it when the check returns.
            using var dbConnection = _dbConnectionFactory.OpenDbConnection();
            StockRepo stockRepo = new StockRepo(dbConnection);
            // Surrounding spaces are dropped, so " A1 " is looked up as "A1".
            string barcode = product.Barcode.Trim();
            var stock = stockRepo.GetStockByBarcode(barcode);
            if (stock == null)
            {
                return false;
            }
            return true;
        }
    }
}
