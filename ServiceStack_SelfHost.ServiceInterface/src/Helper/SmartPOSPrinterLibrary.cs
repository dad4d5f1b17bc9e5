/*
 * Prints point-of-sale documents (kitchen slips, printer-group slips and hold-sale receipts) by
 * running stored procedures into DataTables and passing them to Stimulsoft report templates. The
 * constructor picks the report folder once from the system settings. Every print path ends in
 * PrintReport, which copies the data, adds the company profile table, loads the .mrt template from
 * that folder, chooses the printer and prints. Print-by-quantity paths first pass the kitchen
 * table through SpreadCSDQtys_IntoIndivualRecords, which turns a position of quantity n into n
 * rows of quantity 1 or -1. Hold-sale paths look up AcMultiPrintFor and AcMultiPrinter and print
 * once for each configured printer name.
 */
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.Types;
using Stimulsoft.Report;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.IO;
using System.Linq;


namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// Class contains methods that print POS receipt specific documents through printers.
    /// </summary>
    public class SmartPOSPrinterLibrary
    {
        const string REPORT_FOLDER_NAME = "Report";
        public const string KITCHEN_PRINT_FORMAT_NAME = "Kitchen.mrt";
        public const string KITCHEN_DT_NAME = "Kitchen";

        /// <summary>
        /// Shared by every query in this class. Each command is created from it and disposed after
        /// its rows are read.
        /// </summary>
        IDbConnection _db;
        /// <summary>
        /// Set once by the constructor and used by PrintReport to locate every template.
        /// </summary>
        string _reportFolderPath = string.Empty;

        /// <summary>
        /// Construction fails with the DataException from CheckAndReturnValidReportPath when no
        /// candidate report folder exists, so an instance always holds a folder that existed when
        /// it was built.
        /// </summary>
        public SmartPOSPrinterLibrary(IDbConnection db)
        {
            _db = db;
            var sysSettingRepo = new SysSettingRepo(_db);
            SysSetting sysSetting = sysSettingRepo.GetFirstSysSetting();
            var reportDirectory = PathUtils.CombinePaths(sysSetting.WebApiPOSFolderPath, REPORT_FOLDER_NAME);
            _reportFolderPath = CheckAndReturnValidReportPath(reportDirectory);
        }

        /// <summary>
        /// Candidates are tried in this order, and the first that exists wins. First the configured
        /// path, then three fixed folders under C:\EldeNix, then Report beside the running
        /// application's base directory.
        /// </summary>
        public string CheckAndReturnValidReportPath(string reportDirectory)
        {
            // Separators are normalised to backslashes before testing, e.g. a/b/Report becomes
            // a\b\Report. The normalised string is also the one named in the exception message.
            reportDirectory = reportDirectory.Replace("/", @"\");
            if (Directory.Exists(reportDirectory))
                return reportDirectory;
            else
            {
                var reportFolderPath = PathUtils.CombinePaths("C:\\EldeNix\\", "TouchF&B", REPORT_FOLDER_NAME);
                bool isReportFolderPathExisted = Directory.Exists(reportFolderPath);
                if (isReportFolderPathExisted)
                    return reportFolderPath;
                else
                {
                    var reportFolderPathVersion0 = PathUtils.CombinePaths("C:\\EldeNix\\", "TouchFNB", REPORT_FOLDER_NAME);
                    bool isReportFolderPathVersion0 = Directory.Exists(reportFolderPathVersion0);
                    if (isReportFolderPathVersion0)
                        return reportFolderPathVersion0;
                    else
                    {
                        var reportFolderPathVersion1 = PathUtils.CombinePaths("C:\\EldeNix\\", "TouchPOS", REPORT_FOLDER_NAME);
                        bool isReportFolderPathVersion1 = Directory.Exists(reportFolderPathVersion1);
                        if (isReportFolderPathVersion1)
                            return reportFolderPathVersion1;
                        else
                        {
                            // BaseDirectory is the folder the running application was loaded from,
                            // so a Report folder beside the executable is the last candidate.
                            var similarPathToCurrentlyRunningProcess = AppDomain.CurrentDomain.BaseDirectory;
                            var reportFolderPathAsserted = PathUtils.CombinePaths(similarPathToCurrentlyRunningProcess, REPORT_FOLDER_NAME);
                            bool isReportFolderPathAssertedExist = Directory.Exists(reportFolderPathAsserted);
                            if (isReportFolderPathAssertedExist)
                                return reportFolderPathAsserted;
                            else
                            {
                                // Only the first, configured path is named in the message,
                                // although five candidates were tested.
                                var exception = new DataException("SysSetting's WebApiPOSFolderPath + '/Report' path do not correspond to any report folder. Can not print. Path tested:'" + reportDirectory + "'");
                                throw exception;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs pfRpPosKitchenPrinterGroup for one printer group and one printer, then prints the
        /// result with the default Kitchen.mrt template. A result with no rows prints nothing.
        /// </summary>
        public void GenerateReportPrinterGroup(string documentNo, string printerGrp, string printerName, bool isPrintByQuantity)
        {
            // The values are passed as parameters. The printer name is passed twice.
            var query = "Exec pfRpPosKitchenPrinterGroup @DocumentNo, @PrinterGroup, @PrinterName, @PrinterName";

            try
            {
                IDbCommand sda = _db.CreateCommand();
                sda.CommandText = query;
                sda.Parameters.Add(new SqlParameter("@DocumentNo", documentNo));
                sda.Parameters.Add(new SqlParameter("@PrinterGroup", printerGrp));
                sda.Parameters.Add(new SqlParameter("@PrinterName", printerName));
                DataSet dataSet = new DataSet();
                // Load names the table KITCHEN_DT_NAME. The row check below and
                // SpreadCSDQtys_IntoIndivualRecords both find the table by that name.
                using (IDataReader reader = sda.ExecuteReader()) dataSet.Load(reader, LoadOption.OverwriteChanges, KITCHEN_DT_NAME);

                sda.Dispose();
                
                if (dataSet.Tables[KITCHEN_DT_NAME].Rows.Count == 0)
                    return;

                // When set, a position of quantity n becomes n one-unit rows before printing.
                if(isPrintByQuantity)
                    dataSet = SpreadCSDQtys_IntoIndivualRecords(dataSet);

                // The group slip always uses KITCHEN_PRINT_FORMAT_NAME, whatever format the
                // printer row names.
                PrintReport(dataSet.Tables[KITCHEN_DT_NAME], KITCHEN_PRINT_FORMAT_NAME, printerName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 1) Copy dataTable to dataSet.
        /// 2) Add sysSetting data table to dataSet.
        /// 3) Register data in StimulSoft report
        /// 4) Call print.
        /// </summary>
        /// <param name="reportDataTable"></param>
        /// <param name="reportFormatName"></param>
        /// <param name="printerName"></param>
        public void PrintReport(DataTable reportDataTable, string reportFormatName, string printerName)
        {
            DataSet dataSet = new DataSet();
            try
            {
                // A DataTable can belong to only one DataSet, so the caller's table is copied
                // before it is added. Adding the table directly would throw if it already sits in
                // another set, such as the one the spreading step worked on.
                DataTable dtCopy = reportDataTable.Copy();

                dataSet.Tables.Add(dtCopy);
                // The template can then read company details from a second table, named
                // SysCompanyProfile, beside the report data.
                GetSysCompanyDataTable(dataSet);

                StiReport stiReport = new StiReport();

                string reportPath = PathUtils.CombinePaths(_reportFolderPath, reportFormatName);
                // The template is found by file name under the folder chosen in the constructor,
                // e.g. HoldSales.mrt inside that Report folder.
                stiReport.Load(reportPath ?? "");

                stiReport.RegData(dataSet);
                SetStimulsoftPrinterName(printerName, stiReport);
                // Render(false) builds the pages without a progress window. Print(false, 1) then
                // sends one copy without a print dialog, so nothing waits for a user.
                stiReport.Render(false);
                stiReport.Print(false, 1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prints the pfRpPosKitchen rows for one printer number with each unit on its own row.
        /// Afterwards it feeds and cuts the paper when the first terminal setting asks for it.
        /// </summary>
        public void PrintKitchenSlipByQty(string documentNo, int printerNo, string reportName, string printerName)
        {
            DataSet dataSet = new DataSet();
            try
            {
                // GetKitchenDataTable returns a detached copy that is still named Kitchen. That is
                // why it can be added here and found again by KITCHEN_DT_NAME.
                DataTable dtCopy = GetKitchenDataTable(documentNo, printerNo); ;
                dataSet.Tables.Add(dtCopy);
                // The return value is not needed, because the method edits the Kitchen table
                // inside this same DataSet.
                SpreadCSDQtys_IntoIndivualRecords(dataSet);
                // PrintReport copies the spread table again, so the expanded rows are what reach
                // the template.
                PrintReport(dataSet.Tables[KITCHEN_DT_NAME], reportName, printerName);

                //Cut the paper
                var sysTerminalSettingRepo = new SysTerminalSettingRepo(_db);
                var sysTerminalSetting = sysTerminalSettingRepo.GetFirst();

                bool isScanPrintCut = sysTerminalSetting.GetIsScanPrintCut();
                // The feed and cut run only after PrintReport has returned.
                if (isScanPrintCut)
                {
                    RawPrinter.FeedPaper(sysTerminalSetting.ScanPaperFeed); /*feed paper before cutting paper*/
                    RawPrinter.CutPaper();
                }
            }

            catch (Exception)
            {
                throw;
            }
        }

        public DataTable GetKitchenDataTable(string documentNo, int printerNo)
        {
            var docNoParam = OrmLiteUtils.SqlParam(documentNo);
            var printerNoParam = OrmLiteUtils.SqlParam(printerNo.ToString());

            // Both values pass through OrmLiteUtils.SqlParam and are wrapped in single quotes. For
            // example, document A1 and printer 3 give the text Exec pfRpPosKitchen 'A1', '3'.
            var query = "Exec pfRpPosKitchen '" + docNoParam + "', '" + printerNoParam + "'";
            IDbCommand sda = _db.CreateCommand();
            sda.CommandText = query;
            DataSet dataSet = new DataSet();
            using (IDataReader reader = sda.ExecuteReader()) dataSet.Load(reader, LoadOption.OverwriteChanges, KITCHEN_DT_NAME);
            sda.Dispose();

            // Copy detaches the table from the local DataSet, so callers can add it to a set of
            // their own.
            return dataSet.Tables[KITCHEN_DT_NAME].Copy();
        }

        /// <summary>
        /// Get Sys Company data table and merge it to dataSet.
        /// </summary>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        private DataSet GetSysCompanyDataTable(DataSet dataSet)
        {
            IDbCommand sda = _db.CreateCommand();
            // Only the first company profile row is loaded. It goes into a table named
            // SysCompanyProfile in the set passed in.
            sda.CommandText = "Select top 1 * from syscompanyProfile";
            using (IDataReader reader = sda.ExecuteReader()) dataSet.Load(reader, LoadOption.OverwriteChanges, "SysCompanyProfile");
            sda.Dispose();
            return dataSet;
        }

        /// <summary>
        /// This method
        /// 1) Takes last record with PositionNo and spread its quantities (if qty=3 3 new records are added).
        /// 2) Resets original record's qty to 1.
        /// </summary>
        private DataSet SpreadCSDQtys_IntoIndivualRecords(DataSet dataSet)
        {
            /*Spread all quantities into individual records in descending order*/
            int lastPositionNo = 0;
            // New rows are numbered from 1001 upward. The cleanup below removes the originals
            // under 1000, so copies and originals stay apart.
            int currentEntryNo = 1000;
            // Rows read from MariaDB bring its key columns as a primary key, which SqlDataAdapter.Fill never set:
            // dropped, so the Merge below appends.
            dataSet.Tables[KITCHEN_DT_NAME].PrimaryKey = null;
            // This is the live Rows collection, so after the Merge below it also holds the
            // appended copies.
            DataRowCollection dataRow = dataSet.Tables[KITCHEN_DT_NAME].Rows;

            DataTable newAppendedRows = new DataTable();
            newAppendedRows = dataSet.Tables[KITCHEN_DT_NAME].Clone();
            for (int x = 0; x < dataRow.Count; x++)
            {
                DataRow currentRow = dataRow[x];
                int positionNo = Convert.ToInt32(currentRow["PositionNo"]);
                // Only a change of PositionNo starts a new group. Consecutive rows that share a
                // position are handled once, through the group's first row.
                if (positionNo == lastPositionNo)
                {
                    continue;
                }
                else
                {
                    lastPositionNo = positionNo;
                    int qtyCount;
                    {
                        /*Use the absolute qty, so minus qty transactions are spread as well*/
                        var intQty = Convert.ToInt32(currentRow["qty"]);
                        // Example: qty -2 gives two copies, each with qty -1. Qty 0 gives no
                        // copies, so that position's rows are gone once the originals are deleted.
                        qtyCount = Math.Abs(intQty);
                    }

                    for(int j = 1; j <= qtyCount; j++)
                    {
                        // The counter advances once per unit, so all rows copied for that unit
                        // share one new PositionNo. For example, position 1 with qty 3 becomes
                        // 1001, 1002 and 1003, and the next position continues at 1004.
                        currentEntryNo++;
                        if (qtyCount == 0)
                            continue;

                        // Every row with the current position is copied for each unit, not only
                        // the first row. Rows belonging to one position therefore travel together
                        // into each copy.
                        foreach (DataRow subDataRow in dataRow)
                        {
                            int PositionNo = (int)subDataRow["PositionNo"];
                            if (PositionNo != lastPositionNo)
                                continue;

                            DataRow newRow = newAppendedRows.NewRow();
                            newRow.ItemArray = subDataRow.ItemArray; //copy values without pointing to the same memory object

                            newRow["PositionNo"] = currentEntryNo;
                            
                            /*reset positive or negative count to 1*/
                            int quantity = Convert.ToInt32(newRow["qty"]);
                            // Signs are kept: a positive quantity becomes 1 and a negative one
                            // becomes -1, so refunds stay negative on the slip.
                            if (quantity > 0)
                                newRow["qty"] = 1;
                            if (quantity < 0)
                                newRow["qty"] = -1;

                            newAppendedRows.Rows.Add(newRow);
                        }
                    }
                }
            }

            if (newAppendedRows.Rows.Count > 0)
            {
                dataSet.Tables[KITCHEN_DT_NAME].Merge(newAppendedRows);
            }

            //remove old entries
            foreach (DataRow subDataRow in dataRow)
            {
                // Rows loaded by Load are Unchanged, so Delete only marks them Deleted and leaves
                // them in the collection. This lets the foreach keep enumerating.
                if ((int)subDataRow["PositionNo"] < 1000)
                {
                    subDataRow.BeginEdit();
                    subDataRow.Delete();
                    subDataRow.EndEdit();

                }
            }
            // AcceptChanges drops the rows marked Deleted and commits the appended copies. Only
            // the per-unit rows remain.
            dataSet.Tables[KITCHEN_DT_NAME].AcceptChanges();

            return dataSet;
        }

        private void SetStimulsoftPrinterName(string printerName,StiReport stiReport)
        {
            // An explicit name wins. A blank name keeps the printer saved in the template, and
            // only when that is also blank does a new PrintDocument supply the system default
            // printer.
            if (!string.IsNullOrWhiteSpace(printerName))
                stiReport.PrinterSettings.PrinterName = printerName;
            else if (string.IsNullOrWhiteSpace(stiReport.PrinterSettings.PrinterName))
            {
                PrintDocument doc = new PrintDocument();
                stiReport.PrinterSettings.PrinterName = doc.PrinterSettings.PrinterName;
            }
        }

        /// <summary>
        /// Runs any command text and loads its results into a new DataSet under tableName. Callers
        /// read Tables[0].
        /// </summary>
        private DataSet ExecuteStoreProc(string query, string tableName) 
        {

            IDbCommand sda = _db.CreateCommand();
            sda.CommandText = query;
            DataSet DataSet = new DataSet();
            using (IDataReader reader = sda.ExecuteReader()) DataSet.Load(reader, LoadOption.OverwriteChanges, tableName);
            sda.Dispose();
            return DataSet;
        }

        #region Hold Sales
        public void PrintHoldSale_AllItem(string documentNo)
        {
            // Nothing prints when the document has no AcCSD rows still marked IsPrint = 'N'.
            var csdCountUnprinted = _db.Count<AcCSD>(csd => csd.IsPrint == "N" && csd.DocumentNo == documentNo);
            if (csdCountUnprinted < 1)
                return;

            var acMultiPrintFors = _db.Select<AcMultiPrintFor>().ToArray();
            // With no AcMultiPrintFor rows at all, or none for HoldSales, one receipt is printed
            // with an empty printer name. SetStimulsoftPrinterName then falls back to the
            // template's printer or the system default.
            if (acMultiPrintFors.Length < 1)
            {
                DataTable dt = GetHoldSalesDataTable(documentNo);
                PrintReport(dt, "HoldSales.mrt", string.Empty);
            }
            else
            {
                bool isPrintForHoldSales = acMultiPrintFors.Where((print) => print.PrintFor == "HoldSales").Count() > 0;
                if (isPrintForHoldSales)
                {
                    var multiPrinterCode = acMultiPrintFors.First((print) => print.PrintFor == "HoldSales").MultiPrinterCode;
                    // The AcMultiPrinter whose Code, as text, equals MultiPrinterCode holds a
                    // comma-separated PrinterName, so 'Bar,Counter' prints two receipts. First
                    // throws if no such printer exists.
                    string[] printerNames = _db.Select<AcMultiPrinter>(mp => mp.Code.ToString() == multiPrinterCode).First().PrinterName.Split(',');
                    foreach (string printer in printerNames)
                    {
                        // The procedure runs again for each printer, so each receipt gets a fresh
                        // table.
                        DataTable dt = GetHoldSalesDataTable(documentNo);
                        string printerName = printer;
                        PrintReport(dt, "HoldSales.mrt", printerName);
                    }
                }
                else
                {
                    DataTable dt = GetHoldSalesDataTable(documentNo);
                    PrintReport(dt, "HoldSales.mrt", string.Empty);
                }
            }
        }

        private DataTable GetHoldSalesDataTable(string documentNo)
        {
            var documentNoParam = OrmLiteUtils.SqlParam(documentNo);
            var query = "Exec pfRpPosCashSales '" + documentNoParam + "'";
            DataSet dataset = ExecuteStoreProc(query, "HoldSales");
            DataTable dt = dataset.Tables[0];
            return dt;
        }


        public void PrintHoldSale_NewItem(string documentNo)
        {
            var documentNoParam = OrmLiteUtils.SqlParam(documentNo);
            // Printer number '0' is passed to pfRpPosKitchen. Unlike PrintHoldSale_AllItem, there
            // is no check for unprinted rows before printing.
            var query = "Exec pfRpPosKitchen '" + documentNoParam + "','0'"; 

            try
            {
                var acMultiPrintFors = _db.Select<AcMultiPrintFor>().ToArray();
                bool isPrintForHoldKitchen = acMultiPrintFors.Where((mp) => mp.PrintFor == "HoldKitchen").Count() > 0;
                if (isPrintForHoldKitchen)
                {
                    // Same lookup as the hold-sales path, but for PrintFor HoldKitchen and the
                    // HoldKitchen.mrt template.
                    var multiPrinterCode = acMultiPrintFors.First((mp) => mp.PrintFor == "HoldKitchen").MultiPrinterCode;
                    var multiPrinter = _db.Select<AcMultiPrinter>(mp => mp.Code.ToString() == multiPrinterCode)
                            .First();
                    
                    var multiPrinterName = multiPrinter.PrinterName;
                    string[] printerNames = multiPrinterName.Split(',');
                    foreach (string printerName in printerNames)
                    {
                        DataSet DataSet = ExecuteStoreProc(query, KITCHEN_DT_NAME);
                        PrintReport(DataSet.Tables[0], "HoldKitchen.mrt", printerName);
                    }
                }
                else
                {
                    DataSet DataSet = ExecuteStoreProc(query, KITCHEN_DT_NAME);
                    PrintReport(DataSet.Tables[0], "HoldKitchen.mrt", string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing AcMultiPrinter row from First, is rethrown
                // wrapped with the procedure and template names. The original stays as the inner
                // exception.
                throw new Exception("Failed to do Print Hold Sale New Item (sp: pfRpPosKitchen, report: HoldKitchen.mrt), see inner exception for detail.", ex);
            }        
        }
        #endregion
    }
}
