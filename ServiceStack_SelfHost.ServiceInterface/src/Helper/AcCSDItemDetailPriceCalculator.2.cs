using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Data;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// Works out a line item's tax, discounts and totals once, in the constructor; changing Price,
    /// Quantity or TaxCode later does not recalculate anything.
    /// </summary>
    public class AcCSDItemDetailPriceCalculator
    {         
        IDbConnection db;
        //user input
        float _price;
        int _quantity;
        float _discount;
        string _taxCode;
        float _totalDiscountAfterTax;


        /// <summary>
        /// Unitary Price, single price.
        /// </summary>
        public float Price { get { return _price; } set { _price = value; } }

        public int Quantity { get { return _quantity; } set { _quantity = value; } }
        /// <summary>
        /// DiscountAmount BeforeTax.
        /// </summary>
        public float Discount { get; private set; }
        /// <summary>
        /// Refer Table AcGstTax. When creating item use AcGstTax code, 
        /// otherwise will use sysSetting's GST rate.
        /// </summary>
        public string TaxCode { get { return _taxCode; } set { _taxCode = value; } }
        /// <summary>
        /// Tax Rate:  20 means 20%
        /// </summary>
        public float TaxRatePercent { get; set; }
        /// <summary>
        /// TaxAmount Calculated
        /// </summary>
        public float TaxAmount { get; private set; }
        /// <summary>
        /// Price including Tax
        /// </summary>
        public float PriceWithTax { get; private set; }

        public float itemTotalWithoutDiscount { get; private set; } //item.TotalWithoutTax
        /// <summary>
        /// System Total to be store separately( Action may be required to ensure total match with the discount. )
        /// </summary>
        public float ItemTotal { get; private set; }
        /// <summary>
        /// System Total with Tax
        /// </summary>
        public float ItemTotalWithTax { get; private set; }

        /// <summary>
        /// ItemTotal Discount. Assigned Proportional to PriceBeforeTax.
        /// </summary>
        public float TotalDiscountBeforeTax { get; private set; }
        /// <summary>
        /// ItemTotal Discount include Tax.
        /// </summary>
        public float TotalDiscountAfterTax
        {
            get { return _totalDiscountAfterTax; }
            set { _totalDiscountAfterTax = value; }
        }



        /// <summary>
        /// Calculate ItemTotal Cost.
        /// </summary>
        /// <param name="price">Unit Price</param>
        /// <param name="totalDiscountBeforeTax">discount BeforeTax</param>
        /// <param name="quantity"></param>
        public AcCSDItemDetailPriceCalculator(IDbConnection db, float price, float totalDiscountBeforeTax, int quantity, string taxCode)
        {
            this.db = db;
            this.Price = price;
            this.Quantity = quantity;
            this.TotalDiscountBeforeTax = totalDiscountBeforeTax;
            this.TaxCode = taxCode;
            CalculateProperties();
        }


        private void CalculateProperties()
        {
            // The tax rate must be set first; every later step reads TaxRatePercent.
            this.CalculateTaxRateByTaxCode(db, TaxCode);


            this.CalculateTotalDiscountAfterTax();
            this.CalculateDiscountWithoutTax();
            this.CalculatePriceWithTax();
            this.CalculateTotalPriceWithoutTaxWithoutDiscount();
            this.CalculateItemTotal();
            this.CalculateItemTotalWithTax();
            this.CalculateTaxAmount();

        }

        private void CalculateTaxRateByTaxCode(IDbConnection db, string taxCode)
        {
            // With no tax code the rate is dGSTPercent when GetsOnGST is true, otherwise 0.
            if (String.IsNullOrEmpty(taxCode))
            {
                float TaxRatePercent = 0;//default 0
                SysSettingRepo sysSettingRepo = new SysSettingRepo(db);
                SysSetting sysSetting = sysSettingRepo.GetFirstSysSetting();
                if (sysSetting.GetsOnGST())
                {
                    TaxRatePercent = sysSetting.dGSTPercent;
                }
                //Not using tax code
                this.TaxRatePercent = TaxRatePercent;
                return;

            }
            var gstTaxRepo = new AcGstTaxRepo(db);

            this.TaxRatePercent = gstTaxRepo.GetTaxRateByTaxCode(taxCode);
        }

        private void CalculatePriceWithTax()
        {
            // Example: price 10 at 6% gives 10.60.
            float priceWithTax = (this.Price * (1 + TaxRatePercent / 100));
            PriceWithTax = GetRoundToDecimalDigits(priceWithTax, 2);
        }
        private void CalculateTotalPriceWithoutTaxWithoutDiscount()
        {
            //posItem.TotalWithoutTax posItem.TotalWithTax
            itemTotalWithoutDiscount = (this.Price * Quantity);
        }

        /// <summary>
        /// TotalDiscountBeforeTax must calculated beforehand
        /// </summary>
        /// <returns></returns>
        private float CalculateItemTotal()
        {
            //posItem.Total DiscountAmount
            float itemTotal = (this.Price * Quantity) - TotalDiscountBeforeTax;
            ItemTotal = GetRoundToDecimalDigits(itemTotal, 2);
            return ItemTotal;
        }

        private void CalculateItemTotalWithTax()
        {
            //posItem.TotalWithTax (include Tax Amount, TotalDiscountAfterTax
            float itemTotalWithtax = (this.Price * Quantity) * (1 + TaxRatePercent / 100) - TotalDiscountAfterTax;
            ItemTotalWithTax = GetRoundToDecimalDigits(itemTotalWithtax, 2);
        }

        /// <summary>
        /// posItem.DiscountWithoutTax
        /// </summary>
        /// <returns></returns>
        private void CalculateDiscountWithoutTax()
        {
            this.Discount = TotalDiscountBeforeTax;

        }

        private void CalculateTotalDiscountAfterTax()
        {
            float totalDiscountAfterTax = TotalDiscountBeforeTax * (1 + TaxRatePercent / 100);
            // Kept to 8 decimals, not 2, so the rounding happens only once, in the line total.
            this._totalDiscountAfterTax = GetRoundToDecimalDigits(totalDiscountAfterTax, 8);

        }
        private void CalculateTaxAmount()
        {
            //posItem.TaxAmount
            float taxAmount = ((Price * Quantity) - TotalDiscountBeforeTax) * TaxRatePercent / 100;
            TaxAmount = GetRoundToDecimalDigits(taxAmount, 2);
        }


        private float GetRoundToDecimalDigits(float inputValue, int numberOfDecimalDigits)
        {
            // Halves round away from zero, but because the value is a float, a figure that looks
            // like 2.675 may already sit just below the midpoint and round down.
            return ((float)Math.Round(inputValue, numberOfDecimalDigits, MidpointRounding.AwayFromZero));
        }
    }
}
