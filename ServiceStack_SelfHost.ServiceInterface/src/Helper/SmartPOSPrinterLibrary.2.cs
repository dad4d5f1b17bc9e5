/*
 * Loads Stimulsoft .mrt report layouts from a resolved report folder, fills them with
 * stored-procedure data and sends them to Windows printers. The constructor resolves the folder
 * once, from the system setting's WebApiPOSFolderPath plus "Report". PrintReport copies the data
 * table, adds the first company profile row as SysCompanyProfile, and prints one copy; every
 * public print method ends up calling it. Kitchen slips come from pfRpPosKitchen or
 * pfRpPosKitchenPrinterGroup and can be split so each unit of quantity prints separately.
 * Hold-sale slips use AcMultiPrintFor and AcMultiPrinter to reach one or more comma-separated
 * printer shares.
 */
using Stimulsoft.Report;
using ServiceStack;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.Sql;
using System.IO;
using System.Drawing.Printing;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class SmartPOSPrinterLibrary
    {
        private const string REPORT_FOLDER_NAME = "Report";
        /// <summary>
        /// Default kitchen layout; PrinterHelper also uses it when a printer has no format of its
        /// own.
        /// </summary>
        public const string KITCHEN_PRINT_FORMAT_NAME = "Kitchen.mrt";
        /// <summary>
        /// Name of the table that kitchen data is filled into; the splitting and printing steps
        /// look the table up again by this name.
        /// </summary>
        public const string KITCHEN_DT_NAME = "Kitchen";

        private IDbConnection _db;
        private string _reportFolderPath = string.Empty;






        /// <summary>
        /// The constructor throws when no candidate folder exists, so an instance always holds a
        /// folder that existed when it was built.
        /// </summary>
        public SmartPOSPrinterLibrary(IDbConnection db)
        {
            _db = db;
            SysSetting sysSetting
                = new SysSettingRepo(_db).GetFirstSysSetting();
            string reportFolderPath = PathUtils.CombinePaths(sysSetting.WebApiPOSFolderPath, REPORT_FOLDER_NAME);
            _reportFolderPath = CheckAndReturnValidReportPath(reportFolderPath);
        }

        /// <summary>
        /// Tries the configured folder first, then fixed folders under C:\EldeNix, then the
        /// application base folder, and throws if none exists.
        /// </summary>
        public string CheckAndReturnValidReportPath(string reportDirectory)
        {
            // Forward slashes become backslashes before the existence check, so "C:/pos/Report" is
            // tested as "C:\pos\Report".
            reportDirectory = reportDirectory.Replace("/", @"\");

            if (Directory.Exists(reportDirectory))
            {
                return reportDirectory;
            }

            string secondPossibleFolder_TouchF_B = PathUtils.CombinePaths(@"C:\EldeNix\", @"TouchF&B", REPORT_FOLDER_NAME);
            if (Directory.Exists(secondPossibleFolder_TouchF_B))
            {
                return secondPossibleFolder_TouchF_B;
            }

            string secondPossibleFolder_TouchFNB = PathUtils.CombinePaths(@"C:\EldeNix\", @"TouchFNB", REPORT_FOLDER_NAME);
            if (Directory.Exists(secondPossibleFolder_TouchFNB))
            {
                return secondPossibleFolder_TouchFNB;
            }

            string secondPossibleFolder_TouchPOS = PathUtils.CombinePaths(@"C:\EldeNix\", @"TouchPOS", REPORT_FOLDER_NAME);
            if (Directory.Exists(secondPossibleFolder_TouchPOS))
            {
                return secondPossibleFolder_TouchPOS;
            }

            string currentApplicationBasePath = AppDomain.CurrentDomain.BaseDirectory;
            string secondPossibleFolder_CurrentDir = PathUtils.CombinePaths(currentApplicationBasePath, REPORT_FOLDER_NAME);

            if (Directory.Exists(secondPossibleFolder_CurrentDir))
            {
                return secondPossibleFolder_CurrentDir;
            }


            // The message names only the configured path, not the fallback folders that were also
            // tried.
            throw new DataException("SysSetting's WebApiPOSFolderPath + '/Report' " +
                "path do not correspond to any report folder. Can not print. " +
                "Path tested:'" + reportDirectory + "'");
        }

        public void GenerateReportPrinterGroup(string documentNo, string printerGrp, string printerName,bool isPrintByQuantity)
        {
            // @PrinterName fills the procedure's third and fourth arguments alike.
            string selectProcessString = "Exec pfRpPosKitchenPrinterGroup @DocumentNo, @PrinterGroup, @PrinterName, @PrinterName";

            try
            {

                // The adapter opens its own connection from the connection string instead of using
                // _db's connection.
                SqlDataAdapter sqldataAdapter = new SqlDataAdapter(selectProcessString, _db.ConnectionString);
                sqldataAdapter.SelectCommand.Parameters.AddWithValue("@DocumentNo", documentNo);
                sqldataAdapter.SelectCommand.Parameters.AddWithValue("@PrinterGroup", printerGrp);
                sqldataAdapter.SelectCommand.Parameters.AddWithValue("@PrinterName", printerName);
                DataSet dataSet_ToPrint = new DataSet();

                sqldataAdapter.Fill(dataSet_ToPrint, SmartPOSPrinterLibrary.KITCHEN_DT_NAME);
                sqldataAdapter.Dispose();

                if (isPrintByQuantity)
                    dataSet_ToPrint = this.SpreadCSDQtys_IntoIndivualRecords(dataSet_ToPrint);

                // This path always uses the default Kitchen.mrt layout, whatever format the
                // printer has configured.
                PrintReport(dataSet_ToPrint.Tables[KITCHEN_DT_NAME], SmartPOSPrinterLibrary.KITCHEN_PRINT_FORMAT_NAME, printerName);

            }
            catch (Exception)
            {

                throw;
            }

        }
        
        public void PrintReport(DataTable reportDataTable, string reportFormatName, string printerName)
        {
            DataSet dataSetForPrinting = new DataSet();

            try
            {
                // A DataTable can belong to only one DataSet, and the caller's table may already
                // sit in one, so a detached copy is added instead.
                DataTable buffered = reportDataTable.Copy();

                dataSetForPrinting.Tables.Add(buffered);
                // Adds the first syscompanyProfile row as a SysCompanyProfile table, so the layout
                // receives the company data alongside the slip.
                GetSysCompanyDataTable(dataSetForPrinting);

                StiReport report = new StiReport();

                string loadFileString = PathUtils.CombinePaths(_reportFolderPath, reportFormatName);
                report.Load(loadFileString ?? "");

                // 2. regData (pass dataSource)
                report.RegData(dataSetForPrinting);

                // The printer must be set before Render and Print.
                SetStimulsoftPrinterName(printerName, report);


                // 3. Render && Print
                report.Render(false);
                // Prints without requesting a print dialog and produces a single copy.
                report.Print(false, Convert.ToInt16(1));
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void PrintKitchenSlipByQty(string documentNo,int printerNo,  string reportName, string printerName)
        {
            DataSet dataSetForPrinting = new DataSet();

            try
            {
                DataTable reportDataTable
                    = GetKitchenDataTable(documentNo,printerNo);

                // GetKitchenDataTable returns a detached copy that keeps the name Kitchen, so it
                // can be added here and found again by KITCHEN_DT_NAME.
                dataSetForPrinting.Tables.Add(reportDataTable);

                dataSetForPrinting = SpreadCSDQtys_IntoIndivualRecords(dataSetForPrinting);

                PrintReport(dataSetForPrinting.Tables[KITCHEN_DT_NAME], reportName, printerName);

                SysTerminalSettingRepo sysTerminalSettingRepo
                    = new SysTerminalSettingRepo(_db);
                SysTerminalSetting sysTerminalSetting
                    = sysTerminalSettingRepo.GetFirst();

                // Paper feed and cut happen only on this per-quantity path, and only when the
                // terminal setting enables them.
                if (sysTerminalSetting.GetIsScanPrintCut() == true)
                {
                    RawPrinter.FeedPaper(sysTerminalSetting.ScanPaperFeed);
                    RawPrinter.CutPaper();
                }


            }
            catch (Exception)
            {

                throw;
            }
        }
        public DataTable GetKitchenDataTable(string documentNo,int printerNo)
        {

            string documentNoSqlPara = OrmLiteUtils.SqlParam(documentNo);
            string printerNoSqlPara = OrmLiteUtils.SqlParam(printerNo.ToString());


            // Both values are escaped with SqlParam and inlined as quoted strings, so the printer
            // number reaches the procedure as text.
            SqlDataAdapter sqldataAdapter = new SqlDataAdapter("Exec pfRpPosKitchen '" + documentNoSqlPara + "', '" + printerNoSqlPara + "'", _db.ConnectionString);
            DataSet dataSet = new DataSet();
            sqldataAdapter.Fill(dataSet, SmartPOSPrinterLibrary.KITCHEN_DT_NAME);
            sqldataAdapter.Dispose();

            // The copy is detached from the local DataSet, so callers can add it to their own set.
            return dataSet.Tables[KITCHEN_DT_NAME].Copy();
        }

        private DataSet GetSysCompanyDataTable(DataSet dataSet)
        {
            // The set passed in gains the table; the return value is that same set.
            SqlDataAdapter sqldataAdapter = new SqlDataAdapter("Select top 1 * from syscompanyProfile", _db.ConnectionString);
            sqldataAdapter.Fill(dataSet, "SysCompanyProfile");
            sqldataAdapter.Dispose();

            return dataSet;
        }

        /// <summary>
        /// Expands each position into one group of copies per unit of its quantity. For a position
        /// whose first row has qty 3, every row sharing that PositionNo is copied three times,
        /// under new positions 1001, 1002 and 1003, with each copy's qty set to 1. A void with qty
        /// -2 gives two copies with qty -1. When the first row's qty is 0, no copies are made. The
        /// original rows below 1000 are then removed. PositionNo must be an int column because of
        /// the direct casts.
        /// </summary>
        private DataSet SpreadCSDQtys_IntoIndivualRecords(DataSet dataSet)
        {
            // tempCompareFactor is to compare whether its same as the current 'PositionNo', if not read again.
            //kitchen sp will pass position number, so use dataTable.PositionNo
            int tempCompareFactor = 0;

            //pick a no greater than 999, because Position no come from AccKit, usually 3 digit.
            // it is to differ newly added record with original AccKit.
            int new_positionNo = 1000;

            DataTable table = dataSet.Tables[KITCHEN_DT_NAME];
            DataRowCollection collection_rows = table.Rows;


            DataTable dt_buffer = new DataTable();

            dt_buffer = dataSet.Tables[KITCHEN_DT_NAME].Clone();

            for (int i = 0; i < collection_rows.Count; i++)
            {
                DataRow row = collection_rows[i];



                int currentPositionNo = Convert.ToInt32(row["PositionNo"]);

                if (currentPositionNo != tempCompareFactor)
                {
                    tempCompareFactor = currentPositionNo;

                    int qty = Convert.ToInt32(row["qty"]);

                    //absolute value of qty since its possible to void.
                    int absQty = Math.Abs(qty);

                    // iterate qty. how many row generated. plus additional into generation .

                    for (int j = 1; j <= absQty; j++)
                    {
                        // New positions count up from 1001 across the whole table, so every
                        // generated group gets a distinct number.
                        new_positionNo++;
                        int percent = absQty - 0;
                        if (percent != 0)
                        {

                            foreach (DataRow inRow in collection_rows)
                            {
                                if ((int)inRow["PositionNo"] == tempCompareFactor)
                                {
                                    DataRow dataRow = dt_buffer.NewRow();
                                    // Copies all columns; only PositionNo and the sign of qty are
                                    // rewritten. A qty of 0 in a copied row stays 0.
                                    dataRow.ItemArray = inRow.ItemArray;

                                    dataRow["PositionNo"] = new_positionNo;
                                    int quantity = Convert.ToInt32(dataRow["qty"]);
                                    if (quantity > 0)
                                    {
                                        dataRow["qty"] = 1;
                                    }
                                    if (quantity < 0)
                                    {
                                        dataRow["qty"] = -1;
                                    }
                                    dt_buffer.Rows.Add(dataRow);
                                }
                            }

                        }
                    }

                }
            }

            // a) records that were newly generated.
            if (dt_buffer.Rows.Count > 0)
            {
                // The generated rows join the original table, so the deletion pass below sees both
                // old and new rows.
                dataSet.Tables[KITCHEN_DT_NAME].Merge(dt_buffer);
            }

            // b) delete records. delete accKit with positionno of < 1000 (to be replaced by accDkit)
            foreach (DataRow row in collection_rows)
            {
                // Filled rows are Unchanged, so Delete only marks them, and the collection does
                // not shrink during this loop. Generated rows are at 1000 or above and survive.
                // AcceptChanges afterwards physically removes the marked rows.
                if ((int)row["PositionNo"] < 1000)
                {
                    row.BeginEdit();
                    row.Delete();
                    row.EndEdit();
                }
            }
            // EOF Deletion

            dataSet.Tables[KITCHEN_DT_NAME].AcceptChanges();
            return dataSet;
        }

        private void SetStimulsoftPrinterName(string printerName, StiReport stiReport)
        {
            // An explicit name wins. A blank name keeps the layout's own printer, and when that is
            // also blank the system default printer, read from a new PrintDocument, is used.
            if (!string.IsNullOrWhiteSpace(printerName))
            {
                stiReport.PrinterSettings.PrinterName = printerName;
            }
            else if (string.IsNullOrWhiteSpace(stiReport.PrinterSettings.PrinterName))
            {
                var pd = new PrintDocument();
                stiReport.PrinterSettings.PrinterName = pd.PrinterSettings.PrinterName;
            }





        }
        /// <summary>
        /// Fills a new DataSet with the query's result under the given table name, using a
        /// connection opened from the connection string.
        /// </summary>
        private DataSet ExecuteStoreProc(string query, string tableName)
        {

            SqlDataAdapter sqldataAdapter = new SqlDataAdapter(query, _db.ConnectionString);
            DataSet dataSet = new DataSet();
            sqldataAdapter.Fill(dataSet, tableName);
            sqldataAdapter.Dispose();

            return dataSet;
        }


        public void PrintHoldSale_AllItem(string documentNo)
        {

            // Nothing prints when the document has no unprinted AcCSD lines; this method does not
            // mark any lines as printed.
            if (_db.Count<AcCSD>(csd => csd.IsPrint == "N" && csd.DocumentNo == documentNo) < 1)
                return;


            // All routing rows are loaded once, so the HoldSales checks below run in memory.
            AcMultiPrintFor[] printFOrlist = _db.Select<AcMultiPrintFor>().ToArray();

            // 1. Get Generated DataTable.
            if (printFOrlist.Length < 1)
            {
                // With no routing rows at all, the empty printer name lets
                // SetStimulsoftPrinterName fall back to the layout's printer or the default
                // printer.
                DataTable dataTable = GetHoldSalesDataTable(documentNo);
                PrintReport(dataTable, "HoldSales.mrt", string.Empty);
            }
            else
            {
                // 2. Check for those that need printing, avoid database IO everytime.
                if (printFOrlist.Where(print => print.PrintFor == "HoldSales").Count() > 0)
                {

                    // The HoldSales row's multi-printer names its printers.
                    string printerCode = printFOrlist.First(print => print.PrintFor == "HoldSales").MultiPrinterCode;
                    // Codes are compared as strings, and PrinterName is split on commas, so
                    // "Bar,Kitchen1" gives two prints. First throws when no printer has the code.
                    string[] printerShares
                        = _db.Select<AcMultiPrinter>(mp => mp.Code.ToString() == printerCode).First().PrinterName.Split(',');

                    foreach (string printerShare in printerShares)
                    {

                        // The procedure runs again for each share, so each printer gets freshly
                        // queried data.
                        DataTable dataTable = GetHoldSalesDataTable(documentNo);

                        PrintReport(dataTable, "HoldSales.mrt", printerShare);

                    }

                }
                else
                {
                    DataTable dataTable = GetHoldSalesDataTable(documentNo);

                    PrintReport(dataTable, "HoldSales.mrt", string.Empty);
                }
            }
        }

        private DataTable GetHoldSalesDataTable(string documentNo)
        {
            string documentNoSqlPara = OrmLiteUtils.SqlParam(documentNo);

            string query =
                "Exec pfRpPosCashSales '" + documentNoSqlPara + "'";

            DataSet dataSet
                = ExecuteStoreProc(query, "HoldSales");

            return dataSet.Tables[0];
        }


        public void PrintHoldSale_NewItem(string documentNo)
        {
            string documentNoSqlPara = OrmLiteUtils.SqlParam(documentNo);
            // Printer number '0' is passed to pfRpPosKitchen for hold-kitchen slips.
            string query = "Exec pfRpPosKitchen '" + documentNoSqlPara + "','0'";
            try
            {


                // Any failure from here on, including a missing printer, is rethrown wrapped with
                // the procedure and layout names.
                AcMultiPrintFor[] printFOrlist = _db.Select<AcMultiPrintFor>().ToArray();

                if (printFOrlist.Where(mp => mp.PrintFor == "HoldKitchen").Count() > 0)
                {
                    // The code is taken from the HoldKitchen row. First() below throws when no
                    // printer matches.
                    string printerCode = printFOrlist.First(mp => mp.PrintFor == "HoldKitchen").MultiPrinterCode;

                    List<AcMultiPrinter> printerCodeList
                        = _db.Select<AcMultiPrinter>(mp => mp.Code.ToString() == printerCode);

                    string[] printerShares
                        = printerCodeList.First().PrinterName.Split(',');

                    foreach (string printerShare in printerShares)
                    {
                        // The procedure runs once for each printer share.
                        DataSet dataSet = ExecuteStoreProc(query, KITCHEN_DT_NAME);

                        PrintReport(dataSet.Tables[0], "HoldKitchen.mrt", printerShare);
                    }

                }
                else
                {
                    DataSet dataSet = ExecuteStoreProc(query, KITCHEN_DT_NAME);

                    PrintReport(dataSet.Tables[0], "HoldKitchen.mrt", string.Empty);
                }


            }
            catch (Exception ex)
            {
                throw new Exception("Failed to do Print Hold Sale New Item (sp: pfRpPosKitchen, report: HoldKitchen.mrt), see inner exception for detail.", ex);
            }
        }
    }
}
