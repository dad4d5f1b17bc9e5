/*
 * Caches GST settings computed once from SysSetting, Acdefacc and the AcGstTax rate in a
 * process-wide instance. Instance builds it on first use, and ResetInstance rebuilds it after
 * settings change. GstEnable requires GST switched on and today inside the inclusive effective
 * range. GstEnableAndEffective further requires the business cut-off date to be inside that range.
 * The dates, sales tax code and rate are loaded in every case, even when GST is off.
 */
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Data;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class GSTMalaysiaHelper
    {
        private IDbConnection _db;

        /// <summary>
        /// Shared by every caller in the process; it holds values computed when it was created
        /// until ResetInstance replaces it.
        /// </summary>
        private static GSTMalaysiaHelper _instance = null;

        SysSettingRepo _sysSettingRepo;
        SysSetting _sysSetting;
        Acdefacc _acDefAcc;
        SysCompanyProfile _sysCompanyProfile;
        AcGstTaxRepo _acGstTaxRepo;

        bool _GstEnable;
        DateTime _GstEffectiveDate;
        DateTime _GstEffectiveToDate;
        bool _GstEnableAndEffective;
        string _GstSalesTaxCode;
        decimal _GstSalesTaxRate;

        public bool GstEnable { get { return _GstEnable; } }
        public DateTime GstEffectiveDate { get { return _GstEffectiveDate; } }
        public DateTime GstEffectiveToDate { get { return _GstEffectiveToDate; } }
        public bool GstEnableAndEffective { get { return _GstEnableAndEffective; } }
        public string GstSalesTaxCode { get { return _GstSalesTaxCode; } }
        public decimal GstSalesTaxRate { get { return _GstSalesTaxRate; } }

        public static GSTMalaysiaHelper Instance(IDbConnection db)
        {
            // Once created, later calls return the cached object and ignore the db argument they
            // pass.
            if (GSTMalaysiaHelper._instance == null)
            {
                GSTMalaysiaHelper._instance = new GSTMalaysiaHelper(db);
            }
            return GSTMalaysiaHelper._instance;
        }

        /// <summary>
        /// Reset GST Settings if sysSetting is updated.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static GSTMalaysiaHelper ResetInstance(IDbConnection db)
        {
            // Always builds a new instance, reading the settings from the database again.
            GSTMalaysiaHelper._instance = new GSTMalaysiaHelper(db);
            return GSTMalaysiaHelper._instance;
        }

        public GSTMalaysiaHelper(IDbConnection db)
        {
            _db = db;
            _sysSettingRepo = new SysSettingRepo(_db);
            _sysSetting = _sysSettingRepo.GetFirstSysSetting();
            _acDefAcc = _sysSettingRepo.GetFirstAcDefAcc();
            _sysCompanyProfile = _sysSettingRepo.GetFirstSysCompanyProfile();

            _acGstTaxRepo = new AcGstTaxRepo(_db);

            //Apply GST SETTING.

            if (_sysSetting.GetIsGSTEnable())
            {
                // Both ends of the range are inclusive: a GST period that starts or ends today
                // counts as enabled.
                if (_sysSetting.GSTEffectiveDate <= DateTime.Today.Date)
                {
                    if (_sysSetting.GSTEffectiveToDate >= DateTime.Today.Date)
                    {
                        _GstEnable = true;
                        _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                        _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                        _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                        // The repository rate is converted to decimal. It is the same lookup made
                        // in every branch, so the rate is known even when GST is disabled.
                        _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);
                    }
                    else
                    {
                        // The range has ended; the dates, code and rate are still stored, and only
                        // the flag differs.
                        _GstEnable = false;
                        _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                        _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                        _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                        _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);
                    }

                }
                else
                {
                    // The effective date is still in the future, so GST is not yet enabled.
                    _GstEnable = false;
                    _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                    _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                    _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                    _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);

                }

            }
            else
            {
                // GST is switched off in settings, but the configured values are still exposed.
                _GstEnable = false;
                _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);
            }

            if (_GstEnable)
            {

                // Example: a range from yesterday to tomorrow enables GST, but a cut-off date
                // before yesterday leaves GstEnableAndEffective false.
                if (_GstEffectiveDate <= _sysSetting.GetBusinessCutOffDate() && _GstEffectiveToDate >= _sysSetting.GetBusinessCutOffDate())
                {
                    _GstEnableAndEffective = true;
                }
                else
                {
                    _GstEnableAndEffective = false;

                }
            }
            else
            {
                _GstEnableAndEffective = false;
            }
        }


    }
}
