using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// The print-by-quantity system setting is read once, when the helper is built, and used for
    /// every later print.
    /// </summary>
    public class PrinterHelper
    {
        IDbConnection _db;
        SmartPOSPrinterLibrary _pOSPrinterLibrary;
        bool _SysSetting_IsPrintByQuantity = false;

        public PrinterHelper(IDbConnection db)
        {
            _db = db;

            var sysSetting = new SysSettingRepo(_db).GetFirstSysSetting();
            _SysSetting_IsPrintByQuantity = sysSetting.GetPrintByQty();

            _pOSPrinterLibrary = new SmartPOSPrinterLibrary(_db);
        }

        /// <summary>
        /// Does nothing unless printing was requested. The hold-sale print always runs first.
        /// Printer-group printing follows only when the HoldPrintMulti setting is on.
        /// </summary>
        public void Print_CheckIfRequirePrint_DirectCashSale(bool isRequestPrint, string documentNo)
        {
            if (!isRequestPrint)
                return;

            var printerHelper = new PrinterHelper(_db);
            printerHelper.PrintHoldSales(documentNo);

            var sysSettingRepo = new SysSettingRepo(_db);
            var sysSetting = sysSettingRepo.GetFirstSysSetting();
            var printKitchenMultiPrinter = sysSetting.GetHoldPrintMulti();

            if(printKitchenMultiPrinter)
            {
                printerHelper.PrintMultiPrinterGroup(documentNo);
            }            
        }

        public void PrintHoldSales(string documentNo)
        {
            var sysSetting = new SysSettingRepo(_db).GetFirstSysSetting();
            var holdPrintConfiguration = sysSetting.GetHoldPrintSetting();

            // Only AllItem and NewItem print. Any other value falls through the switch and prints
            // nothing.
            if (holdPrintConfiguration == SysSettingHoldPrintEnum.DontPrint)
                return;

            switch (holdPrintConfiguration)
            {
                case SysSettingHoldPrintEnum.PrintHoldSaleAllItem:
                    _pOSPrinterLibrary.PrintHoldSale_AllItem(documentNo);
                    break;
                case SysSettingHoldPrintEnum.PrintHoldSaleNewItem:
                    _pOSPrinterLibrary.PrintHoldSale_NewItem(documentNo);
                    break;          
            }
        }

        /// <summary>
        /// Every printer group on the document prints to each of the group's printers. PrintMulti
        /// then covers items assigned to individual printers.
        /// </summary>
        public void PrintMultiPrinterGroup(string documentNo)
        {

            // Group 0 is excluded, so items with no group never reach pfRpPosKitchenPrinterGroup.
            // Distinct returns each group once, however many items share it.
            var queryPrinterGroupCodes = @"
Select Distinct PrinterGroup From AccsD where DocumentNo='" + OrmLiteUtils.SqlParam(documentNo) + @"' And PrinterGroup <> 0
    Group By ItemNo,PrinterGroup,Printer,DocumentNo ";

            List<string> printerGroupCodes = _db.SqlColumn<string>(queryPrinterGroupCodes);

            foreach (string printerGrp in printerGroupCodes)
            {

                string queryPrinters = @"
Select Distinct(PrinterName)  from AcMultiPrinter where PrinterGroup=@printerGrp
";
                List<string> printers = _db.SqlColumn<string>(queryPrinters, new { printerGrp });

                /*Important: when item type against the printer is 'Scan', required PrinterGroup column is 0 and not a valid group ID (e.g 12)
                So, the test before print is to avoid pfRpPosKitchenPrinterGroup being invoked when PrinterGroup = 0*/

                _db.ExecuteNonQuery(@"
Update AccsD Set KitchenItemPrintCount = KitchenItemPrintCount+1 where DocumentNo='" + OrmLiteUtils.SqlParam(documentNo) + @"' AND PrinterGroup=@printerGrp
", new { printerGrp });

                // KitchenItemPrintCount has already gone up by one for this group. It rises once
                // per group, whatever the number of printers, and before any print has run.
                foreach (string printerName in printers)
                {
                    _pOSPrinterLibrary
                        .GenerateReportPrinterGroup(documentNo, printerGrp, printerName, _SysSetting_IsPrintByQuantity);
                }
            }

            // Runs after group printing and picks up only rows still marked IsPrint = 'N'.
            PrintMulti(documentNo);
        }

        /// <summary>
        /// Prints unprinted rows per printer, then marks every row of the document as printed. If a
        /// print throws, the flag is left unset.
        /// </summary>
        private void PrintMulti(string documentNo)
        {
            // Rows join where the printer's Code equals the line's Printer. Distinct gives one row
            // per printer name, code and format.
            var query = @"Select Distinct printerName as PrinterName, b.Printer, a.Code, a.PrinterFormat, a.IsEnablePrintByQty from AcMultiPrinter a,AcCsd b 
		Where a.Code = b.Printer and b.IsPrint = 'N' and b.DocumentNo = '" + OrmLiteUtils.SqlParam(documentNo) + @"' 
		order by a.Code";

            var rows = _db.SqlList<CustomJoinPOCO_AcMultiPrinterAcCSD_QueryResult>(query);

            foreach (var row in rows)
            {
                var printerFormatName = row.PrinterFormat;
                var printerName = row.PrinterName;
                // A null flag counts as "N". Only an exact "Y" enables per-unit slips.
                bool isEnablePrintByQty = (row.IsEnablePrintByQty ?? "N").Equals("Y");

                /*IF printer format name is not found we should fallback to default Kitchen.mrt in case there is any materials with given printers that should be printed.
                Note: we cannot set printerFormatName to SmartPOSPrinterLibrary.KITCHEN_PRINT_FORMAT_NAME because some clients have custom Kitchen formats per printer - with this type of setup
                pfRpPosKitchen must return multiple tables which the default Kitchen leaves unused.*/
                var reportFormatName = "Kitchen.mrt";
                // A blank or whitespace format name keeps the Kitchen.mrt fallback.
                if (!string.IsNullOrWhiteSpace(printerFormatName))
                    reportFormatName = printerFormatName;

                var docNoParam = OrmLiteUtils.SqlParam(documentNo);
                    
                var printerNo = row.Printer;
                var printerNoParam = OrmLiteUtils.SqlParam(printerNo.ToString());

                // Per-unit slips need both the system setting and this printer's own flag.
                if (_SysSetting_IsPrintByQuantity & isEnablePrintByQty)
                {
                    _pOSPrinterLibrary.PrintKitchenSlipByQty(documentNo, printerNo, reportFormatName, printerName);
                }
                else
                {
                    var reportDataTable = _pOSPrinterLibrary.GetKitchenDataTable(documentNo, printerNo);
                    _pOSPrinterLibrary.PrintReport(reportDataTable, reportFormatName, printerName);
                }
            }
            /*AcCsd isPrint might be required by external vendor so we want to continue updating that info in ""if (_SysSetting_IsPrintByQuantity)"" 
            block as well as this block*/
            _db.ExecuteNonQuery("Update AcCSD Set isPrint = 'Y' Where DocumentNo = '" + OrmLiteUtils.SqlParam(documentNo) + "'");
        }

        /// <summary>
        /// Property names must match the column aliases in PrintMulti's query for SqlList to fill
        /// them.
        /// </summary>
        private class CustomJoinPOCO_AcMultiPrinterAcCSD_QueryResult
        {
            public string PrinterName { get; set; }
            public int Printer { get; set; }
            public int Code { get; set; }
            public string PrinterFormat { get; set; }
            public string IsEnablePrintByQty { get; set; }
        }
    }
}
