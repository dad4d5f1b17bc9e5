using ServiceStack.Data;
using ServiceStack.FluentValidation;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceModel.Validators
{
    /// <summary>
    /// Validates a CreateDirectCashSales request. Database-backed checks run only on the fields
    /// that passed the earlier null and empty guards.
    /// </summary>
    public class CreateDirectCashSalesRequestValidator : AbstractValidator<CreateDirectCashSales>
    {
        /// <summary>
        /// Both injected properties are read only when the rule lambdas run, so they must be set
        /// before Validate is called, not at construction.
        /// </summary>
        public IOrder_MasterValidator order_MasterValidator { get; set; }
        public IDbConnectionFactory _dbConnectionFactory { get; set; }

        public CreateDirectCashSalesRequestValidator()
        {
            // Each rule chain stops at its first failure, so the Length check on OrderDetail never
            // runs on a null array.
            CascadeMode = CascadeMode.Stop;
            RuleFor(Request => Request.OrderMaster)
                .NotNull()
                .WithErrorCode("400 Bad Request")
                .WithMessage("OrderMaster is null. OrderMaster can not be null.");
            // The When guard keeps a null OrderMaster from being dereferenced. A null Remark
            // passes without a length check.
            RuleFor(request => request.OrderMaster.Remark)
                .Must(remark => order_MasterValidator.RemarkLengthLimit(remark))
                .When(request => request.OrderMaster != null && request.OrderMaster.Remark != null)//Only validate OrderMaster Remark is not null
                .WithErrorCode("Bad Request - Remark field exceed max")
                .WithMessage("OrderMaster's Remark Field length is larger than 100 characters");
            // A null or empty TableNo passes. Only a supplied value is looked up in the POS table.
            RuleFor(Request => Request.OrderMaster.TableNo)
                .Must(tableNo => CheckTableNoExist(tableNo))
                .When(Request => Request.OrderMaster != null && !string.IsNullOrEmpty(Request.OrderMaster.TableNo))
                .WithErrorCode("Bad Request - TableNo not Exist")
                .WithMessage("OrderMaster's TableNo do not exist in POS table.");
            //When status = C O no need to validate orderpayment because concalled or first order concept(no orderdetail)
            When(request => request.OrderMaster != null && request.OrderMaster.Status != "C" && request.OrderMaster.Status != "O", () =>
            {
                //Validate OrderPayment(Optional)
                //OrderPayment will be null when sales invoice create is not the first invoice of the day/shift 
                //because fields such as TableNo and CreateBy will be empty in OrderMaster without any OrderPayment
                RuleForEach(request => request.OrderPayment)
                    .Must(payment => CheckPaymentCodeExists(payment.PaymentCode))
                    .When(request => request.OrderPayment != null && request.OrderPayment.Length != 0)
                    .WithMessage("OrderPayment's PaymentCode does not exist in AcPayment table.");

                //Validate OrderDetail(Compulsory. Sales invoice must have atleast one product)
                CheckOrder_Product_NotNull();
                // This needs a non-null array with at least one element.
                RuleFor(request => request.OrderDetail)
                    .NotNull() //First check OrderDetail not null
                    .WithErrorCode("Bad Request")
                    .WithMessage("OrderDetail cannot be null.")
                    .Must(details => details.Length != 0)
                    .WithErrorCode("Bad Request")
                    .WithMessage("OrderDetail array must contain at least one product detail.");
                //OrderDetail's Barcode cannot be null or empty & By passing in the Barcode then it need to be exist in product table  
                RuleForEach(request => request.OrderDetail).ChildRules(detail =>
                {
                    // NotEmpty rejects null, empty and whitespace-only barcodes. The item
                    // description is added to the message so the failing line can be found.
                    detail.RuleFor(d => d.Barcode)
                        .NotEmpty()
                        .WithErrorCode("Bad Request - Missing barcode")
                        .WithMessage(d => "OrderDetail's barcode is null, whitespace, or empty. OrderDetail's description: " + d.Description);
                    //Validate OrderDetail's Barcode exist in product table
                    detail.RuleFor(d => d)
                        .Must(d => CheckProduct_Order_Barcode_IsExist(d))
                        .WithErrorCode("Bad Request - Barcode/MultiBarcode do not exist in database")
                        .WithMessage(d => "OrderDetail's Barcode/MultiBarcode does not exist in database. OrderDetail's Description: '" + d.Description + "' Error Barcode: '" + d.Barcode + "'")
                        .When(d => !string.IsNullOrWhiteSpace(d.Barcode));
                });
            });
        }

        /// <summary>
        /// Returns the repository's answer for this table number.
        /// </summary>
        private bool CheckTableNoExist(string tableNo)
        {
            using var _dbConnection = _dbConnectionFactory.OpenDbConnection();
            POSTableRepo posTableRepo = new POSTableRepo(_dbConnection);
            bool IsAcPOSTableExist = posTableRepo.IsAcPOSTableExist(tableNo);
            return IsAcPOSTableExist;
        }

        /// <summary>
        /// Returns true only when a payment record is found for the code.
        /// </summary>
        public bool CheckPaymentCodeExists(string paymentCode)
        {
            using var _dbConnection = _dbConnectionFactory.OpenDbConnection();

            AcPaymentRepo acPaymentRepo = new AcPaymentRepo(_dbConnection);
            var acpayment = acPaymentRepo.GetByPaymentCode(paymentCode);
            return (acpayment != null);
        }

        private void CheckOrder_Product_NotNull()
        {
            RuleFor(request => request.OrderDetail).NotNull()
                .WithErrorCode("Bad Request")
                .WithMessage("OrderDetail must not be null. Must atleast contain one product detail.");
        }

        /// <summary>
        /// Called only for barcodes that are not null or whitespace, so Trim here cannot meet a
        /// null.
        /// </summary>
        private bool CheckProduct_Order_Barcode_IsExist(DirectOrderDetailItem product)
        { //Incoming Barcode can be master barcode or multibarcode
            using var _dbConnection = _dbConnectionFactory.OpenDbConnection();

            StockRepo stockRepo = new StockRepo(_dbConnection);

            // Surrounding spaces are removed so a padded barcode still matches.
            string Barcode = product.Barcode.Trim();
            var stock = stockRepo.GetStockByBarcode(Barcode);//Find in both Ac_MultiBarcode and Ac_Master_Stk

            if (stock == null)
            {
                return false;
            }
            return true;
        }
    }
}
