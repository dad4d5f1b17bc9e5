/*
 * Holds GST settings read once from the first SysSetting and Acdefacc rows and from the tax table,
 * and exposes them read-only. It can be reached through a static shared instance or built
 * directly. The constructor first decides whether GST is enabled for today. It then decides
 * separately whether that enabled GST also covers the business cut-off date. Instance builds the
 * shared object on its first call and ignores its argument after that, so changed settings or a
 * new connection take effect only after ResetInstance.
 */
using System;
using System.Data;

using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class GSTMalaysiaHelper
    {
        private IDbConnection  _db;
        
        /// <summary>
        /// The shared object that Instance returns and ResetInstance replaces.
        /// </summary>
        private static GSTMalaysiaHelper _instance;

        private SysSettingRepo _sysSettingRepo;
        SysSetting _sysSetting;
        Acdefacc _acDefAcc;
        SysCompanyProfile _sysCompanyProfile;
        private AcGstTaxRepo _acGstTaxRepo;

        private bool _GstEnable;
        private DateTime _GstEffectiveDate;
        private DateTime _GstEffectiveToDate;
        /// <summary>
        /// True only when GST is enabled for today and the business cut-off date also falls in the
        /// effective range.
        /// </summary>
        private bool _GstEnableAndEffective;

        private string _GstSalesTaxCode;
        private decimal _GstSalesTaxRate;

        public bool GstEnable
        {
            get { return _GstEnable; }
        }
        public DateTime GstEffectiveDate 
        {
            get { return _GstEffectiveDate; }
        }
        public DateTime GstEffectiveToDate 
        {
            get { return _GstEffectiveToDate; }
        }
        public bool GstEnableAndEffective 
        {
            get { return _GstEnableAndEffective; }
        }
        public string GstSalesTaxCode 
        {
            get { return _GstSalesTaxCode; }
        }
        public decimal GstSalesTaxRate 
        {
            get { return _GstSalesTaxRate; }
        }

        /// <summary>
        /// Later calls return the first object even when given a different connection.
        /// </summary>
        public static GSTMalaysiaHelper Instance(IDbConnection db)
        {
            if (_instance == null)
            {
                _instance = new GSTMalaysiaHelper(db);
            }

            return _instance;
        }

        /// <summary>
        /// Always builds a new object, so every setting is read again from the database.
        /// </summary>
        public static GSTMalaysiaHelper ResetInstance(IDbConnection db)
        {
            _instance = new GSTMalaysiaHelper(db);
            return _instance;
        }

        //The constructor is called by the IDbConnection Instance method and set _db by parameter 'db' from Instance Method.
        public GSTMalaysiaHelper(IDbConnection db)
        {
            //Set DB Connection
            _db = db;

            _sysSettingRepo = new SysSettingRepo(_db);

            // Each read throws InvalidOperationException on an empty table, so construction fails
            // instead of leaving these fields null.
            _sysSetting = _sysSettingRepo.GetFirstSysSetting();
            _acDefAcc = _sysSettingRepo.GetFirstAcDefAcc();
            _sysCompanyProfile = _sysSettingRepo.GetFirstSysCompanyProfile();
            _acGstTaxRepo = new AcGstTaxRepo(_db);

            // GST must be switched on, and today must fall between GSTEffectiveDate and
            // GSTEffectiveToDate, both ends included. The two branches copy the same dates, code
            // and rate and differ only in _GstEnable.
            if (_sysSetting.GetIsGSTEnable() && _sysSetting.GSTEffectiveDate <= DateTime.Today.Date && _sysSetting.GSTEffectiveToDate >= DateTime.Today.Date)
            {
                _GstEnable = true;
                _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                // The rate for the default sales tax code is read and cast to decimal whether or
                // not GST is enabled.
                _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);
            }
            else
            {
                _GstEnable = false;
                _GstEffectiveDate = _sysSetting.GSTEffectiveDate;
                _GstEffectiveToDate = _sysSetting.GSTEffectiveToDate;
                _GstSalesTaxCode = _acDefAcc.GSTSalesTaxCode;
                _GstSalesTaxRate = (decimal)_acGstTaxRepo.GetTaxRateByTaxCode(_GstSalesTaxCode);
            }

            #region Calculate EnableAndEffective
            //AX rule: if GST (POS Use = Enabled), we check (GST Setting = Enabled AND Effective)
            if (GstEnable)
            {
                // The business cut-off date can differ from today and is checked against the same
                // range, both ends included. If GST is enabled for today but the cut-off date is
                // before the start date, the result is false.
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
            #endregion
        }
    }
}
