/*
 * Reads the tax settings, the default tax accounts and the tax rates from the database once, in
 * the constructor, and exposes the results through read-only properties. Instance builds a shared
 * cached object on first use, and only ResetInstance replaces it, so every caller sees the values
 * as they were at the last build. The constructor sets defaults and then takes one of two paths.
 * When either tax is enabled and in date, it flags each in-date tax and loads its codes and rates.
 * Otherwise it leaves both flags at "N" but still loads the codes, rates and price mode.
 */
using System;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// Holds the Malaysian sales and service tax settings, read once from SysSetting, Acdefacc and
    /// the tax table when constructed.
    /// </summary>
    public class SSTMalaysiaHelper
    {
        /// <summary>
        /// The connection handed in at construction; both repositories built in the constructor
        /// share it, so it must be usable while the constructor runs.
        /// </summary>
        private IDbConnection _db;

        /// <summary>
        /// Shared by all callers; only the two static methods below assign it.
        /// </summary>
        private static SSTMalaysiaHelper _instance = null;

        private SysSettingRepo _sysSettingRepo = null;
        private SysSetting _sysSetting = null;
        private Acdefacc _acDefAcc = null;
        private SysCompanyProfile _sysCompanyProfile = null;
        private AcGstTaxRepo _acGstTaxRepo = null;

        /// <summary>
        /// Copied from GetIsSSTManualActivation on both constructor paths, so it reflects the
        /// setting even when tax is off.
        /// </summary>
        private bool _SSTManualActivationEnable;
        public bool SSTManualActivationEnable
        {
            get
            {
                return _SSTManualActivationEnable;
            }
        }

        private bool _SSTEnable;
        public bool SSTEnable
        {
            get
            {
                return _SSTEnable;
            }
        }

        /// <summary>
        /// Holds "Y" or "N" rather than a bool; it is "Y" only when service tax is enabled and
        /// today lies within its dates.
        /// </summary>
        private string _SSTSVTEnable;
        public string SSTSVTEnable
        {
            get
            {
                return _SSTSVTEnable;
            }
        }

        private string _SSTSLTEnable;
        public string SSTSLTEnable
        {
            get
            {
                return _SSTSLTEnable;
            }
        }

        /// <summary>
        /// Never left at its default after construction: the in-date path sets it from whichever
        /// tax is in date, and the other path uses the service tax start date.
        /// </summary>
        private DateTime _SSTEffectiveDate;
        public DateTime SSTEffectiveDate
        {
            get
            {
                return _SSTEffectiveDate;
            }
        }


        /// <summary>
        /// Assigned together with _SSTEnable on both constructor paths, so the two properties
        /// always hold the same value.
        /// </summary>
        private bool _SSTEnableAndEffective;
        public bool SSTEnableAndEffective
        {
            get
            {
                return _SSTEnableAndEffective;
            }
        }

        /// <summary>
        /// Filled on every path from AcTaxIDSupplySST, whether or not sales tax is in date.
        /// </summary>
        private string _SSTSalesTaxCode;
        public string SSTSalesTaxCode
        {
            get
            {
                return _SSTSalesTaxCode;
            }
        }

        /// <summary>
        /// The 0 default is always overwritten by the rate lookup for SSTSalesTaxCode.
        /// </summary>
        private float _SSTSalesTaxRate;
        public float SSTSalesTaxRate
        {
            get
            {
                return _SSTSalesTaxRate;
            }
        }

        private string _SSTServiceChargeTaxCode;
        public string SSTServiceChargeTaxCode
        {
            get
            {
                return _SSTServiceChargeTaxCode;
            }
        }

        private float _SSTServiceChargeTaxRate;
        public float SSTServiceChargeTaxRate
        {
            get
            {
                return _SSTServiceChargeTaxRate;
            }
        }

        /// <summary>
        /// Holds "Y" when prices exclude tax and "N" otherwise; every path reassigns it from
        /// GetIsPriceSSTExclusive, so the "Y" default never survives construction.
        /// </summary>
        private string _SSTIsPriceExclusive;
        public string SSTIsPriceExclusive
        {
            get
            {
                return _SSTIsPriceExclusive;
            }
        }

        /// <summary>
        /// The first connection passed builds the cached instance; later calls ignore their
        /// argument until ResetInstance is used.
        /// </summary>
        public static SSTMalaysiaHelper Instance(IDbConnection db)
        {
            if (_instance == null)
            {
                _instance = new SSTMalaysiaHelper(db);
            }

            return _instance;
        }

        /// <summary>
        /// Call after changing tax settings, or the cached values stay stale.
        /// </summary>
        public static SSTMalaysiaHelper ResetInstance(IDbConnection db)
        {
            // The new object is built before it is assigned, so if the constructor throws, the
            // previously cached instance stays in place.
            _instance = new SSTMalaysiaHelper(db);
            return _instance;
        }

        public SSTMalaysiaHelper(IDbConnection db)
        {
            _db = db;

            _sysSettingRepo = new SysSettingRepo(_db);
            // The checks below read _sysSetting and _acDefAcc without null checks, so both lookups
            // must return a row or the constructor throws NullReferenceException.
            _sysSetting = _sysSettingRepo.GetFirstSysSetting();
            _acDefAcc = _sysSettingRepo.GetFirstAcDefAcc();
            _sysCompanyProfile = _sysSettingRepo.GetFirstSysCompanyProfile();

            _SSTManualActivationEnable = false;
            _SSTEnable = false;
            _SSTSVTEnable = "N";
            _SSTSLTEnable = "N";
            _SSTEnableAndEffective = false;
            _SSTSalesTaxRate = 0.0f;
            _SSTServiceChargeTaxRate = 0.0f;
            _SSTIsPriceExclusive = "Y";


            _acGstTaxRepo = new AcGstTaxRepo(_db);


            // Tax counts as on when either tax is enabled and today lies inside its inclusive
            // from/to dates.
            if ((_sysSetting.GetIsEnableSLT() == true && _sysSetting.SLTEffectiveFromDate <= System.DateTime.Today.Date && _sysSetting.SLTEffectiveToDate >= System.DateTime.Today.Date)
                || (_sysSetting.GetIsEnableSVT() == true && _sysSetting.SVTEffectiveFromDate <= System.DateTime.Today.Date && _sysSetting.SVTEffectiveToDate >= System.DateTime.Today.Date))
            {

                // Example: sales tax enabled with a to-date equal to today still qualifies,
                // because the upper bound is compared with >=; a to-date of yesterday fails and,
                // with service tax also off, control goes to the else path.
                _SSTEnable = true;
                _SSTEnableAndEffective = true;
                _SSTManualActivationEnable = _sysSetting.GetIsSSTManualActivation();

                // Each tax is flagged "Y" only while today lies inside its own dates.
                if (_sysSetting.GetIsEnableSLT() && _sysSetting.SLTEffectiveFromDate <= System.DateTime.Today.Date && _sysSetting.SLTEffectiveToDate >= System.DateTime.Today.Date)
                {
                    _SSTSLTEnable = "Y";
                    _SSTEffectiveDate = _sysSetting.SLTEffectiveFromDate;
                    // Both in-date blocks load the same two codes and rates from Acdefacc, so only
                    // the flags and the effective date depend on which tax is in date.
                    _SSTSalesTaxCode = _acDefAcc.AcTaxIDSupplySST;
                    _SSTSalesTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTSalesTaxCode);

                    _SSTServiceChargeTaxCode = _acDefAcc.AcTaxIDServiceChargeSVT;
                    _SSTServiceChargeTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTServiceChargeTaxCode);

                    if (_sysSetting.GetIsPriceSSTExclusive())
                    {
                        _SSTIsPriceExclusive = "Y";
                    }
                    else
                    {
                        _SSTIsPriceExclusive = "N";
                    }
                }

                if (_sysSetting.GetIsEnableSVT() && _sysSetting.SVTEffectiveFromDate <= System.DateTime.Today.Date && _sysSetting.SVTEffectiveToDate >= System.DateTime.Today.Date)
                {
                    // Example: with only service tax in date, SSTSVTEnable becomes "Y" while
                    // SSTSLTEnable keeps its "N" default, yet the sales tax code and its rate are
                    // still loaded here.
                    _SSTSVTEnable = "Y";
                    // When both taxes are enabled, the service tax start date overwrites the sales
                    // tax one.
                    _SSTEffectiveDate = _sysSetting.SVTEffectiveFromDate;
                    _SSTSalesTaxCode = _acDefAcc.AcTaxIDSupplySST;
                    _SSTSalesTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTSalesTaxCode);

                    _SSTServiceChargeTaxCode = _acDefAcc.AcTaxIDServiceChargeSVT;
                    _SSTServiceChargeTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTServiceChargeTaxCode);

                    if (_sysSetting.GetIsPriceSSTExclusive())
                    {
                        _SSTIsPriceExclusive = "Y";
                    }
                    else
                    {
                        _SSTIsPriceExclusive = "N";
                    }
                }
            }
            else
            {
                // _SSTEnableAndEffective is not touched here and keeps its false default.
                _SSTEnable = false;
                _SSTSLTEnable = "N";
                _SSTSVTEnable = "N";
                // Copied here too, so SSTManualActivationEnable can be true while SSTEnable is
                // false.
                _SSTManualActivationEnable = _sysSetting.GetIsSSTManualActivation();
                // The codes, rates and price mode are still loaded while tax is off, so callers
                // can show them.
                _SSTEffectiveDate = _sysSetting.SVTEffectiveFromDate;
                _SSTSalesTaxCode = _acDefAcc.AcTaxIDSupplySST;
                _SSTSalesTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTSalesTaxCode);

                _SSTServiceChargeTaxCode = _acDefAcc.AcTaxIDServiceChargeSVT;
                _SSTServiceChargeTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTServiceChargeTaxCode);

                if (_sysSetting.GetIsPriceSSTExclusive())
                {
                    _SSTIsPriceExclusive = "Y";
                }
                else
                {
                    _SSTIsPriceExclusive = "N";
                }
            }
        }
    }
}
