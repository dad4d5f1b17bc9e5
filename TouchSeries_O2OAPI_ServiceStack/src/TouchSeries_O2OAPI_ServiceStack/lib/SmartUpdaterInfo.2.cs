/*
 * Checks at start-up whether the SQL Server database's recorded version and build match this
 * program's own, and brings the database forward by running SQL script files that sit beside the
 * executable. A single instance supplies the program name, version, build and executable path,
 * while static methods create two bookkeeping tables, seed a version row, register the expected
 * scripts and compare versions. VersionControl is the entry point: it calls VersionChecking (which
 * also calls RegisterScript when a version row exists), asks the user through message boxes, and
 * then runs RunUpdateScript, launches the external updater, or exits the application. Every
 * database method opens and closes its own connection from the one connection string read when the
 * class loads, and most failures are shown in a message box rather than thrown. The tables must
 * exist before VersionControl can do its work, so InitSystemTablesAndData is expected to have run
 * first.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using ServiceStack.OrmLite;
using System.Configuration;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    /// <summary>
    /// Holds the identity the updater works with. Only one instance is built, through Instance, and
    /// nearly every other member is static.
    /// </summary>
    public class SmartUpdaterInfo
    {
        /// <summary>
        /// VersionChecking and VersionControl pass these values between them as their ToString
        /// names, not as numbers, so renaming a member changes the strings that both sides compare.
        /// </summary>
        public enum VersionStatus { DatabaseNotUpdate = 1, ApplicationNotUpdate = 2, DatabaseAndApplicationMatch = 3, VersionNotFound = 4 }
        /// <summary>
        /// Read once, when the type is first used. If the named entry is missing, the indexer
        /// returns null and ToString throws, so the type fails to initialise.
        /// </summary>
        private static string _ConfigurationConnectionString = ConfigurationManager.ConnectionStrings["TouchO2O"].ToString();
        /// <summary>
        /// Stays null until Instance first runs, then holds the only instance.
        /// </summary>
        private static SmartUpdaterInfo FInstance = null;
        private string FProgramPath;

        /// <summary>
        /// Keys for the name=value pairs that getProgramCommand joins with semicolons.
        /// </summary>
        public const string ParamProgramName = "ProgramName";
        public const string ParamProgramVersion = "ProgramVersion";
        public const string ParamProgramBuildNo = "ProgramBuild";
        public const string ParamProgramPath = "ProgramPath";
        public const string ParamCoverYearVersion = "CoverYearVersion";

        /// <summary>
        /// Executable that OpenSmartUpdater launches.
        /// </summary>
        public const string SmartUpdaterPath = @"C:\SmartAcc\SmartUpdater\SmartUpdater.exe";
        public const string DEBUG_SmartUpdaterPath = @"E:\Working Directory\SmartUpdater\SmartUpdater\bin\Debug\SmartUpdater.exe";

        /// <summary>
        /// ProductVersion and ProductBuild are the application's version that VersionChecking
        /// compares against the database row, so both must parse as decimals. UpdateScriptName is
        /// registered under this version and build, and UpgradeScriptName under this version with
        /// build 0000.
        /// </summary>
        public const string ProductName = "TouchSeries O2O API";
        public const string ProductVersion = "2023.1";
        public const string ProductBuild = "0001";
        public const string UpdateScriptName = "TouchSeriesO2OAPI_Upgrade_2023_1_Build0001.sql";
        public const string UpgradeScriptName = "TouchSeriesO2OAPI_Upgrade_2023_1_Build0000.sql";

        /// <summary>
        /// Used as AcSystemID in AcSystemWebAPI and as ProductName in AcSmartUpdaterWebAPI. Every
        /// lookup and insert keys on it, so changing it orphans existing rows.
        /// </summary>
        public string ProgramName
        {
            get
            {
                return "TouchSeriesO2OAPI";
            }
        }

        public string ProgramVersion
        {
            get
            {
                return ProductVersion;
            }
        }

        public string ProgramBuildNo
        {
            get
            {
                return ProductBuild;
            }
        }

        public string ProgramPath
        {
            get { return FProgramPath; }
            set { FProgramPath = value; }
        }

        /// <summary>
        /// Protected, so outside code gets an instance through Instance. The executable path set
        /// here decides where RunUpdateScript looks for script files.
        /// </summary>
        protected SmartUpdaterInfo()
        {
            ProgramPath = Application.ExecutablePath;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static SmartUpdaterInfo Instance()
        {
            if (FInstance == null)
                FInstance = new SmartUpdaterInfo();

            return FInstance;
        }

        /// <summary>
        /// Produces, for example,
        /// "ProgramName=...;ProgramVersion=2023.1;ProgramBuild=0001;ProgramPath=&lt;exe
        /// path&gt;;CoverYearVersion=9999", which OpenSmartUpdater passes as the updater's command
        /// line.
        /// </summary>
        public string getProgramCommand()
        {
            return String.Format(@"{0}={1};{2}={3};{4}={5};{6}={7};{8}={9}",
                ParamProgramName, ProgramName,
                ParamProgramVersion, ProgramVersion,
                ParamProgramBuildNo, ProgramBuildNo,
                ParamProgramPath, ProgramPath,
                ParamCoverYearVersion, "9999"
                );
        } 

        /// <summary>
        /// Ends every running process with that name and waits for each one to exit, so a fresh
        /// copy started right after does not overlap an old one.
        /// </summary>
        public static void KillSmartUpdater()
        {
            System.Diagnostics.Process[] _list = System.Diagnostics.Process.GetProcessesByName("SmartUpdater");
            foreach (System.Diagnostics.Process proc in _list)
            {
                proc.Kill();
                proc.WaitForExit();
            }
        }

        public static void OpenSmartUpdater()
        {
            // Any updater that is already open is closed first, so only the newly started copy
            // with this program's arguments is left running.
            SmartUpdaterInfo.KillSmartUpdater();

            try
            {
                // If the file is missing, Process.Start throws. The catch below turns that into a
                // message box and the method returns normally.
                System.Diagnostics.Process.Start(SmartUpdaterInfo.SmartUpdaterPath, SmartUpdaterInfo.Instance().getProgramCommand());
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "SmartUpdater.exe Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates the AcSmartUpdaterWebAPI and AcSystemWebAPI tables and inserts the default AcSystemWebAPI record.
        /// </summary>
        public static void InitSystemTablesAndData()
        {
            // The two tables are created before the insert, because the insert needs
            // AcSystemWebAPI to exist. Each step is guarded by IF not exists, so repeating the
            // call leaves existing tables and rows untouched.
            SmartUpdaterInfo.CreateSmartUpdaterTableToDB();
            SmartUpdaterInfo.CreateSmartUpdaterTableToDB_AcSystemWebAPI();
            SmartUpdaterInfo.InsertDefaultRecord_AcSystemWebAPI();
        }

        /// <summary>
        /// Creates the script register table. There is one row per (ProductName, ProductVersion,
        /// ProductBuild, ScriptSeq), and it tracks whether the script has run, how many attempts
        /// were made, whether the last attempt failed, and the error text.
        /// </summary>
        public static void CreateSmartUpdaterTableToDB()
        {
            StringBuilder SB = new StringBuilder();

            SB.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSmartUpdaterWebAPI]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            SB.AppendLine("BEGIN");
            SB.AppendLine("CREATE TABLE [dbo].[AcSmartUpdaterWebAPI](");
            SB.AppendLine("[ProductName] [nvarchar](50) NOT NULL,");
            SB.AppendLine("[ProductVersion] [nvarchar](20) NOT NULL,");
            SB.AppendLine("[ProductBuild] [nvarchar](10) NOT NULL,");
            SB.AppendLine("[ScriptSeq] [int] NOT NULL DEFAULT ((1)),");
            SB.AppendLine("[ScriptFileName] [nvarchar](50) NOT NULL,");
            SB.AppendLine("[IsScriptRun] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            SB.AppendLine("[ScriptRunCount] [int] NOT NULL DEFAULT ((0)),");
            SB.AppendLine("[IsScriptRunHasError] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            SB.AppendLine("[ScriptRunDate] [datetime] NULL,");
            SB.AppendLine("[ErrorLog] [nvarchar](4000) NULL,");
            SB.AppendLine("CONSTRAINT [PK_AcSmartUpdaterWebAPI] PRIMARY KEY CLUSTERED");
            SB.AppendLine("(");
            SB.AppendLine("[ProductName] ASC,");
            SB.AppendLine("[ProductVersion] ASC,");
            SB.AppendLine("[ProductBuild] ASC,");
            SB.AppendLine("[ScriptSeq] ASC");
            SB.AppendLine(")");
            SB.AppendLine(") ON [PRIMARY]");
            SB.AppendLine("END");

            // The connection is closed in finally even when the batch fails. Failures only show a
            // message, so a caller cannot tell that the table was not created.
            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand(SB.ToString(), _Connection);
                _Command.CommandTimeout = 600;
                _Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }
        }

        /// <summary>
        /// Creates the table that holds one version row per program, keyed by AcSystemID.
        /// </summary>
        public static void CreateSmartUpdaterTableToDB_AcSystemWebAPI()
        {
            StringBuilder SB = new StringBuilder();

            SB.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSystemWebAPI]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            SB.AppendLine("BEGIN");
            SB.AppendLine("CREATE TABLE [dbo].[AcSystemWebAPI](");
            SB.AppendLine("[AcSystemID] [nvarchar](40) NOT NULL,");
            SB.AppendLine("[SystemVersion] [nvarchar](20) NOT NULL,");
            SB.AppendLine("[SystemBuildNumber] [nvarchar](10) NOT NULL,");
            SB.AppendLine("[EditDate] [datetime] NULL,");
            SB.AppendLine("CONSTRAINT [PK_AcSystemWebAPI] PRIMARY KEY CLUSTERED");
            SB.AppendLine("(");
            SB.AppendLine("[AcSystemID] ASC");
            SB.AppendLine(")");
            SB.AppendLine(") ON [PRIMARY]");
            SB.AppendLine("END");

            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand(SB.ToString(), _Connection);
                _Command.CommandTimeout = 600;
                _Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }
        }

        public static void InsertDefaultRecord_AcSystemWebAPI()
        {
            StringBuilder SB = new StringBuilder();

            // The default row goes in only when the table lacks this program's row. It sets an old
            // version so that every registered script counts as pending.
            SB.AppendLine("IF not exists (SELECT * FROM AcSystemWebAPI WHERE AcSystemID = @AcSystemID)");
            SB.AppendLine("BEGIN");
            SB.AppendLine("INSERT INTO AcSystemWebAPI(AcSystemID,SystemVersion,SystemBuildNumber,EditDate)");
            SB.AppendLine("VALUES(@AcSystemID,@SystemVersion,@SystemBuildNumber,GETDATE())");
            SB.AppendLine("END");

            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand(SB.ToString(), _Connection);
                // AcSystemID is the program name, matching what
                // GetSystemCurrentVersionWithBuildNumber and VersionChecking look up.
                _Command.Parameters.AddWithValue("AcSystemID", Instance().ProgramName);
                _Command.Parameters.AddWithValue("SystemVersion", "2020.1");
                _Command.Parameters.AddWithValue("SystemBuildNumber", "0000");
                _Command.CommandTimeout = 600;
                _Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }
        }
       
        /// <summary>
        /// Returns the database version in the form "SystemVersion Build SystemBuildNumber", for
        /// example "2022.2 Build 0000". With no row it returns the application's own version and
        /// build, so nothing counts as newer. On an error it shows a message and returns an empty
        /// string.
        /// </summary>
        private static string GetSystemCurrentVersionWithBuildNumber()
        {
            string systemVersionWithBuildNumber = string.Empty;
            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand("SELECT * FROM AcSystemWebAPI WHERE AcSystemID=@AcSystemID", _Connection);
                _Command.CommandTimeout = 600;
                _Command.Parameters.AddWithValue("AcSystemID", Instance().ProgramName);
                DataTable _Table = new DataTable();
                SqlDataAdapter _Adapter = new SqlDataAdapter(_Command);
                _Adapter.Fill(_Table);
                // This format must match the SQL concatenation ProductVersion + ' Build ' +
                // ProductBuild, because RegisterScript and RunUpdateScript compare the two as
                // strings.
                if (_Table.Rows.Count > 0)
                {
                    systemVersionWithBuildNumber = String.Format(@"{0} Build {1}", _Table.Rows[0]["SystemVersion"].ToString(), _Table.Rows[0]["SystemBuildNumber"].ToString());
                }
                else
                    systemVersionWithBuildNumber = String.Format(@"{0} Build {1}", ProductVersion, ProductBuild);
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }

            return systemVersionWithBuildNumber;
        }

        /// <summary>
        /// Rebuilds the list of pending scripts in a single batch. It first deletes rows newer than
        /// the database version that have neither run nor failed, then inserts each known script
        /// only where its version and build key is absent. Rows that have already run or failed are
        /// left in place.
        /// </summary>
        public static void RegisterScript()
        {
            StringBuilder SB = new StringBuilder();
            // Compares as strings. With the database at "2022.1 Build 0000", a pending row "2023.1
            // Build 0001" sorts higher and is deleted, while a row "2021.2 Build 0000" is kept.
            // The inserts that follow restore whichever of the deleted rows are still listed here.
            SB.AppendLine(String.Format(@"DELETE AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND IsScriptRun = 'N' AND IsScriptRunHasError = 'N' AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber", Instance().ProgramName));
            SB.AppendLine();
            // Build 0000 of the current version carries the upgrade script, and the current build
            // (next block) carries the update script. RunUpdateScript's ordering makes the 0000
            // row run first.
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, Instance().ProgramVersion, "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, Instance().ProgramVersion, "0000", UpgradeScriptName));
            SB.AppendLine(@"END");
            SB.AppendLine();
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, Instance().ProgramVersion, Instance().ProgramBuildNo));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, Instance().ProgramVersion, Instance().ProgramBuildNo, UpdateScriptName));
            SB.AppendLine(@"END");
            SB.AppendLine();
            // Older releases' upgrade scripts are registered as well, so a database several
            // versions behind gets each one in version order. ScriptSeq is always 1, so each
            // version and build has a single script.
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, "2022.1", "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, "2022.1", "0000", "TouchSeriesO2OAPI_Upgrade_2022_1_Build0000.sql"));
            SB.AppendLine(@"END");
            SB.AppendLine();
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, ProductVersion, "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, ProductVersion, "0000", UpgradeScriptName));
            SB.AppendLine(@"END");
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, "2022.2", "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, "2022.2", "0000", "TouchSeriesO2OAPI_Upgrade_2022_2_Build0000.sql"));
            SB.AppendLine(@"END");
            SB.AppendLine();
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, "2021.2", "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, "2021.2", "0000", "TouchSeriesO2OAPI_Upgrade_2021_2_Build0000.sql"));
            SB.AppendLine(@"END");
            SB.AppendLine();
            SB.AppendLine(String.Format(@"IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", Instance().ProgramName, "2021.1", "0000"));
            SB.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            SB.AppendLine(String.Format(@"VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", Instance().ProgramName, "2021.1", "0000", "TouchSeriesO2OAPI_Upgrade_2021_1_Build0000.sql"));
            SB.AppendLine(@"END");
            SB.AppendLine();

            // Read before this connection opens, because the lookup opens its own. If it fails it
            // returns an empty string, every pending row then compares greater, and the delete
            // clears all of them before the inserts put the listed ones back.
            string systemCurrentVersionWithBuildNumber = GetSystemCurrentVersionWithBuildNumber();
            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand(SB.ToString(), _Connection);
                _Command.CommandTimeout = 600;
                _Command.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", systemCurrentVersionWithBuildNumber ?? string.Empty);
                _Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }
        }
        
        /// <summary>
        /// Returns two strings: element 0 is a VersionStatus name and element 1 is the database
        /// version for display, or "Unknown". On a database error a message is shown and both
        /// elements stay null.
        /// </summary>
        private static string[] VersionChecking()
        {
            string[] versionResult = new string[2];

            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                // If the version table does not exist, the result is VersionNotFound and no other
                // query runs.
                SqlCommand _Command = new SqlCommand("select 1 as rCount from sys.objects where name = 'AcSystemWebAPI' and type_desc = 'USER_TABLE'", _Connection);
                _Command.CommandTimeout = 600;
                DataTable _Table = new DataTable();
                SqlDataAdapter _Adapter = new SqlDataAdapter(_Command);
                _Adapter.Fill(_Table);
                if (_Table.Rows.Count > 0)
                {
                    SqlCommand _Command_SystemWebAPI = new SqlCommand("Select * From AcSystemWebAPI Where AcSystemID=@AcSystemID", _Connection);
                    _Command_SystemWebAPI.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);
                    DataTable _Table_SystemWebAPI = new DataTable();
                    SqlDataAdapter _Adapter_SystemWebAPI = new SqlDataAdapter(_Command_SystemWebAPI);
                    _Adapter_SystemWebAPI.Fill(_Table_SystemWebAPI);
                    if (_Table_SystemWebAPI.Rows.Count > 0)
                    {
                        // The stored strings are read as decimals, so "2023.1" becomes 2023.1 and
                        // "0001" becomes 1. A value that is not numeric throws and ends in the
                        // catch below.
                        decimal dbSystemVersion = Convert.ToDecimal(_Table_SystemWebAPI.Rows[0]["SystemVersion"]);
                        decimal dbSystemBuildNumber = Convert.ToDecimal(_Table_SystemWebAPI.Rows[0]["SystemBuildNumber"]);

                        // Script registration is refreshed here as a side effect whenever a
                        // version row exists, before the status is decided. When no row or table
                        // exists it is not called, which is why VersionControl calls
                        // RegisterScript itself in that case.
                        RegisterScript();

                        // With the application at 2023.1 build 1: a database at 2022.2 build 0 is
                        // DatabaseNotUpdate, 2023.1 build 1 is DatabaseAndApplicationMatch, and
                        // 2023.1 build 2 or 2024.1 falls to ApplicationNotUpdate. The
                        // non-short-circuit operators evaluate both sides, but no side has side
                        // effects.
                        if (dbSystemVersion < Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) | (dbSystemVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) & dbSystemBuildNumber < Convert.ToDecimal(SmartUpdaterInfo.ProductBuild)))
                            versionResult[0] = SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString();
                        else if (dbSystemVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) &  dbSystemBuildNumber == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild))
                            versionResult[0] = SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString();
                        else if (dbSystemVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) & dbSystemBuildNumber == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild))
                            versionResult[0] = SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString();
                        else
                            versionResult[0] = SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString();

                        // Built from the raw stored strings, so leading zeros such as "0001" are
                        // kept for display.
                        versionResult[1] = String.Format(@"{0} Build {1}", _Table_SystemWebAPI.Rows[0]["SystemVersion"].ToString(), _Table_SystemWebAPI.Rows[0]["SystemBuildNumber"].ToString());
                    }
                    else
                    {
                        versionResult[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                        versionResult[1] = "Unknown";
                    }
                }
                else
                {
                    versionResult[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                    versionResult[1] = "Unknown";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }

            return versionResult;
        }

        /// <summary>
        /// Runs the start-up check: it reads the status, offers to upgrade the database or the
        /// application, checks again, then confirms that the current version's scripts ran without
        /// error. Every path that rejects the database calls Application.Exit and returns, so
        /// nothing after it runs.
        /// </summary>
        public static void VersionControl()
        {
            try
            {
                string[] _ResultStatus = SmartUpdaterInfo.VersionChecking();

                StringBuilder sb = new StringBuilder();
                // An older database is upgraded in place when the user agrees. Execution then
                // falls through to the second VersionChecking call, which decides whether the
                // upgrade was enough.
                if (_ResultStatus[0] == SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString())
                {
                    sb.AppendFormat(@"The login database is not updated.{0}{0}", Environment.NewLine);
                    sb.AppendFormat(@"Database version: {0}{1}", _ResultStatus[1], Environment.NewLine);
                    sb.AppendFormat(@"Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                    sb.AppendFormat(@"Do you want to perform database upgrade now?{0}{0}{0}", Environment.NewLine);
                    sb.AppendLine(@"*WARNING*");
                    sb.AppendLine("Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.");
                    // No is the default button, so pressing Enter declines the upgrade and the
                    // application exits.
                    if (MessageBox.Show(sb.ToString(), "Database Not Updated", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        SmartUpdaterInfo.RunUpdateScript();
                    }
                    else
                    {
                        sb.Clear();
                        sb.AppendFormat(@"Unable to login to database that is not match with the application version.{0}{0}", Environment.NewLine);
                        sb.AppendFormat(@"Database version: {0}{1}", _ResultStatus[1].ToString(), Environment.NewLine);
                        sb.AppendFormat(@"Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                        sb.AppendLine(@"Please perform database upgrade.");
                        MessageBox.Show(sb.ToString(), "Database Not Updated", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                }
                else if (_ResultStatus[0] == SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString())
                {
                    sb.Clear();
                    sb.AppendFormat(@"The application is not updated.{0}{0}", Environment.NewLine);
                    sb.AppendFormat(@"Database version: {0}{1}", _ResultStatus[1].ToString(), Environment.NewLine);
                    sb.AppendFormat(@"Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                    sb.AppendLine(@"Do you want to perform system upgrade now?");
                    if (MessageBox.Show(sb.ToString(), "Application Not Updated", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        SmartUpdaterInfo.OpenSmartUpdater();
                        Application.Exit();
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Unable to login to database that is not match with the application version." + Environment.NewLine + Environment.NewLine +
                          "Database version: " + _ResultStatus[1].ToString() + Environment.NewLine + "Application version: " + "2023.1 Build" + "0001" + Environment.NewLine + Environment.NewLine +
                          "Please perform system upgrade.", "Application Not Updated", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                }
                else if(_ResultStatus[0] == SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString())
                {
                    if (MessageBox.Show("The login database is not updated." + Environment.NewLine + Environment.NewLine +
                              "Database version: " + _ResultStatus[1].ToString() + Environment.NewLine + "Application version: " + "2023.1 Build" + "0001" + Environment.NewLine + Environment.NewLine +
                              "Do you want to perform database upgrade now?" + Environment.NewLine + Environment.NewLine + Environment.NewLine +
                              "*WARNING*" + Environment.NewLine + "Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.",
                              "Database Not Updated", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            SmartUpdaterInfo.RegisterScript();
                            SmartUpdaterInfo.RunUpdateScript();
                        }
                        else
                        {
                            MessageBox.Show("Unable to login to database that is not match with the application version." + Environment.NewLine + Environment.NewLine +
                                "Database version: " + _ResultStatus[1].ToString() + Environment.NewLine + "Application version: " + "2023.1 Build" + "0001" + Environment.NewLine + Environment.NewLine +
                                "Please perform database upgrade.", "Database Not Updated", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Application.Exit();
                            return;
                        }
                }

                // For some user who done the system upgrade will have difference in build number. Which mean it must have difference database version
                // Which system upgrade function not able to catch that.
                string[] versionCheckingResult = SmartUpdaterInfo.VersionChecking();
                // Any status other than a match, including a database still behind after a partial
                // run, closes the application.
                if (versionCheckingResult[0] != SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString())
                {
                    MessageBox.Show("Unable to login to database that is not match with the application version." + Environment.NewLine + Environment.NewLine +
                         "Database version: " + versionCheckingResult[1].ToString() + Environment.NewLine + "Application version: " + "2023.1 Build" + "0001" + Environment.NewLine + Environment.NewLine +
                         "Please contact your system admin.", "Database and Application Not Compatible", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return;
                }

                // Even with matching versions, the scripts registered for the current version must
                // all have run and none may have failed.
                string _ConnectString = _ConfigurationConnectionString;
                SqlConnection _Connection = new SqlConnection(_ConnectString);
                try
                {
                    _Connection.Open();
                    
                    // Selects the current version's upgrade row (build 0000) and its update row
                    // (the current build).
                    SqlCommand _CommandCheckingRunHasError = new SqlCommand("Select ProductVersion,ProductBuild,ScriptFileName,IsScriptRun,IsScriptRunHasError From AcSmartUpdaterWebAPI Where ProductName = @ProductName And ProductVersion=@ProductVersion And ((ProductBuild = '0000') Or (ProductBuild = @ProductBuild) )", _Connection);
                    _CommandCheckingRunHasError.CommandTimeout = 600;
                    _CommandCheckingRunHasError.Parameters.AddWithValue("ProductVersion", ProductVersion);
                    _CommandCheckingRunHasError.Parameters.AddWithValue("ProductBuild", "0001");
                    _CommandCheckingRunHasError.Parameters.AddWithValue("ProductName", Instance().ProgramName);
                    SqlDataAdapter _AdapterCheckingRunHasError = new SqlDataAdapter(_CommandCheckingRunHasError);
                    DataTable _TableCheckingRunHasError = new DataTable();
                    _AdapterCheckingRunHasError.Fill(_TableCheckingRunHasError);
                    StringBuilder sbScriptRunError = new StringBuilder();
                    foreach (DataRow dr in _TableCheckingRunHasError.Rows)
                    {
                        // Build 0000 marks an upgrade script and any other build an update script,
                        // which only changes the message wording. A script that has not run is
                        // reported ahead of its error flag.
                        if (dr["ProductBuild"].ToString() == "0000")
                        {
                            //Checking Upgrade Script Run
                            if (dr["IsScriptRun"].ToString() == "N")
                                sbScriptRunError.AppendLine(@"The upgrade script """ + dr["ScriptFileName"].ToString() + @""" is not run. Please make sure the upgrade script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                sbScriptRunError.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                        else
                        {
                            //Checking Update Script Run
                            if (dr["IsScriptRun"].ToString() == "N")
                                sbScriptRunError.AppendLine(@"The update script """ + dr["ScriptFileName"].ToString() + @""" is not run. Please make sure the update script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                sbScriptRunError.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                    }

                    // One or more problems are shown together in a single message, and then the
                    // application closes.
                    if (sbScriptRunError.Length > 0)
                    {
                        MessageBox.Show(sbScriptRunError.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    _Connection.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"Error checking compatible version.{0}{0}{1}", Environment.NewLine, ex.Message) + Environment.NewLine + "Please make sure all related product is compatible.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }

        /// <summary>
        /// Runs, in version order, each registered script that has not yet run, has had at most 3
        /// attempts and is newer than the database version. The outcome of each run is written back
        /// to its row. A failed script stops the whole run.
        /// </summary>
        public static void RunUpdateScript()
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendLine("SELECT ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName ");
            SB.AppendLine("FROM AcSmartUpdaterWebAPI ");
            // ScriptRunCount counts attempts. Rows with counts 0 to 3 are picked, so a script that
            // keeps failing is tried at most four times.
            SB.AppendLine("WHERE IsScriptRun='N' AND ScriptRunCount<=3 AND ProductName=@ProductName ");
            SB.AppendLine("AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber ");
            SB.AppendLine("ORDER BY ProductVersion, ProductBuild, ScriptSeq");

            string _ConnectString = _ConfigurationConnectionString;
            SqlConnection _Connection = new SqlConnection(_ConnectString);
            try
            {
                _Connection.Open();

                SqlCommand _Command = new SqlCommand(SB.ToString(), _Connection);
                _Command.CommandTimeout = 600;
                _Command.Parameters.AddWithValue("ProductName", Instance().ProgramName);
                // This lookup opens a separate connection of its own. If the version row is
                // missing, the application's own version is used and no row compares greater.
                _Command.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", GetSystemCurrentVersionWithBuildNumber());

                //Prepare RunUpdateScript Checking (Make sure the older version will run first)
                DataTable _Table = new DataTable();
                SqlDataAdapter _Adapter = new SqlDataAdapter(_Command);
                _Adapter.Fill(_Table);

                // Finds the highest version and build whose script ran without error. The loop
                // below skips pending rows at or below it.
                StringBuilder SB_Satisfy = new StringBuilder();
                SB_Satisfy.AppendLine("SELECT TOP 1 ProductVersion+' Build '+ ProductBuild As rRecord ");
                SB_Satisfy.AppendLine("FROM AcSmartUpdaterWebAPI ");
                SB_Satisfy.AppendLine("WHERE IsScriptRun='Y' AND IsScriptRunHasError='N' AND ProductName=@ProductName ");
                SB_Satisfy.AppendLine("ORDER BY ProductVersion DESC, ProductBuild DESC");
                SqlCommand _Command_Satisfy = new SqlCommand(SB_Satisfy.ToString(), _Connection);
                _Command_Satisfy.CommandTimeout = 600;
                _Command_Satisfy.Parameters.AddWithValue("ProductName", Instance().ProgramName);
                DataTable _Table_Satisfy = new DataTable();
                SqlDataAdapter _Adapter_Satisfy = new SqlDataAdapter(_Command_Satisfy);
                _Adapter_Satisfy.Fill(_Table_Satisfy);

                // One progress form is reused for every script and closed after the loop.
                UpdateProgressForm frmU = new UpdateProgressForm();
                foreach (DataRow dr in _Table.Rows)
                {
                    //For the script file version and build that is lower than & build number (for 0000), it is no need to run.
                    if (_Table_Satisfy.Rows.Count > 0)
                    {
                        string currentScriptFileVersionWithBuild = String.Format(@"{0} Build {1}", dr["ProductVersion"].ToString(), dr["ProductBuild"].ToString());
                        // Ordinal string comparison. If the last success was "2022.2 Build 0000",
                        // a pending "2022.1 Build 0000" compares lower and is skipped, while
                        // "2023.1 Build 0000" runs.
                        if (String.Compare(currentScriptFileVersionWithBuild, _Table_Satisfy.Rows[0]["rRecord"].ToString(), StringComparison.OrdinalIgnoreCase) <= 0)
                        { continue; }
                    }

                    // Scripts are looked up in the executable's folder. When the file is absent
                    // the row is left untouched and stays pending for a later run.
                    string sqlScriptFile = Path.GetDirectoryName(Instance().ProgramPath) + "\\" + dr["ScriptFileName"].ToString();
                    if (File.Exists(sqlScriptFile))
                    {
                        // Splits the script wherever a line starts with GO in any case, so each
                        // part runs as its own batch. The GO letters are removed and the rest of
                        // that line begins the next part.
                        Regex regex = new Regex("^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        string[] scriptParts = regex.Split(File.ReadAllText(sqlScriptFile));

                        string errorLog = string.Empty;
                        int i = 1;
                        // The number of parts sets the progress bar's maximum, and each part
                        // advances it by one step.
                        int j = scriptParts.Length;
                        frmU.lblProgress.Text = "-";
                        frmU.pbarMaster.Maximum = j;
                        frmU.pbarMaster.Value = 0;
                        frmU.pbarMaster.Step = 1;
                        frmU.Show();
                        foreach (string sqlStatement in scriptParts)
                        {
                            frmU.lblProgress.Text = String.Format(@"Please wait while system perform upgrading of database...[{0}/{1}]", i.ToString(), j.ToString());
                            frmU.pbarMaster.PerformStep();
                            // Lets the form repaint while the statements run on the UI thread.
                            Application.DoEvents();

                            if (sqlStatement.ToString() != string.Empty)
                            {
                                try
                                {
                                    SqlCommand _CommandRunScript = new SqlCommand(sqlStatement, _Connection);
                                    _CommandRunScript.CommandType = CommandType.Text;
                                    _CommandRunScript.CommandTimeout = 600;
                                    // Runs through the OrmLite command extension on the shared
                                    // connection, with no transaction. Parts that ran before a
                                    // failure stay applied.
                                    _CommandRunScript.ExecNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // The first failing part stops the rest of this script, and
                                    // only its message is kept.
                                    errorLog = ex.Message;
                                    break;
                                }
                            }
                            i++;
                        }

                        // Success marks the row as run, counts the attempt and clears the log.
                        if (errorLog == string.Empty)
                        {
                            SqlCommand _CommandUpdateRunResult = new SqlCommand("UPDATE AcSmartUpdaterWebAPI SET IsScriptRun=@IsScriptRun,ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ScriptRunDate=GetDate(),ErrorLog='' WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", _Connection);
                            _CommandUpdateRunResult.Parameters.AddWithValue("IsScriptRun", "Y");
                            _CommandUpdateRunResult.Parameters.AddWithValue("IsScriptRunHasError", "N");
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductName", dr["ProductName"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductVersion", dr["ProductVersion"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductBuild", dr["ProductBuild"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ScriptSeq", dr["ScriptSeq"].ToString());
                            _CommandUpdateRunResult.ExecNonQuery();
                        }
                        else
                        {
                            // Failure counts the attempt and sets the error flag but leaves
                            // IsScriptRun at N, so a later call retries it while the count allows.
                            // The text is cut to 4000 characters to fit the ErrorLog column.
                            SqlCommand _CommandUpdateRunResult = new SqlCommand("UPDATE AcSmartUpdaterWebAPI SET ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ErrorLog=@ErrorLog,ScriptRunDate=GetDate() WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", _Connection);
                            _CommandUpdateRunResult.Parameters.AddWithValue("IsScriptRunHasError", "Y");
                            if (errorLog.Length > 4000)
                                errorLog = errorLog.Substring(0, 4000);
                            _CommandUpdateRunResult.Parameters.AddWithValue("ErrorLog", errorLog);
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductName", dr["ProductName"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductVersion", dr["ProductVersion"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ProductBuild", dr["ProductBuild"].ToString());
                            _CommandUpdateRunResult.Parameters.AddWithValue("ScriptSeq", dr["ScriptSeq"].ToString());
                            _CommandUpdateRunResult.ExecNonQuery();
                            // Later scripts are not attempted after a failure, because they could
                            // depend on the failed one.
                            break; // Stop Execute Other Script
                        }
                    }
                }
                frmU.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(@"{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _Connection.Close();
            }
        }
    }
}
