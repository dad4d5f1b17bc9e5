/*
 * Reads and updates values held in the first rows of SysSetting and Acdefacc through the base
 * class's _DbContext. Every accessor calls First, so an empty table shows up as
 * InvalidOperationException. Most accessors rewrap it with a message naming the value they wanted,
 * keeping the original as the inner exception. The two update methods read the first SysSetting
 * row, change one field and write the row back. SST status comes from SSTMalaysiaHelper, built on
 * this repository's connection.
 */
using System;
using System.Data;
using System.Linq;

using ServiceStack.OrmLite;
using ServiceStack.Common;

using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Helper;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class SysSettingRepo : AbstractRepoWithTransaction
    {
        public SysSettingRepo(IDbConnection db) : base(db){}

        /// <summary>
        /// The query sets no ordering, so "first" is whichever row the database returns first. The
        /// catch keeps the exception type and adds the table name.
        /// </summary>
        public SysSetting GetFirstSysSetting()
        {
            SysSetting _sysSetting = null;
            try
            {
                _sysSetting = _DbContext.Select<SysSetting>().First();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("SysSetting DB table do not contain any record. Unable to get first row of SysSetting.", explodedByFirst);
            }
            
            return _sysSetting;
        }

        public Acdefacc GetFirstAcDefAcc()
        {
            Acdefacc _acDefAcc = null;
            
            try
            {
                _acDefAcc = _DbContext.Select<Acdefacc>().First();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("Acdefacc DB table do not contain any record. Unable to get first row of Acdefacc.", explodedByFirst);
            }

            return _acDefAcc;
        }

        public SysCompanyProfile GetFirstSysCompanyProfile()
        { 
            SysCompanyProfile _sysCompanyProfile = null;

            try
            {
                _sysCompanyProfile = _DbContext.Select<SysCompanyProfile>().First();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("SysCompanyProfile DB table do not contain any record. Unable to get first row of SysCompanyProfile.",explodedByFirst);
            }

            return _sysCompanyProfile;
        }

        /// <summary>
        /// Writes "Y" or "N" to the SolvadexNewOrder flag of the first SysSetting row. The row is
        /// read before the update, so an empty table throws before anything is written.
        /// </summary>
        public void UpdateSolvaDexNewOrder(Boolean HasNewOrder)
        {
            try
            {
                SysSetting sysSetting = GetFirstSysSetting();
                sysSetting.SolvadexNewOrder = HasNewOrder ? "Y" : "N";
                // OrmLite's Update writes the whole row by primary key, so the other columns are
                // written back with the values just read.
                _DbContext.Update<SysSetting>(sysSetting);
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to UpdateShopppe2GoNewOrder for printing.", explodedByFirst);
            }
        }

        /// <summary>
        /// Follows the same read, change and write steps as UpdateSolvaDexNewOrder and stores the
        /// ID unchecked. A blank ID is written here, and DocumentNoHelper.GetWebAPITerminalNo
        /// rejects it when it is read back.
        /// </summary>
        public void UpdateWebAPITerminal(string webAPITerminalID)
        {
            try
            {
                SysSetting sysSetting = GetFirstSysSetting();
                sysSetting.WebApiTerminal= webAPITerminalID;
                _DbContext.Update<SysSetting>(sysSetting);
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to UpdateShopppe2GoNewOrder for printing.", explodedByFirst);
            }
        }

        /// <summary>
        /// Returns SSTEnable from the object that SSTMalaysiaHelper.Instance gives for this
        /// connection. The SysSetting read at the start still makes an empty table throw here.
        /// </summary>
        public bool GetIsSSTEnabledAndEffective()
        {
         	try
            {
                SysSetting sysSetting = GetFirstSysSetting();
                bool sltEnable = sysSetting.GetIsEnableSLT();
                bool svtEnable = sysSetting.GetIsEnableSVT();
                DateTime a = DateTime.Now;
                bool sltEffective = ( sysSetting.SLTEffectiveFromDate <= DateTime.Now) && ( DateTime.Now <= sysSetting.SLTEffectiveToDate  );
                bool svtEffective = (sysSetting.SVTEffectiveFromDate <= DateTime.Now) && (DateTime.Now <= sysSetting.SVTEffectiveToDate);

                bool SSTEnable;

                SSTMalaysiaHelper SSTHelper = SSTMalaysiaHelper.Instance(_DbContext);
                SSTEnable = SSTHelper.SSTEnable;
                return SSTEnable;
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to Get IsSSTEnable", explodedByFirst);  
            }
        }

        public bool GetIsManualSSTActivation()
        {
            try
            {
                SysSetting sysSetting = GetFirstSysSetting();
                return sysSetting.GetIsSSTManualActivation();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to get GetIsManualSSTActivation value.", explodedByFirst);  
            }
        }

        /// <summary>
        /// Reads Acdefacc directly instead of through GetFirstAcDefAcc, so the empty-table message
        /// names the field that was requested.
        /// </summary>
        public string GetAcTaxIDSupplySST()
        {
            try
            {
                Acdefacc acDefAcc = _DbContext.Select<Acdefacc>().First();
                return acDefAcc.AcTaxIDSupplySST;
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's Acdefacc. Unable to get AcTaxIDSupplySST value.", explodedByFirst);
            }
        }

        public string GetAcTaxIDServiceChargeSVT()
        {
            try
            {
                Acdefacc acDefAcc = _DbContext.Select<Acdefacc>().First();
                return acDefAcc.AcTaxIDServiceChargeSVT;
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's Acdefacc. Unable to get AcTaxIDServiceChargeSVT value.", explodedByFirst);
            }
        }

        public bool GetIsPriceSSTExclusive()
        {
            try
            {
                SysSetting sysSetting = GetFirstSysSetting();
                return sysSetting.GetIsPriceSSTExclusive();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("No record in DB's SysSetting. Unable to get GetIsPriceSSTExclusive value.", explodedByFirst);
            }
        }

        /// <summary>
        /// There is no catch here or in GetHoldSalesPrintSetting, so an empty table reaches the
        /// caller with GetFirstSysSetting's message.
        /// </summary>
        public string GetWebApiPOSFolderPath()
        {
            SysSetting sysSetting = GetFirstSysSetting();
            return sysSetting.WebApiPOSFolderPath;
        }
        
        public SysSettingHoldPrintEnum GetHoldSalesPrintSetting()
        {
            SysSetting sysSetting = GetFirstSysSetting();
            return sysSetting.GetHoldPrintSetting();
        }
    }
}
