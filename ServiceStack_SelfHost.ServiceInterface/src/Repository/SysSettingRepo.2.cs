using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Data;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    /// <summary>
    /// Reads and updates the single-row system settings, default accounts and company profile.
    /// </summary>
    public class SysSettingRepo : AbstractRepoWithTransaction
    {
        public SysSettingRepo(System.Data.IDbConnection db)
            : base(db)
        {
        }
        /// <summary>
        /// Gets first record of SysSetting table
        /// </summary>
        public SysSetting GetFirstSysSetting()
        {
            SysSetting sysSetting = null;
            try
            {
                // Every SysSetting getter and updater below depends on this, so an empty table
                // makes them all throw InvalidOperationException.
                sysSetting = _DbContext.Select<SysSetting>().First(); //Only One row of record in SysSetting
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("SysSetting DB table do not contain any record. Unable to get first row of SysSetting.", ex);
            }

            return sysSetting;
        }


        /// <summary>
        /// Gets first record of Acdefacc table
        /// </summary>
        public Acdefacc GetFirstAcDefAcc()
        {
            Acdefacc acdefacc = null;
            try
            {
                acdefacc = _DbContext.Select<Acdefacc>().First();
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("Acdefacc DB table do not contain any record. Unable to get first row of Acdefacc.", ex);
            }

            return acdefacc;
        }

        /// <summary>
        /// Gets first record of SysCompanyProfile table
        /// </summary>
        public SysCompanyProfile GetFirstSysCompanyProfile()
        {
            SysCompanyProfile sysCP = null;
            try
            {
                sysCP = _DbContext.Select<SysCompanyProfile>().First();
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("SysCompanyProfile DB table do not contain any record. Unable to get first row of SysCompanyProfile.", ex);
            }

            return sysCP;
        }

        /// <summary>
        /// Update HasNewOrder with true/false
        /// </summary>
        public void UpdateSolvaDexNewOrder(bool HasNewOrder)
        {
            try
            {
                var setting = GetFirstSysSetting();
                // Stored as a "Y"/"N" flag rather than a boolean column.
                setting.SolvadexNewOrder = HasNewOrder ? "Y" : "N";
                // Update matches by the row's primary key, so only the row just read is changed.
                _DbContext.Update<SysSetting>(setting);
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to UpdateShopppe2GoNewOrder for printing.", ex);
            }
        }

        
        /// <summary>
        /// Update WebApiTerminal with the specified terminal ID
        /// </summary>
        public void UpdateWebAPITerminal(string webAPITerminalID)
        {
            try
            {
                var setting = GetFirstSysSetting();
                // The catch below reuses the new-order message even though this updates the
                // terminal ID.
                setting.WebApiTerminal= webAPITerminalID;
                _DbContext.Update<SysSetting>(setting);
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to UpdateShopppe2GoNewOrder for printing.", ex);
            }
        }
        /// <summary>
        /// Get if SST is enabled and currently effective
        /// </summary>
        /// <returns></returns>
        public bool GetIsSSTEnabledAndEffective()
        {
            try
            {
                var setting = GetFirstSysSetting();

                // These flags and date-range checks are computed but not used; the result comes
                // only from the helper below.
                bool IsSLT = setting.GetIsEnableSLT();
                bool IsSVT = setting.GetIsEnableSVT();
                DateTime now = DateTime.Now;
                bool IsSLTInEffectiveDateRange = (setting.SLTEffectiveFromDate <= DateTime.Now && DateTime.Now <= setting.SLTEffectiveToDate);
                bool IsSVTInEffectiveDateRange = (setting.SVTEffectiveFromDate <= DateTime.Now && DateTime.Now <= setting.SVTEffectiveToDate);

                // The helper receives this repository's connection, so it reads the same database.
                return SSTMalaysiaHelper.Instance(_DbContext).SSTEnable;
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to Get IsSSTEnable", ex);
            }
        }
        /// <summary>
        /// Get if SST is enabled and manual activation
        /// </summary>
        /// <returns></returns>
        public bool GetIsManualSSTActivation()
        {
            try
            {
                return GetFirstSysSetting().GetIsSSTManualActivation();
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to get GetIsManualSSTActivation value.", ex);
            }
        }
        /// <summary>
        /// Get AcTaxIDSupplySST
        /// </summary>
        /// <returns></returns>
        public string GetAcTaxIDSupplySST()
        {
            try
            {
                // Reads Acdefacc directly rather than through GetFirstAcDefAcc, so the error
                // message is the one below.
                return _DbContext.Select<Acdefacc>().First().AcTaxIDSupplySST;
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's Acdefacc. Unable to get AcTaxIDSupplySST value.", ex);
            }
        }

        /// <summary>
        /// Get AcTaxIDServiceChargeSVT
        /// </summary>
        /// <returns></returns>
        public string GetAcTaxIDServiceChargeSVT()
        {
            try
            {
                return _DbContext.Select<Acdefacc>().First().AcTaxIDServiceChargeSVT;
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's Acdefacc. Unable to get AcTaxIDServiceChargeSVT value.", ex);
            }
        }

        /// <summary>
        /// Get if Price is SST Exclusive
        /// </summary>
        /// <returns></returns>
        public bool GetIsPriceSSTExclusive()
        {
            try
            {
                return GetFirstSysSetting().GetIsPriceSSTExclusive();
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to get GetIsPriceSSTExclusive value.", ex);
            }
        }

        /// <summary>
        /// Get configured WEBAPI POS folder path string from DB's SysSetting
        /// </summary>
        /// <returns></returns>
        public string GetWebApiPOSFolderPath()
        {
            // No catch here: an empty SysSetting surfaces the message from GetFirstSysSetting.
            return GetFirstSysSetting().WebApiPOSFolderPath;
        }



        public SysSettingHoldPrintEnum GetHoldSalesPrintSetting()
        {
            // Like the path getter, an empty table propagates GetFirstSysSetting's exception
            // unchanged.
            return GetFirstSysSetting().GetHoldPrintSetting();
        }
    }
}
