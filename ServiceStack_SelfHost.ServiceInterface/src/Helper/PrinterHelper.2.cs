/*
 * Decides which hold-sale and kitchen slips to print for a sales document, reads system settings,
 * and passes the report output to SmartPOSPrinterLibrary. Print_CheckIfRequirePrint_DirectCashSale
 * is the entry point: it prints the hold-sale slip as the hold-print setting says and, when
 * multi-printer holding is on, runs PrintMultiPrinterGroup. That method prints per printer group
 * found in AccsD and increments each group's KitchenItemPrintCount. It then calls PrintMulti,
 * which prints per kitchen printer for AcCsd lines still marked IsPrint 'N' and afterwards marks
 * all of the document's lines 'Y'.
 */
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Stimulsoft.Report;
using System.Drawing.Printing;


namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class PrinterHelper
    {
        private IDbConnection _db;
        /// <summary>
        /// A snapshot taken once at construction; later changes to the setting are not seen by this
        /// instance.
        /// </summary>
        private Boolean _SysSetting_IsPrintByQuantity;
        private SmartPOSPrinterLibrary _pOSPrinterLibrary;

        /// <summary>
        /// Building the library resolves the report folder, so this constructor throws a
        /// DataException when no report folder exists.
        /// </summary>
        public PrinterHelper(IDbConnection db)
        {
            _db = db;
            SysSetting sysSetting = new SysSettingRepo(_db).GetFirstSysSetting();
            _SysSetting_IsPrintByQuantity = sysSetting.GetPrintByQty();
            _pOSPrinterLibrary = new SmartPOSPrinterLibrary(_db);

        }

        public void Print_CheckIfRequirePrint_DirectCashSale(bool isRequestPrint, string documentNo)
        {

            if(isRequestPrint == false)
            {
                return;
            }

            // A second helper on the same connection, which re-reads the settings and resolves the
            // report folder again.
            PrinterHelper printerHelper = new PrinterHelper(_db);
            printerHelper.PrintHoldSales(documentNo);

            SysSettingRepo sysSettingRepo = new SysSettingRepo(_db);
            // The multi-print flag is read fresh from the database here rather than taken from the
            // constructor snapshot.
            if (sysSettingRepo.GetFirstSysSetting().GetHoldPrintMulti() == true)
            {
                printerHelper.PrintMultiPrinterGroup(documentNo);
            }
        }

        public void PrintHoldSales(string documentNo)
        {
            SysSettingHoldPrintEnum holdPrintSetting
                = new SysSettingRepo(_db).GetFirstSysSetting().GetHoldPrintSetting();

            // With this setting nothing prints; any value not matched by the switch below also
            // prints nothing.
            if (holdPrintSetting == SysSettingHoldPrintEnum.NO_PRINTING_MAINTAIN_DATATABLE)
            {
                return;
            }

            switch (holdPrintSetting)
            {
                case SysSettingHoldPrintEnum.PRINT_ALL_ITEM:
                    _pOSPrinterLibrary.PrintHoldSale_AllItem(documentNo);
                    break;

                case SysSettingHoldPrintEnum.PRINT_NEW_ITEM:
                    _pOSPrinterLibrary.PrintHoldSale_NewItem(documentNo);
                    break;
            }
        }

        public void PrintMultiPrinterGroup(string documentNo)
        {
            // Lists the distinct non-zero printer groups among the document's lines; the document
            // number is escaped with SqlParam and placed between quotes.
            string GetKitchenPrinterGroup = @"
Select Distinct PrinterGroup From AccsD where DocumentNo='" + OrmLiteUtils.SqlParam(documentNo) + @"' And PrinterGroup <> 0 
    Group By ItemNo,PrinterGroup,Printer,DocumentNo ";

            List<string> listPrinterGroup
                = _db.SqlColumn<string>(GetKitchenPrinterGroup);
            foreach (string printerGrp in listPrinterGroup)
            {

                string GetMultiPrinter = @"
Select Distinct(PrinterName)  from AcMultiPrinter where PrinterGroup=@printerGrp
";

                List<string> listMultiPrinter
                    = _db.SqlColumn<string>(GetMultiPrinter, new { printerGrp });

                // The count rises once per group on each call, before and regardless of how many
                // printer names the group has, including none.
                _db.ExecuteNonQuery(@"
Update AccsD Set KitchenItemPrintCount = KitchenItemPrintCount+1 where DocumentNo='" + OrmLiteUtils.SqlParam(documentNo) + @"' AND PrinterGroup=@printerGrp
", new { printerGrp });

                foreach (string printerName in listMultiPrinter)
                {
                    // Each printer name gets its own report, split per unit only when the
                    // system-wide print-by-quantity setting is on.
                    _pOSPrinterLibrary.GenerateReportPrinterGroup(documentNo, printerGrp, printerName, _SysSetting_IsPrintByQuantity);
                }

            }

            // Runs after the group loop even when the document has no printer groups.
            PrintMulti(documentNo);
        }


        private void PrintMulti(string documentNo)
        {
            // Joins printers to unprinted lines where the printer Code equals the line's Printer;
            // Distinct yields one row per printer name, printer, code, format and flag
            // combination, ordered by Code.
            string GetKitchenPrinter
                = @"Select Distinct printerName as PrinterName, b.Printer, a.Code, a.PrinterFormat, a.IsEnablePrintByQty from AcMultiPrinter a,AcCsd b 
		Where a.Code = b.Printer and b.IsPrint = 'N' and b.DocumentNo = '" + OrmLiteUtils.SqlParam(documentNo) + @"' 
		order by a.Code";

            List<CustomJoinPOCO_AcMultiPrinterAcCSD_QueryResult> listPrinter
                = _db.SqlList<CustomJoinPOCO_AcMultiPrinterAcCSD_QueryResult>(GetKitchenPrinter);

            foreach (CustomJoinPOCO_AcMultiPrinterAcCSD_QueryResult result in listPrinter)
            {
                string kitchenPrinterFormat = result.PrinterFormat;
                string printerName = result.PrinterName;
                // Only an exact "Y" turns quantity splitting on for a printer; a null value counts
                // as "N".
                bool isPrintByQty = (result.IsEnablePrintByQty ?? "N").Equals("Y");

                // A blank PrinterFormat falls back to the default Kitchen.mrt layout.
                string defaultKitchenFileHtml = SmartPOSPrinterLibrary.KITCHEN_PRINT_FORMAT_NAME;
                if (!String.IsNullOrWhiteSpace(kitchenPrinterFormat))
                {
                    defaultKitchenFileHtml = kitchenPrinterFormat;
                }

                string documentNoSqlPara = OrmLiteUtils.SqlParam(documentNo);

                int kitchenPrinterNo = result.Printer;

                string kitchenPrinterNoSqlPara = OrmLiteUtils.SqlParam(kitchenPrinterNo.ToString());

                // Both the system setting and the printer's own flag must be on; with the system
                // on and the printer at "N", a single unsplit slip comes from GetKitchenDataTable.
                if (this._SysSetting_IsPrintByQuantity && isPrintByQty)
                {
                    _pOSPrinterLibrary.PrintKitchenSlipByQty(documentNo,kitchenPrinterNo, defaultKitchenFileHtml, printerName);
                }
                else
                {
                    DataTable dataTable_ToPrint
                       = _pOSPrinterLibrary.GetKitchenDataTable(documentNo, kitchenPrinterNo);

                    _pOSPrinterLibrary.PrintReport(dataTable_ToPrint, defaultKitchenFileHtml, printerName);
                }
            }

            // Marks every line of the document as printed, including lines whose printer matched
            // no AcMultiPrinter row. If a print above throws, this update is never reached and the
            // lines stay 'N'.
            string sql = "Update AcCSD Set isPrint = 'Y' Where DocumentNo = '" + OrmLiteUtils.SqlParam(documentNo) + "'";
            _db.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Receives the join query's columns by matching their names to these properties.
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
