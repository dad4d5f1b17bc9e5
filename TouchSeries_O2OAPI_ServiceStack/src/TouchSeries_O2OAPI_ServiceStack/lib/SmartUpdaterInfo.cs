/*
 * Checks at start-up that the SQL Server database named by the TouchO2O connection string matches
 * the version and build compiled into this class, and either upgrades the database or starts an
 * external updater when they differ. InitSystemTablesAndData creates two tracking tables and seeds
 * this program's version row. RegisterScript lists upgrade script files as pending rows in the
 * tracking table, and RunUpdateScript runs the pending files found beside the executable and
 * records each outcome. VersionControl ties these together: it compares versions through
 * VersionChecking, prompts the user, runs scripts or starts the updater, checks again, and exits
 * when the versions still differ or a current script has not run or has failed. Every database
 * method opens its own connection from one shared static connection string and reports failures in
 * a message box instead of throwing.
 */
using ServiceStack.OrmLite;
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using TouchSeriesO2OAPISI_lib;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    /// <summary>
    /// Holds this program's version identity as constants and a lazily created single instance,
    /// plus static methods that keep the database's tracking tables in step with that identity.
    /// </summary>
    public class SmartUpdaterInfo
    {
        #region "Constant & Static"

        /// <summary>
        /// Keys of the name=value pairs that getProgramCommand joins with semicolons into the
        /// updater's argument string. Renaming one changes the text the updater receives.
        /// </summary>
        public const string ParamProgramName = "ProgramName";
        public const string ParamProgramVersion = "ProgramVersion";
        public const string ParamProgramBuildNo = "ProgramBuild";
        public const string ParamProgramPath = "ProgramPath";

        /// <summary>
        /// Also a key in getProgramCommand, but its value there is a fixed literal rather than a
        /// property.
        /// </summary>
        public const string ParamCoverYearVersion = "CoverYearVersion";
       
        /// <summary>
        /// Executable that OpenSmartUpdater starts. If it is absent, Process.Start throws and
        /// OpenSmartUpdater shows the error in a message box.
        /// </summary>
        public const string SmartUpdaterPath = @"C:\EldeNix\SmartUpdater\SmartUpdater.exe";
        public const string DEBUG_SmartUpdaterPath = @"E:\Working Directory\SmartUpdater\SmartUpdater\bin\Debug\SmartUpdater.exe";

        public const string ProductName = "TouchSeries O2O API";
        /// <summary>
        /// Application version compared with the database's SystemVersion. VersionChecking parses
        /// it with Convert.ToDecimal, so it must stay a decimal-looking string. The current upgrade
        /// script is also registered and checked under this version.
        /// </summary>
        public const string ProductVersion = "2026.2";
        /// <summary>
        /// Build paired with ProductVersion. Convert.ToDecimal turns it into 0 for the numeric
        /// comparison in VersionChecking, while the SQL text comparisons and the tracking table key
        /// use the four-character string.
        /// </summary>
        public const string ProductBuild = "0000";
        public const string UpdateScriptName = "TouchSeriesO2OAPI_Upgrade_2026_2_Build0000.sql";

        /// <summary>
        /// File name that RegisterScript records for the current ProductVersion. RunUpdateScript
        /// looks for a file with exactly this name in the directory of ProgramPath.
        /// </summary>
        public const string UpgradeScriptName = "TouchSeriesO2OAPI_Upgrade_2026_2_Build0000.sql";



        /// <summary>
        /// Read once, when the class is first used. If the configuration has no entry under this
        /// name, the indexer yields null and ToString throws inside the static initializer, so the
        /// first use of the class fails with a TypeInitializationException.
        /// </summary>
        private static string _ConfigurationConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["TouchO2O"].ToString();

        /// <summary>
        /// Backing field for Instance(). The first call creates it and later calls reuse it.
        /// </summary>
        private static SmartUpdaterInfo FInstance;
        /// <summary>
        /// Defaults to the running executable's full path. getProgramCommand passes it on to the
        /// updater.
        /// </summary>
        private string FProgramPath;

        #endregion

        #region "Constructor & Properties"
        public string ProgramName
        {
            get
            {
                // Used as AcSystemID in AcSystemWebAPI and as ProductName in AcSmartUpdaterWebAPI,
                // so every query in this class filters on this literal. Changing it hides existing
                // rows from the class.
                return "TouchSeriesO2OAPI";
            }
        }
        
        /// <summary>
        /// Need to update value everytime edited
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                // Forwards the ProductVersion constant, so editing that constant changes this
                // value, the updater command line and the rows RegisterScript writes.
                return ProductVersion;
            }
        }

        public string ProgramBuildNo
        {
            get
            {
                // Forwards ProductBuild, the same value the static methods read directly.
                return ProductBuild;
            }
        }

        public string ProgramPath
        {
            get
            {
                return this.FProgramPath;
            }
            set
            {
                // Setting a different path before RunUpdateScript runs changes where the script
                // files are looked up.
                this.FProgramPath = value;
            }

        }

        /// <summary>
        /// Protected so that callers go through Instance() to get the single object.
        /// </summary>
        protected SmartUpdaterInfo()
        {
            // ExecutablePath includes the file name. RunUpdateScript strips it with
            // Path.GetDirectoryName to find the folder that holds the scripts.
            ProgramPath = System.Windows.Forms.Application.ExecutablePath;
        }

        /// <summary>
        /// Implementation of singleton pattern
        /// </summary>
        public static SmartUpdaterInfo Instance()
        {
            // Plain null check: the first caller creates the object and every later caller gets
            // that same object.
            if (FInstance == null)
                FInstance = new SmartUpdaterInfo();
            return FInstance;
        }
        #endregion
        #region "Function"
        /// <summary>
        /// Produces one string of name=value pairs separated by semicolons, in the form
        /// ProgramName=&lt;name&gt;;ProgramVersion=&lt;ProductVersion&gt;;ProgramBuild=&lt;ProductBuild&gt;;ProgramPath=&lt;full
        /// exe path&gt;;CoverYearVersion=9999. Values are inserted exactly as they are.
        /// </summary>
        public string getProgramCommand() {
            String param = String.Format("{0}={1};{2}={3};{4}={5};{6}={7};{8}={9}"
                                        , ParamProgramName, ProgramName
                                        , ParamProgramVersion, ProgramVersion
                                        , ParamProgramBuildNo, ProgramBuildNo
                                        , ParamProgramPath, ProgramPath
                                        , ParamCoverYearVersion, "9999"
                                        );

            return param;
        }
        // Below 2 methods could be used to call SmartUpdater
        public static void KillSmartUpdater()
        {
            // Matches by process name without the .exe extension, so it finds every local process
            // with that name, whatever path it was started from.
            Process[] smartUpdater = Process.GetProcessesByName("SmartUpdater");

            foreach (Process p in smartUpdater)
            {
                // Waiting after each Kill holds this method until the process has ended, so
                // OpenSmartUpdater does not start a new copy while an old one is still shutting
                // down.
                p.Kill();
                p.WaitForExit();
            }
        }

        public static void OpenSmartUpdater()
        {
                // Running instances are ended first, so the copy started here is the one that
                // receives the current command line.
                KillSmartUpdater();
                try
                {
                    // A missing executable makes Process.Start throw, and the catch turns that
                    // into an error box. The caller is not told, and VersionControl still exits
                    // the application afterwards.
                    Process.Start(SmartUpdaterPath, Instance().getProgramCommand()); 
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "SmartUpdater.exe Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
        }

        /// <summary>
        /// Order matters: the AcSystemWebAPI table must exist before its default row is inserted.
        /// Each step catches its own errors, so a failure is shown and the next step still runs.
        /// </summary>
        public static void InitSystemTablesAndData()
        {
            CreateSmartUpdaterTableToDB();
            CreateSmartUpdaterTableToDB_AcSystemWebAPI();
            InsertDefaultRecord_AcSystemWebAPI();
        }

        /// <summary>
        /// Creates the script tracking table only when no user table of that name exists, so repeat
        /// calls leave an existing table and its rows untouched.
        /// </summary>
        public static void CreateSmartUpdaterTableToDB()
        {
            StringBuilder sqlStatement = new StringBuilder();

            //Create table to hold All version Info
            sqlStatement.AppendLine(string.Format("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSmartUpdaterWebAPI]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"));
            sqlStatement.AppendLine("BEGIN");
            sqlStatement.AppendLine("CREATE TABLE [dbo].[AcSmartUpdaterWebAPI](");
            sqlStatement.AppendLine("[ProductName] [nvarchar](50) NOT NULL,");
            sqlStatement.AppendLine("[ProductVersion] [nvarchar](20) NOT NULL,");
            sqlStatement.AppendLine("[ProductBuild] [nvarchar](10) NOT NULL,");
            // ScriptSeq is part of the primary key together with product, version and build. Every
            // row RegisterScript writes uses sequence 1, which gives one row per version and
            // build.
            sqlStatement.AppendLine("[ScriptSeq] [int] NOT NULL DEFAULT ((1)),");
            sqlStatement.AppendLine("[ScriptFileName] [nvarchar](50) NOT NULL,");
            // Flags are the single characters 'Y' and 'N', and the other methods compare them as
            // text.
            sqlStatement.AppendLine("[IsScriptRun] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            // RunUpdateScript adds one per attempt and stops selecting a row once the count passes
            // 3.
            sqlStatement.AppendLine("[ScriptRunCount] [int] NOT NULL DEFAULT ((0)),");
            sqlStatement.AppendLine("[IsScriptRunHasError] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            sqlStatement.AppendLine("[ScriptRunDate] [datetime] NULL,");
            // Sized to match the 4000-character truncation that RunUpdateScript applies before
            // writing an error.
            sqlStatement.AppendLine("[ErrorLog] [nvarchar](4000) NULL,");
            sqlStatement.AppendLine("CONSTRAINT [PK_AcSmartUpdaterWebAPI] PRIMARY KEY CLUSTERED");
            sqlStatement.AppendLine("(");
            sqlStatement.AppendLine("[ProductName] ASC,");
            sqlStatement.AppendLine("[ProductVersion] ASC,");
            sqlStatement.AppendLine("[ProductBuild] ASC,");
            sqlStatement.AppendLine("[ScriptSeq] ASC");
            sqlStatement.AppendLine(")");
            sqlStatement.AppendLine(") ON [PRIMARY]");
            sqlStatement.AppendLine("END");

            // Each database method builds its own connection from the shared string and closes it
            // in finally, so no connection is held between calls.
            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(sqlStatement.ToString(), sqlConn);
                // The timeout is in seconds, so ten minutes. Most commands in this class use the
                // same value.
                sqlCmd.CommandTimeout = 600;
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is only shown and the method returns normally, so callers cannot tell
                // that the table was not created.
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Close in finally runs whether or not Open or the command failed. Closing a
                // connection that never opened does not throw.
                sqlConn.Close();
            }

        }

        /// <summary>
        /// Creates the table that holds one version row per system ID. The existence check means
        /// repeat calls do nothing.
        /// </summary>
        public static void CreateSmartUpdaterTableToDB_AcSystemWebAPI()
        {
            StringBuilder sqlString = new StringBuilder();
            sqlString.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSystemWebAPI]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            sqlString.AppendLine("BEGIN");

            sqlString.AppendLine("CREATE TABLE [dbo].[AcSystemWebAPI](");
            // As the primary key, each system ID has at most one row, which is why the lookups
            // read only row 0.
            sqlString.AppendLine("[AcSystemID] [nvarchar](40) NOT NULL,");
            // Stored as text. VersionChecking converts it with Convert.ToDecimal, so a non-numeric
            // value makes the check fail into its catch block.
            sqlString.AppendLine("[SystemVersion] [nvarchar](20) NOT NULL,");
            sqlString.AppendLine("[SystemBuildNumber] [nvarchar](10) NOT NULL,");
            sqlString.AppendLine("[EditDate] [datetime] NULL,");
            sqlString.AppendLine("CONSTRAINT [PK_AcSystemWebAPI] PRIMARY KEY CLUSTERED");
            sqlString.AppendLine("(");
            sqlString.AppendLine("[AcSystemID] ASC");
            sqlString.AppendLine(")");

            sqlString.AppendLine(") ON [PRIMARY]");

            sqlString.AppendLine("END");

            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(sqlString.ToString(), sqlConn);
                sqlCmd.CommandTimeout = 600;
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }

        }

        /// <summary>
        /// Inserts this program's row only when it has none. An existing row, including its
        /// version, is never overwritten here.
        /// </summary>
        public static void InsertDefaultRecord_AcSystemWebAPI()
        {
            StringBuilder sqlString = new StringBuilder();
            // The table is seeded whenever it lacks this program's row, even when other systems
            // have theirs.
            sqlString.AppendLine("IF not exists (SELECT * FROM AcSystemWebAPI WHERE AcSystemID = @AcSystemID)");
            sqlString.AppendLine("BEGIN");
            sqlString.AppendLine("INSERT INTO AcSystemWebAPI(AcSystemID,SystemVersion,SystemBuildNumber,EditDate)");
            sqlString.AppendLine("VALUES(@AcSystemID,@SystemVersion,@SystemBuildNumber,GETDATE())");
            sqlString.AppendLine("END");

            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(sqlString.ToString(), sqlConn);
                sqlCmd.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);
                // The seeded version is a fixed literal below ProductVersion, so a freshly seeded
                // row makes VersionChecking report DatabaseNotUpdate and VersionControl offer the
                // upgrade. For example, 2020.1 < 2026.2.
                sqlCmd.Parameters.AddWithValue("SystemVersion", "2020.1");
                // The build comes from ProductBuild, so the seeded row carries the application's
                // build with the older version.
                sqlCmd.Parameters.AddWithValue("SystemBuildNumber", SmartUpdaterInfo.ProductBuild);
                sqlCmd.CommandTimeout = 600;
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Returns the database version as 'SystemVersion Build SystemBuildNumber', for example
        /// '2025.2 Build 0000'. When this program has no row it falls back to ProductVersion and
        /// ProductBuild. On a database error it shows the message and returns an empty string.
        /// </summary>
        private static string GetSystemCurrentVersionWithBuildNumber()
        {
            string systemVersionString = string.Empty;

            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();

                // Filters on the program name only, since AcSystemID is the table's whole key.
                SqlCommand sqlCmd = new SqlCommand(@"SELECT * FROM AcSystemWebAPI WHERE AcSystemID=@AcSystemID", sqlConn);
                sqlCmd.CommandTimeout = 600;
                sqlCmd.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);

                DataTable dtRec = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter(sqlCmd);
                da.Fill(dtRec);

                if (dtRec.Rows.Count > 0)
                {
                    // This format must match the SQL expression ProductVersion + ' Build ' +
                    // ProductBuild, because RegisterScript and RunUpdateScript compare the two
                    // strings as text.
                    systemVersionString = string.Format("{0} Build {1}", dtRec.Rows[0]["SystemVersion"].ToString(), dtRec.Rows[0]["SystemBuildNumber"].ToString());
                }
                else
                    systemVersionString = string.Format("{0} Build {1}", ProductVersion, ProductBuild);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }

            return systemVersionString;
        }

        /// <summary>
        /// Sends one batch that first deletes pending rows newer than the database's version, then
        /// inserts one pending row per known upgrade version, each only if it is absent. The
        /// product, versions and file names are written into the SQL text. Only the current
        /// database version is passed as a parameter.
        /// </summary>
        public static void RegisterScript()
        {
            string ver, script;
            StringBuilder strSQl = new StringBuilder();

            // Read before the batch is built. If the lookup failed it is an empty string, every
            // version string compares greater, and all pending error-free rows are deleted before
            // the inserts below re-add the listed ones.
            string currentVersion = GetSystemCurrentVersionWithBuildNumber();
            // Only rows that never ran and never failed are removed. The comparison is on text:
            // '2026.2 Build 0000' > '2025.2 Build 0000' because the first differing character, the
            // fourth, is '6' against '5'.
            strSQl.AppendLine(string.Format("DELETE AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND IsScriptRun = 'N' AND IsScriptRunHasError = 'N' AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber",
                                        SmartUpdaterInfo.Instance().ProgramName));
            strSQl.AppendLine();

            // Each block below follows one pattern. The version becomes part of the file name with
            // '.' replaced by '_', so 2021.1 gives ..._Upgrade_2021_1_Build0000.sql. The row is
            // inserted with sequence 1, not run, run count 0 and no error.
            ver = "2021.1";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            // The existence check keys on product, version and build but not ScriptSeq, so an
            // existing row for that version and build blocks the insert whatever its sequence.
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();

            ver = "2021.2";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();

            ver = "2022.1";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();

            ver = "2022.2";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();


            ver = "2023.1";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();


            ver = "2024.1";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");
            strSQl.AppendLine();


            ver = "2025.2";
            script = string.Format("TouchSeriesO2OAPI_Upgrade_{0}_Build0000.sql", ver.Replace(".", "_"));
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)", SmartUpdaterInfo.Instance().ProgramName, ver, SmartUpdaterInfo.ProductBuild, script));
            strSQl.AppendLine("END");

            // Registers ProductVersion itself, taking its file name from UpgradeScriptName instead
            // of deriving it as the blocks above do.
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN",
                                 SmartUpdaterInfo.Instance().ProgramName, SmartUpdaterInfo.Instance().ProgramVersion, SmartUpdaterInfo.ProductBuild));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)",
                                 SmartUpdaterInfo.Instance().ProgramName, SmartUpdaterInfo.Instance().ProgramVersion, SmartUpdaterInfo.ProductBuild, UpgradeScriptName));
            strSQl.AppendLine("END");



            strSQl.AppendLine();
            strSQl.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterWebAPI WHERE ProductName = N'{0}' AND ProductVersion = N'{1}' AND ProductBuild = N'{2}') BEGIN",
                                 SmartUpdaterInfo.Instance().ProgramName, SmartUpdaterInfo.Instance().ProgramVersion, Instance().ProgramBuildNo));
            strSQl.AppendLine("INSERT INTO AcSmartUpdaterWebAPI (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            strSQl.AppendLine(string.Format("VALUES (N'{0}', N'{1}', N'{2}', 1, N'{3}', N'N',0, N'N', NULL, NULL)",
                                 SmartUpdaterInfo.Instance().ProgramName, SmartUpdaterInfo.Instance().ProgramVersion, Instance().ProgramBuildNo, UpgradeScriptName));
            strSQl.AppendLine("END");

            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(strSQl.ToString(), sqlConn);
                sqlCmd.CommandTimeout = 600;
                // Supplies the only parameter in the batch, the value the DELETE compares against.
                sqlCmd.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", currentVersion);
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }
        }

        

        /// <summary>
        /// Returns a two-element array: [0] is a VersionStatus name and [1] is the database version
        /// as 'version Build build' or 'Unknown'. If an exception occurs, both elements stay null
        /// after the message box.
        /// </summary>
        private static string[] VersionChecking()
        {
            string[] resultString = new string[2];
            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();

                // Checks that the table exists before querying it, so a missing table is reported
                // as VersionNotFound instead of a query error.
                SqlCommand sqlCmd1 = new SqlCommand(@"select 1 as rCount from sys.objects where name = 'AcSystemWebAPI' and type_desc = 'USER_TABLE'", sqlConn);
                sqlCmd1.CommandTimeout = 600;

                DataTable dt1 = new DataTable();
                SqlDataAdapter sda1 = new SqlDataAdapter(sqlCmd1);
                sda1.Fill(dt1);

                if (dt1.Rows.Count > 0)
                {

                    SqlCommand sqlCmd = new SqlCommand("Select * From AcSystemWebAPI Where AcSystemID=@AcSystemID", sqlConn);
                    sqlCmd.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);

                    DataTable dt = new DataTable();
                    SqlDataAdapter sda = new SqlDataAdapter(sqlCmd);
                    sda.Fill(dt);

                    // No row for this program in an existing table is treated the same as a
                    // missing table.
                    if (dt.Rows.Count > 0)
                    {
                        decimal ver_1, ver_2;
                        // Both values go through Convert.ToDecimal, so '2025.2' becomes 2025.2 and
                        // '0000' becomes 0. The comparison below is numeric.
                        ver_1 = Convert.ToDecimal(dt.Rows[0]["SystemVersion"]);
                        ver_2 = Convert.ToDecimal(dt.Rows[0]["SystemBuildNumber"]);

                        // Registration runs before the comparison on every check that finds a
                        // version row, including the recheck in VersionControl, so pending rows
                        // are refreshed each time.
                        SmartUpdaterInfo.RegisterScript();
     
                        // Worked through: database 2025.2/0 against application 2026.2/0 gives
                        // 2025.2 < 2026.2, so DatabaseNotUpdate. An equal version and build gives
                        // DatabaseAndApplicationMatch. Anything else, such as the same version
                        // with a higher database build, gives ApplicationNotUpdate.
                        if ((ver_1 < Convert.ToDecimal(SmartUpdaterInfo.ProductVersion))
                            || (ver_1 == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) && ver_2 < Convert.ToDecimal(SmartUpdaterInfo.ProductBuild)))
                            resultString[0] = VersionStatus.DatabaseNotUpdate.ToString();
                        else if (ver_1 == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) && ver_2 == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild))
                            resultString[0] = VersionStatus.DatabaseAndApplicationMatch.ToString();
                        else
                        {
                            resultString[0] = VersionStatus.ApplicationNotUpdate.ToString();
                        }

                        // Built from the raw column text, so the build keeps its leading zeros for
                        // display, as in '2025.2 Build 0000'.
                        resultString[1] = string.Format("{0} Build {1}",
                            dt.Rows[0]["SystemVersion"].ToString(), dt.Rows[0]["SystemBuildNumber"].ToString());
                    }
                    else
                    {
                        resultString[0] = VersionStatus.VersionNotFound.ToString();
                        resultString[1] = "Unknown";
                    }
                }
                else
                {
                    // The table itself is missing. VersionControl then offers to register and run
                    // the scripts.
                    resultString[0] = VersionStatus.VersionNotFound.ToString();
                    resultString[1] = "Unknown";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }

            return resultString;
        }

        /// <summary>
        /// Start-up gate. It reacts to the status from VersionChecking, then rechecks, then
        /// inspects the tracking rows for the current version. Each path that cannot reach a match
        /// shows a message and calls Application.Exit followed by return. A match skips the prompts
        /// and goes straight to the recheck.
        /// </summary>
        public static void VersionControl()
        {
            try
            {
                string[] versionResult = VersionChecking();
                StringBuilder s = new StringBuilder();

                if (versionResult[0] == VersionStatus.DatabaseNotUpdate.ToString())
                {
                    s.AppendFormat("The login database is not updated.{0}{0}", Environment.NewLine);
                    s.AppendFormat("Database version: {0}{1}", versionResult[1], Environment.NewLine);
        
                    s.AppendFormat("Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                    s.AppendFormat("Do you want to perform database upgrade now?{0}{0}{0}", Environment.NewLine);
                    s.AppendLine("*WARNING*");
                    s.AppendLine("Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.");

                    // Button2 makes 'No' the default, so pressing Enter does not start the
                    // upgrade.
                    if (MessageBox.Show(s.ToString(), "Database Not Updated",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // After the scripts run, control falls through to the recheck below, which
                        // decides whether start-up continues.
                        RunUpdateScript();
                    }
                    else
                    {
                        s.Clear();
                        s.AppendFormat("Unable to login to database that is not match with the application version.{0}{0}", Environment.NewLine);
                        s.AppendFormat("Database version: {0}{1}", versionResult[1].ToString(), Environment.NewLine);
                        s.AppendFormat("Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                        s.AppendLine("Please perform database upgrade.");
                        MessageBox.Show(s.ToString(), "Database Not Updated",
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Application.Exit asks the message loops to close but returns to this
                        // code, hence the return right after it.
                        Application.Exit();
                        return;
                    }
                }
                else if (versionResult[0] == VersionStatus.ApplicationNotUpdate.ToString())
                {
                    s.Clear();
                    s.AppendFormat("The application is not updated.{0}{0}", Environment.NewLine);
                    s.AppendFormat("Database version: {0}{1}", versionResult[1].ToString(), Environment.NewLine);
                    s.AppendFormat("Application version: {0} Build {1}{2}{2}", ProductVersion, ProductBuild, Environment.NewLine);
                    s.AppendLine("Do you want to perform system upgrade now?");
                    if (MessageBox.Show(s.ToString(), "Application Not Updated",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // Starts the updater with this program's details and exits. The database
                        // is left as it is.
                        OpenSmartUpdater();
                        Application.Exit();
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Unable to login to database that is not match with the application version."
                            + Environment.NewLine + Environment.NewLine
                            + "Database version: " + versionResult[1].ToString() + Environment.NewLine
                            + "Application version: " + ProductVersion + " Build" + ProductBuild + Environment.NewLine + Environment.NewLine
                            + "Please perform system upgrade.", "Application Not Updated",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                }
                else if (versionResult[0] == VersionStatus.VersionNotFound.ToString())
                {
                    if (MessageBox.Show("The login database is not updated."
                                    + Environment.NewLine + Environment.NewLine
                                    + "Database version: " + versionResult[1].ToString() + Environment.NewLine
                                    + "Application version: " + ProductVersion + " Build" + ProductBuild + Environment.NewLine + Environment.NewLine
                                    + "Do you want to perform database upgrade now?"
                                    + Environment.NewLine + Environment.NewLine + Environment.NewLine
                                    + "*WARNING*" + Environment.NewLine
                                    + "Please make sure all related product is compatible with the new database version, "
                                    + "other product might encounter error if the database version is not compatible, "
                                    + "user is also recommended to back up their database before performing database upgrade "
                                    + "if user is unsure about the product compatibility.",
                                "Database Not Updated",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // VersionChecking registers scripts only when a version row exists, which
                        // is not the case here, so registration happens before the scripts are
                        // run.
                        SmartUpdaterInfo.RegisterScript();
                        RunUpdateScript();
                    }
                    else
                    {
                        MessageBox.Show("Unable to login to database that is not match with the application version."
                            + Environment.NewLine + Environment.NewLine
                            + "Database version: " + versionResult[1].ToString() + Environment.NewLine
                            + "Application version: " + ProductVersion + " Build" + ProductBuild + Environment.NewLine + Environment.NewLine
                            + "Please perform database upgrade.",
                            "Database Not Updated", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                }

                // Recheck Version..
                versionResult = VersionChecking();

                // After any of the branches above, every status other than a match ends start-up.
                // Like the first check, the recheck calls RegisterScript when a version row
                // exists.
                if (versionResult[0] != VersionStatus.DatabaseAndApplicationMatch.ToString())
                {
                    MessageBox.Show("Unable to login to database that is not match with the application version."
                        + Environment.NewLine + Environment.NewLine
                        + "Database version: " + versionResult[1].ToString() + Environment.NewLine
                        + "Application version: " + ProductVersion + " Build" + ProductBuild + Environment.NewLine + Environment.NewLine
                        + "Please contact your system admin.",
                        "Database and Application Not Compatible", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return;
                }

                string ConnString = _ConfigurationConnectionString;
                SqlConnection sqlConn = new SqlConnection(ConnString);


                try
                {
                    sqlConn.Open();

                    // Reads the tracking rows for the application's own version whose build is
                    // '0000' or the current build. Their scripts must have run cleanly for
                    // start-up to continue, even when the version row already matches.
                    SqlCommand sqlCmd = new SqlCommand("Select ProductVersion,ProductBuild,ScriptFileName,IsScriptRun,IsScriptRunHasError " +
                                                        "From AcSmartUpdaterWebAPI " +
                                                        "Where ProductName = @ProductName And ProductVersion=@ProductVersion And ((ProductBuild = '0000') Or (ProductBuild = @ProductBuild) )"
                                                       , sqlConn);
                    sqlCmd.CommandTimeout = 600;
                    sqlCmd.Parameters.AddWithValue("ProductVersion", SmartUpdaterInfo.ProductVersion);
                    sqlCmd.Parameters.AddWithValue("ProductBuild", SmartUpdaterInfo.ProductBuild);
                    sqlCmd.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);

                    SqlDataAdapter sda = new SqlDataAdapter(sqlCmd);
                    DataTable dt_Table = new DataTable();
                    sda.Fill(dt_Table);

                    StringBuilder strResult = new StringBuilder();
                    foreach (DataRow dr in dt_Table.Rows)
                    {
                        // The two branches differ only in wording: the current build's row is
                        // called an upgrade script and any other an update script. An unrun row is
                        // reported before the error flag is checked, so each row adds at most one
                        // line.
                        if (dr["ProductBuild"].ToString() == Instance().ProgramBuildNo)
                        {
                            if (dr["IsScriptRun"].ToString() == "N")
                                strResult.AppendLine("The upgrade script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the upgrade script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                strResult.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                        else
                        {
                            if (dr["IsScriptRun"].ToString() == "N")
                                strResult.AppendLine("The update script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the update script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                strResult.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                    }

                    // Any reported row ends start-up. With no rows, or only rows that ran without
                    // error, start-up continues.
                    if (strResult.Length > 0)
                    {
                        MessageBox.Show(strResult.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An error in this final check is shown but does not exit, so start-up
                    // continues.
                    MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    sqlConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner query block and exits the application
                // after the message.
                MessageBox.Show(string.Format("Error checking compatible version.{0}{0}{1}", Environment.NewLine, ex.Message) + Environment.NewLine + "Please make sure all related product is compatible.",
                               "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }

        /// <summary>
        /// Selects pending rows for this program that are newer than the database's version. It
        /// skips any row not newer than the newest script that already ran cleanly, and runs each
        /// remaining file statement by statement, recording success or failure on its row. The
        /// first failing script stops the loop, so later scripts wait for the next call.
        /// </summary>
        public static void RunUpdateScript()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("SELECT ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName ");
            s.AppendLine("FROM AcSmartUpdaterWebAPI ");
            // ScriptRunCount<=3 lets a row be tried while its count is 0 through 3. The fourth
            // failure sets it to 4 and the row is no longer selected. Rows flagged with an error
            // still qualify while IsScriptRun is 'N'.
            s.AppendLine("WHERE IsScriptRun='N' AND ScriptRunCount<=3 AND ProductName=@ProductName ");
            s.AppendLine("AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber ");
            // Ordering is on the text columns, so scripts run from the oldest to the newest
            // version string, and by ScriptSeq within one version and build.
            s.AppendLine("ORDER BY ProductVersion, ProductBuild, ScriptSeq");

            string ConnString = _ConfigurationConnectionString;
            SqlConnection sqlConn = new SqlConnection(ConnString);

            try
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(s.ToString(), sqlConn);
                sqlCmd.CommandTimeout = 600;
                sqlCmd.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                sqlCmd.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", GetSystemCurrentVersionWithBuildNumber());

                DataTable dt = new DataTable();
                SqlDataAdapter sda = new SqlDataAdapter(sqlCmd);
                sda.Fill(dt);


                StringBuilder s2 = new StringBuilder();
                // Finds the newest script that ran without error as one 'version Build build'
                // string. Descending text order puts '2025.2' before '2024.1'.
                s2.AppendLine("SELECT TOP 1 ProductVersion+' Build '+ ProductBuild As rRecord ");
                s2.AppendLine("FROM AcSmartUpdaterWebAPI ");
                s2.AppendLine("WHERE IsScriptRun='Y' AND IsScriptRunHasError='N' AND ProductName=@ProductName ");
                s2.AppendLine("ORDER BY ProductVersion DESC, ProductBuild DESC");
                SqlCommand sqlCmd2 = new SqlCommand(s2.ToString(), sqlConn);
                sqlCmd2.CommandTimeout = 600;
                sqlCmd2.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);


                DataTable dt2 = new DataTable();
                SqlDataAdapter sda2 = new SqlDataAdapter(sqlCmd2);
                sda2.Fill(dt2);

                UpdateProgressForm UF = new UpdateProgressForm();

                foreach (DataRow dr in dt.Rows)
                {
                    // With no clean run recorded, nothing is skipped. Otherwise a row whose string
                    // is equal to or below that one is skipped, using an ordinal comparison that
                    // ignores case.
                    if (dt2.Rows.Count > 0)
                    {
                        string scriptVersion = string.Format("{0} Build {1}", dr["ProductVersion"].ToString(), dr["ProductBuild"].ToString());
                        if (string.Compare(scriptVersion, dt2.Rows[0]["rRecord"].ToString(), StringComparison.OrdinalIgnoreCase) <= 0)
                            continue;
                    }

                    // Scripts are looked up beside ProgramPath. A missing file leaves its row
                    // pending and unchanged, and the loop moves on to the next row.
                    string appPath = Path.GetDirectoryName(SmartUpdaterInfo.Instance().ProgramPath) + @"\" + dr["ScriptFileName"].ToString();

                    if (File.Exists(appPath))
                    {
                        // Splits the file at each line that starts with GO, since that separator
                        // is understood by SQL Server tools but not by the server. For example,
                        // 'A\nGO\nB' gives 'A\n' and '\nB', and each piece is sent separately.
                        Regex scriptRegex = new Regex("^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        string[] scriptStrArray = scriptRegex.Split(File.ReadAllText(appPath));
                        string isError = string.Empty;
                        int statementNo = 1;
                        // The count includes empty pieces, such as the one in front of a file that
                        // starts with GO, so the bar's maximum matches the number of loop steps.
                        int statementCount = scriptStrArray.Length;

                        UF.lblProgress.Text = "-";
                        UF.pbarMaster.Maximum = statementCount;
                        UF.pbarMaster.Value = 0;
                        UF.pbarMaster.Step = 1;
                        // The same form is reused for every script file and reset here for each
                        // one. It is shown only after a file is found.
                        UF.Show();

                        foreach (string statement in scriptStrArray)
                        {
                            UF.lblProgress.Text = string.Format("Please wait while system perform upgrading of database...[{0}/{1}]",
                                                                statementNo.ToString(), statementCount.ToString());
                            UF.pbarMaster.PerformStep();
                            // DoEvents lets the form repaint between statements, because the
                            // statements run on this same thread.
                            Application.DoEvents();

                            // Only a piece equal to the empty string is skipped. Pieces of
                            // whitespace alone are still sent.
                            if (statement.ToString() != string.Empty)
                            {
                                try
                                {
                                    SqlCommand scriptCommand = new SqlCommand(statement, sqlConn);
                                    scriptCommand.CommandType = CommandType.Text;
                                    scriptCommand.CommandTimeout = 600;
                                    // Each piece runs as its own command on the shared open
                                    // connection, with no transaction around the file. Pieces that
                                    // ran before a failure therefore stay in effect.
                                    scriptCommand.ExecNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // Keeps the message of the first failing piece, and the break
                                    // stops the rest of this file.
                                    isError = ex.Message;
                                    break;
                                }
                            }
                            statementNo = statementNo + 1;
                        }

                        // Success marks the row as run, counts the attempt and clears any error
                        // log left by an earlier failed attempt.
                        if (isError == string.Empty)
                        {
                            SqlCommand sqlCmdUpdate = new SqlCommand(@"UPDATE AcSmartUpdaterWebAPI" +
                                       " SET IsScriptRun=@IsScriptRun,ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ScriptRunDate=GetDate(),ErrorLog=''" +
                                        " WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", sqlConn);
                            sqlCmdUpdate.Parameters.AddWithValue("IsScriptRun", "Y");
                            sqlCmdUpdate.Parameters.AddWithValue("IsScriptRunHasError", "N");
                            sqlCmdUpdate.Parameters.AddWithValue("ProductName", dr["ProductName"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ProductVersion", dr["ProductVersion"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ProductBuild", dr["ProductBuild"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ScriptSeq", dr["ScriptSeq"].ToString());
                            sqlCmdUpdate.ExecNonQuery();
                        }
                        else
                        {

                            SqlCommand sqlCmdUpdate = new SqlCommand(@"UPDATE AcSmartUpdaterWebAPI" +
                                       " SET ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ErrorLog=@ErrorLog,ScriptRunDate=GetDate()" +
                                        " WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", sqlConn);
                            sqlCmdUpdate.Parameters.AddWithValue("IsScriptRunHasError", "Y");
                            // Cut to 4000 characters to fit the ErrorLog column.
                            if (isError.Length > 4000)
                                isError = isError.Substring(0, 4000);
                            sqlCmdUpdate.Parameters.AddWithValue("ErrorLog", isError);
                            sqlCmdUpdate.Parameters.AddWithValue("ProductName", dr["ProductName"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ProductVersion", dr["ProductVersion"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ProductBuild", dr["ProductBuild"].ToString());
                            sqlCmdUpdate.Parameters.AddWithValue("ScriptSeq", dr["ScriptSeq"].ToString());
                            sqlCmdUpdate.ExecNonQuery();
                            // Stops processing further rows once a failure is recorded.
                            // IsScriptRun stays 'N', so a later call retries the row while its
                            // count allows.
                            break;
                        }
                    }
                }

                // Closed once all selected rows have been handled, whether or not any file was
                // found and run.
                UF.Close();
            }
            catch (Exception ex)
            {
                // Errors from the queries or the status updates are shown here, and the remaining
                // rows are not processed.
                MessageBox.Show(string.Format("{0}", ex.Message), "SmartUpdaterInfo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                sqlConn.Close();
            }
        }

        #endregion

        /// <summary>
        /// VersionChecking and VersionControl pass these values around as names through ToString,
        /// not as numbers.
        /// </summary>
        public enum VersionStatus
        {
            DatabaseNotUpdate = 1,

            ApplicationNotUpdate = 2,

            DatabaseAndApplicationMatch = 3,

            VersionNotFound = 4
        }


    }
    
}
