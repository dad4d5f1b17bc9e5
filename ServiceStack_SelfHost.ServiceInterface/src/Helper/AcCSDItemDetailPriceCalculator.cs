using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Data;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// Class calculates correctly rounded AcCSD's subtotal, total price without tax and item amount with tax or their items' counterparts.
    /// </summary>
    public class AcCSDItemDetailPriceCalculator
    {
        private IDbConnection db;
        /// <summary>
        /// Item Detail's unit price (not inclusive of tax).
        /// </summary>
        float _price;
        /// <summary>
        /// Item Detail's quantity.
        /// </summary>
        int _quantity;
        /// <summary>
        /// Item Detail's total discount amount (not inclusive of tax) after rounding.
        /// </summary>
        float _discount;
        /// <summary>
        /// Item Detail's tax.
        /// </summary>
        string _taxCode;
        /// <summary>
        /// Item Detail's total discount amount (inclusive of tax) after rounding.
        /// </summary>
        float _totalDiscountAfterTax;
        /// <summary>
        /// Item Detail's unit price (not inclusive of tax).
        /// </summary>
        public float Price { get { return _price; } set { _price = value; } }
        /// <summary>
        /// Item Detail's quantity.
        /// </summary>
        public int Quantity { get { return _quantity; } set { _quantity = value; } }
        /// <summary>
        /// Item Detail's total discount amount (not inclusive of tax) after rounding.
        /// </summary>
        public float Discount { get; private set; }
        /// <summary>
        /// Item Detail's tax.
        /// </summary>
        public string TaxCode { get { return _taxCode; } set { _taxCode = value; } }
        /// <summary>
        /// Item Detail's tax percentage.
        /// </summary>
        public float TaxRatePercent { get; set; }
        /// <summary>
        /// Item Detail's tax amount that was calculated from (Price * Quantity - TotalDiscountBeforeTax) * TaxRate.
        /// </summary>
        public float TaxAmount { get; private set; }
        /// <summary>
        /// Item Detail's unit price (inclusive of tax) that was calculated from Price * (1 + TaxRatePercent).
        /// </summary>
        public float PriceWithTax { get; private set; }
        /// <summary>
        /// Item Detail's SubTotal (not inclusive of tax).
        /// </summary>
        public float itemTotalWithoutDiscount { get; private set; }
        /// <summary>
        /// Item Detail's SubTotal (not inclusive of tax).
        /// </summary>
        public float ItemTotal { get; private set; }
        /// <summary>
        /// Item Detail's Amount (inclusive of tax).
        /// </summary>
        public float ItemTotalWithTax { get; private set; }
        /// <summary>
        /// Item Detail's Total discount (before tax) after rounding.
        /// </summary>
        public float TotalDiscountBeforeTax { get; private set; }
        /// <summary>
        /// Item Detail's Total discount (after tax) after rounding.
        /// </summary>
        public float TotalDiscountAfterTax { get { return _totalDiscountAfterTax; } set { _totalDiscountAfterTax = value; } }

        /// <summary>
        /// All derived properties are computed once here. Later use of the Price, Quantity or
        /// TaxCode setters does not recompute them.
        /// </summary>
        public AcCSDItemDetailPriceCalculator(IDbConnection db, float price, float totalDiscountBeforeTax, int quantity, string taxCode)
        {
            this.db = db;

            Price = price;
            Quantity = quantity;
            TotalDiscountBeforeTax = totalDiscountBeforeTax;
            TaxCode = taxCode;
            CalculateProperties();
        }

        /// <summary>
        /// The tax rate must be set first because every later step reads TaxRatePercent.
        /// TotalDiscountAfterTax must come before ItemTotalWithTax, which subtracts it.
        /// </summary>
        private void CalculateProperties()
        {
            CalculateTaxRateByTaxCode(db, TaxCode);
            CalculateTotalDiscountAfterTax();
            CalculateDiscountWithoutTax();
            CalculatePriceWithTax();
            CalculateTotalPriceWithoutTaxWithoutDiscount();
            CalculateItemTotal();
            CalculateItemTotalWithTax();
            CalculateTaxAmount();
        }

        /// <summary>
        /// A null or empty tax code takes the system GST percent when GST is on, otherwise 0. Any
        /// other code takes its rate from the tax table.
        /// </summary>
        private void CalculateTaxRateByTaxCode(IDbConnection db, string taxCode)
        {
            if (string.IsNullOrEmpty(taxCode))
            {
                float taxRate = 0;
                SysSettingRepo sysSettingRepo = new SysSettingRepo(db);
                SysSetting sysSetting = sysSettingRepo.GetFirstSysSetting();

                if (sysSetting.GetsOnGST())
                {
                    taxRate = sysSetting.dGSTPercent;
                }
                this.TaxRatePercent = taxRate;
            }
            else
            {
                AcGstTaxRepo acGstTaxRepo = new AcGstTaxRepo(db);

                if (string.IsNullOrEmpty(taxCode))
                {
                    this.TaxRatePercent = 0;
                }
                else
                {
                    this.TaxRatePercent = acGstTaxRepo.GetTaxRateByTaxCode(taxCode);
                }
            }
        }

        private void CalculatePriceWithTax()
        {
            // e.g. Price 10 at TaxRatePercent 6 gives 10 * 1.06 = 10.60.
            float priceWithTax = Price * (1 + TaxRatePercent / 100);
            this.PriceWithTax = GetRoundToDecimalDigits(priceWithTax, 2);
        }

        private void CalculateTotalPriceWithoutTaxWithoutDiscount()
        {
            // Unlike the other totals, this one is left unrounded and ignores the discount.
            itemTotalWithoutDiscount = Price * Quantity;
        }

        //subtotal
        /// <summary>
        /// Amount excluding tax after discount.
        /// </summary>
        /// <returns>
        /// e.g Price * Quantity - TotalDiscountBeforeTax
        /// </returns>
        private float CalculateItemTotal()
        {
            // e.g. 3 * 4.99 - 1.00 = 13.97.
            float itemTotal = (Price * Quantity) - TotalDiscountBeforeTax;
            ItemTotal = GetRoundToDecimalDigits(itemTotal, 2);
            return ItemTotal;
        }

        private void CalculateItemTotalWithTax()
        {
            // Tax is applied to the gross amount before the tax-inclusive discount is taken off.
            // e.g. Price 10, Quantity 2, rate 6, discount 2: 21.20 - 2.12 = 19.08.
            float itemTotalWithTax = Price * Quantity * (1 + TaxRatePercent / 100) - TotalDiscountAfterTax;
            ItemTotalWithTax = GetRoundToDecimalDigits(itemTotalWithTax, 2);
        }

        private void CalculateDiscountWithoutTax()
        {
            Discount = TotalDiscountBeforeTax;
        }

        private void CalculateTotalDiscountAfterTax()
        {
            float totalDiscountAfterTax = TotalDiscountBeforeTax * (1 + TaxRatePercent / 100);
            // Keeping 8 digits means ItemTotalWithTax is rounded only once, at 2 digits. e.g. a
            // discount of 1.25 at 6% stays 1.325 here rather than 1.33.
            _totalDiscountAfterTax = GetRoundToDecimalDigits(totalDiscountAfterTax, 8);
        }

        private void CalculateTaxAmount()
        {
            // e.g. (10 * 2 - 2) * 6 / 100 = 1.08.
            float taxAmount = (Price * Quantity - TotalDiscountBeforeTax) * TaxRatePercent / 100;
            TaxAmount = GetRoundToDecimalDigits(taxAmount, 2);
        }

        /// <summary>
        /// Rounds the value to the given number of decimal digits, midpoints away from zero.
        /// </summary>
        private float GetRoundToDecimalDigits(float inputValue, int numberOfDecimalDigits)
        {
            // The float is widened to double before rounding, so a value written as 2.675f is
            // stored just below the midpoint and rounds to 2.67.
            return (float)Math.Round(inputValue, numberOfDecimalDigits, MidpointRounding.AwayFromZero);
        }
    }
}
