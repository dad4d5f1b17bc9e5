/*
 * Holds system settings, with most yes/no flags kept as raw strings behind write-only properties.
 * Get methods read those strings back as a bool, a date or an enum, so callers set the stored text
 * and read only the meaning. The tax date-range properties are plain DateTime values that nothing
 * in this class compares with the flags or with any date.
 */
using System;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    /// <summary>
    /// System-wide settings. Flags are stored as strings and read through Get methods, because
    /// their getters are private.
    /// </summary>
    public class SysSetting
    {
        public string SolvaDexTerminal { get; set; }

        public string SolvadexNewOrder { get; set; }

        public string AcStockIDShipping { get; set; }

        public string AcStockUOMIDShipping { get; set; }

        public string SolvaDexVendor { get; set; }

        public string SolvaDexOrderIsEnableSoundNotification { get; set; }

        public string SolvaDexOrderSoundNotificationFilePath { get; set; }

        public string GrabFoodOrderIsEnableSoundNotification { get; set; }

        public string GrabFoodOrderSoundNotificationFilePath { get; set; }

        public string GrabMartOrderIsEnableSoundNotification { get; set; }

        public string GrabMartOrderSoundNotificationFilePath { get; set; }

        public string WebApiTerminal { get; set; }

        public string WebApiPOSFolderPath { get; set; }

        /// <summary>
        /// Write-only, so the unparsed text cannot be read from outside. GetBusinessCutOffDate is
        /// its only reader.
        /// </summary>
        public string BusinessCutOffDate { private get; set; }

        /// <summary>
        /// Falls back to today's date when the stored value is null, empty or cannot be parsed. For
        /// example, "abc" gives today.
        /// </summary>
        public DateTime GetBusinessCutOffDate()
        {
            var tryParseWithDefualt = this.BusinessCutOffDate;

            // TryParse follows the current culture, so the same text can give different dates
            // under different regional settings. A value that parses keeps any time of day it
            // contains.
            if (!DateTime.TryParse(tryParseWithDefualt, out var parse))
            {
                // DateTime.Today is midnight of the local date, so the fallback has no time-of-day
                // part.
                parse = DateTime.Today;
            }

            return parse;
        }

        /// <summary>
        /// Follows the same write-only pattern, and GetIsEnableSLT is its only reader.
        /// </summary>
        public string IsEnableSLT { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// This and the flag readers below are true only for an exact, case-sensitive "Y". Both "y"
        /// and null give false.
        /// </summary>
        public bool GetIsEnableSLT()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.IsEnableSLT == "Y";
        }

        public string IsEnableSVT { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetIsEnableSVT()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.IsEnableSVT == "Y";
        }

        /// <summary>
        /// These bounds are plain values, and this class never checks that a From date comes before
        /// its To date.
        /// </summary>
        public DateTime SLTEffectiveFromDate { get; set; }

        public DateTime SLTEffectiveToDate { get; set; }

        public DateTime SVTEffectiveFromDate { get; set; }

        public DateTime SVTEffectiveToDate { get; set; }

        public string SSTManualActivation { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetIsSSTManualActivation()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.SSTManualActivation == "Y";
        }

        public string IsPriceSSTExclusive { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetIsPriceSSTExclusive()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.IsPriceSSTExclusive == "Y";
        }

        public string IsGSTEnable { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetIsGSTEnable()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.IsGSTEnable == "Y";
        }

        public DateTime GSTEffectiveDate { get; set; }

        public DateTime GSTEffectiveToDate { get; set; }

        public string sOnGST { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetsOnGST()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.sOnGST == "Y";
        }

        /// <summary>
        /// A plain number, and nothing in this class ties it to IsGSTEnable or sOnGST.
        /// </summary>
        public float dGSTPercent { get; set; }

        public string PrintByQty { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetPrintByQty()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.PrintByQty == "Y";
        }

        /// <summary>
        /// Unlike the other flags, this is a number rather than a "Y"/"N" string, so it is read
        /// through the switch below. An unset value is 0, which maps to DontPrint.
        /// </summary>
        public int HoldPrint { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Maps 0, 1 and 2 to the hold-print modes. Any other number, such as 5 or -1, gives
        /// DontPrint.
        /// </summary>
        public SysSettingHoldPrintEnum GetHoldPrintSetting()
#pragma warning restore IDE1006 // Naming Styles
        {
            // Case 0 and the default branch both return DontPrint, so an unknown code falls back
            // to no printing instead of throwing.
            switch (this.HoldPrint)
            {
                case 0:
                    return SysSettingHoldPrintEnum.DontPrint;
                case 1:
                    return SysSettingHoldPrintEnum.PrintHoldSaleAllItem;
                case 2:
                    return SysSettingHoldPrintEnum.PrintHoldSaleNewItem;
                default:
                    return SysSettingHoldPrintEnum.DontPrint;
            }
        }

        /// <summary>
        /// GetHoldPrintMulti reads this with the same exact "Y" test as the other flags.
        /// </summary>
        public string HoldPrintMulti { private get; set; }

#pragma warning disable IDE1006 // Naming Styles
        public bool GetHoldPrintMulti()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.HoldPrintMulti == "Y";
        }
    }
}
