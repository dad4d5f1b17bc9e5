/*
 * Reads the first SysSetting and AcDefAcc rows once, at construction, and turns them into
 * read-only SST values: whether SLT and SVT are switched on for today, an effective date, the
 * sales and service-charge tax codes with rates looked up through AcGstTaxRepo, and whether prices
 * exclude SST. Callers can share one object through Instance, which builds it on first use and
 * then keeps returning it. Nothing is recomputed after the constructor, so changed settings, or a
 * new day, show up only after ResetInstance builds a replacement.
 */
using System;
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack;
using ServiceStack.IO;
using ServiceStack.Text;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Repository;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class SSTMalaysiaHelper
    {
        private IDbConnection _db;
        /// <summary>
        /// One cached helper shared by every caller of Instance; ResetInstance replaces it.
        /// </summary>
        private static SSTMalaysiaHelper _instance;
        private SysSettingRepo _sysSettingRepo;
        private SysSetting _sysSetting;
        private Acdefacc _acDefAcc;
        private SysCompanyProfile _sysCompanyProfile;
        private AcGstTaxRepo _acGstTaxRepo;
        private bool _SSTManualActivationEnable;
        private bool _SSTEnable;
        /// <summary>
        /// Flags are kept as "Y"/"N" strings, not bools; the constructor never leaves them at any
        /// other value.
        /// </summary>
        private string _SSTSVTEnable;
        private string _SSTSLTEnable;
        private DateTime _SSTEffectiveDate;
        /// <summary>
        /// Every branch of the constructor leaves this equal to _SSTEnable.
        /// </summary>
        private bool _SSTEnableAndEffective;
        private string _SSTSalesTaxCode;
        private float _SSTSalesTaxRate;
        private string _SSTServiceChargeTaxCode;
        private float _SSTServiceChargeTaxRate;
        private string _SSTIsPriceExclusive;

        public bool SSTManualActivationEnable
        {
            get
            {
                return _SSTManualActivationEnable;
            }
        }

        public bool SSTEnable
        {
            get
            {
                return _SSTEnable;
            }
        }
        public string SSTSVTEnable
        {
            get
            {
                return _SSTSVTEnable;
            }
        }

        public string SSTSLTEnable
        {
            get
            {
                return _SSTSLTEnable;
            }
        }

        public DateTime SSTEffectiveDate
        {
            get
            {
                return _SSTEffectiveDate;
            }
        }

        public bool SSTEnableAndEffective
        {
            get
            {
                return _SSTEnableAndEffective;
            }
        }

        public string SSTSalesTaxCode
        {
            get
            {
                return _SSTSalesTaxCode;
            }
        }


        public float SSTSalesTaxRate
        {
            get
            {
                return _SSTSalesTaxRate;
            }
        }

        public string SSTServiceChargeTaxCode
        {
            get
            {
                return _SSTServiceChargeTaxCode;
            }
        }

        public float SSTServiceChargeTaxRate
        {
            get
            {
                return _SSTServiceChargeTaxRate;
            }
        }


        public string SSTIsPriceExclusive
        {
            get
            {
                return _SSTIsPriceExclusive;
            }
        }

        /// <summary>
        /// The db argument is used only when nothing is cached yet; later calls return the cached
        /// helper and ignore the connection passed in.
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
        /// Always builds a new helper, so the settings and tax rates are read again from the
        /// database.
        /// </summary>
        public static SSTMalaysiaHelper ResetInstance(IDbConnection db)
        {
            _instance = new SSTMalaysiaHelper(db);

            return _instance;
        }

        /// <summary>
        /// Public, so code that calls it directly gets its own object and does not touch the cached
        /// instance.
        /// </summary>
        public SSTMalaysiaHelper(IDbConnection db)
        {
            _db = db;
            _sysSettingRepo = new SysSettingRepo(_db);
            _sysSetting = _sysSettingRepo.GetFirstSysSetting();
            _acDefAcc = _sysSettingRepo.GetFirstAcDefAcc();
            _sysCompanyProfile = _sysSettingRepo.GetFirstSysCompanyProfile();

            // Defaults for the flags and rates. The tax codes, rates and effective date are
            // assigned again in every branch below.
            _SSTManualActivationEnable = false;
            _SSTEnable = false;
            _SSTSVTEnable = "N";
            _SSTSLTEnable = "N";
            _SSTEnableAndEffective = false;
            _SSTSalesTaxRate = 0.0F;
            _SSTServiceChargeTaxRate = 0.0F;
            _SSTIsPriceExclusive = "Y";

            _acGstTaxRepo = new AcGstTaxRepo(_db);

            // Each window is inclusive at both ends and is compared with DateTime.Today, so a from
            // date and a to date that are both today still count as effective. SST is on when
            // either SLT or SVT is enabled and inside its own window.
            if ((_sysSetting.GetIsEnableSLT() && (_sysSetting.SLTEffectiveFromDate <= DateTime.Today.Date && _sysSetting.SLTEffectiveToDate >= DateTime.Today.Date)) || 
                (_sysSetting.GetIsEnableSVT() && _sysSetting.SVTEffectiveFromDate <= DateTime.Today.Date && _sysSetting.SVTEffectiveToDate >= DateTime.Today.Date))
            {
                _SSTEnable = true;
                _SSTEnableAndEffective = true;
                _SSTManualActivationEnable = _sysSetting.GetIsSSTManualActivation();

                // The same window test is repeated here to tell which of the two taxes turned SST
                // on.
                if (_sysSetting.GetIsEnableSLT() && _sysSetting.SLTEffectiveFromDate <= DateTime.Today.Date && _sysSetting.SLTEffectiveToDate >= DateTime.Today.Date)
                {
                    _SSTSLTEnable = "Y";
                    _SSTEffectiveDate = _sysSetting.SLTEffectiveFromDate;
                    _SSTSalesTaxCode = _acDefAcc.AcTaxIDSupplySST;
                    _SSTSalesTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTSalesTaxCode);
                    _SSTServiceChargeTaxCode = _acDefAcc.AcTaxIDServiceChargeSVT;
                    _SSTServiceChargeTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTServiceChargeTaxCode);
                    // The price-exclusive flag comes from the setting only; it does not depend on
                    // which tax is active.
                    if (_sysSetting.GetIsPriceSSTExclusive())
                    {
                        _SSTIsPriceExclusive = "Y";
                    }
                    else
                    {
                        _SSTIsPriceExclusive = "N";
                    }
                }

                // Runs after the SLT block, so when both windows are open _SSTEffectiveDate ends
                // as SVT's from date. The tax codes and rates set here are the same values the SLT
                // block already loaded.
                if (_sysSetting.GetIsEnableSVT() && _sysSetting.SVTEffectiveFromDate <= DateTime.Today.Date && _sysSetting.SVTEffectiveToDate >= DateTime.Today.Date)
                {
                    _SSTSVTEnable = "Y";
                    _SSTEffectiveDate = _sysSetting.SVTEffectiveFromDate;
                    _SSTSalesTaxCode = _acDefAcc.AcTaxIDSupplySST;
                    _SSTSalesTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTSalesTaxCode);
                    _SSTServiceChargeTaxCode = _acDefAcc.AcTaxIDServiceChargeSVT;
                    _SSTServiceChargeTaxRate = _acGstTaxRepo.GetTaxRateByTaxCode(_SSTServiceChargeTaxCode);
                    if (_sysSetting.GetIsPriceSSTExclusive())
                    {
                        _SSTIsPriceExclusive = "Y";
                    } else
                    {
                        _SSTIsPriceExclusive = "N";
                    }
                }

            } else
            {
                // With SST off, the tax codes, rates and price flag are still loaded, so callers
                // can read them. The effective date is taken from the SVT from date even when SVT
                // is disabled.
                _SSTEnable = false;
                _SSTSLTEnable = "N";
                _SSTSVTEnable = "N";
                _SSTManualActivationEnable = _sysSetting.GetIsSSTManualActivation();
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
