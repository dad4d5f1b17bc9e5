/*
 * Answers three license questions by trying each product name in turn and stopping at the first
 * that passes. Each check makes a fresh SmartLicenseReader, looks up the license by that name, and
 * reads one value, so the checks are independent and may pass on different products.
 */
using System.Collections.Generic;
using SLR;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    public class SmartLicenseWebAPIReader
    {
        /// <summary>
        /// The order sets which product is tried first; a later entry is read only if the earlier
        /// ones fail.
        /// </summary>
        readonly List<string> _productList = new List<string>() { "TouchPOS", "TouchFNB" };

        public bool IsLicenseActive()
        {
            var isLicenseActive = false;
            foreach (var productName in _productList)// as long as ones of the product is active, it's ok.
            {
                var slr = new SmartLicenseReader();

                ReadLicenseFile(slr, productName);

                isLicenseActive = slr.POS_Web_API();
                if (isLicenseActive) break;   // as long as ones of the product is active, it's ok. so break if found.
            }
            // With an empty product list, or no product passing, this stays false.
            return isLicenseActive;
        }

        public bool CheckCoverPlus()
        {
            var hasCoverPlus = false;
            foreach (var productName in _productList)
            {
                var slr = new SmartLicenseReader();

                ReadLicenseFile(slr, productName);

                hasCoverPlus = slr.CoverIsCoverPlus();
                if (hasCoverPlus) break;
            }
            return hasCoverPlus;
        }

        public bool CheckCoverPlusIsActive()
        {
            var isCoverPlusActive = false;
            foreach (var productName in _productList)
            {
                var slr = new SmartLicenseReader();

                ReadLicenseFile(slr, productName);

                var daysToExpire = slr.CoverDaysToExpire();
                // Only a positive day count counts as active; a count of 0 or below gives false.
                isCoverPlusActive = (daysToExpire > 0);
                if (isCoverPlusActive)
                    break;
            }
            return isCoverPlusActive;
        }

        private void ReadLicenseFile(SmartLicenseReader smartLicenseReader, string productName)
        {
            smartLicenseReader.FindLicenseByName(productName);
        }

    }
}
