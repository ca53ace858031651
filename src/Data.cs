/*
 * Defines plain data holders for orders, branding and download progress, plus PerusalData, which
 * keeps a local SQLite table of scripts and a list mirroring it. Constructing PerusalData points
 * the base class at Perusal.sdb, builds the table definition, opens the database, applies the
 * definitions, loads saved settings into the shared AppData instance, fills Scripts and closes the
 * connection. SaveScriptsToDatabase brings the table in line with a list it is given: it inserts
 * new codes, updates changed rows, deletes rows whose code is absent, then reloads Scripts.
 * LoadScripts and RemoveScriptByCode expect the caller to have opened the database.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using Android.Content;
using Android.OS;
using Android.App;

using Xamarin.Forms;
using Mono.Data.Sqlite;

using Newtonsoft.Json;


namespace priroVan
{
    /// <summary>
    /// Plain field holder for an order; numeric fields start at 0 and strings at null until
    /// assigned.
    /// </summary>
    public class OrderInfo
    {
        public int Id = 0;
        public int CompanyNum = 0;
        public int CustNum = 0;
        public int OrderNum = 0;
        public string ExpirationTerm;
        public string OrderDate;
        public string PreviewType;
        public int ExpirationTermCustom = 0;
        public string ActivationDate;
        public string ExpirationDate;
        public string ActivationCode;
        public int DeviceAuthorizedCount = 0;
        public int DeviceActivatedCount = 0;
        public string SelectedScripts;
        public string NotificationSent;

    }

    /// <summary>
    /// Branding values kept in public fields; every field starts null except TutorialCount, which
    /// starts at 4, and CompanyNum is a string here though OrderInfo keeps it as an int.
    /// </summary>
    public class BrandOptions
    {
        public string CompanyName = null; //company name 
        public string CompanyNum = null; //company number 
        public string LandingPageText = null; // If present, use it 
        public string ProductName = null; //  upper case brand name on the main heading of the landing page 
        public string RegistrationLegal = null;   // If present, use it 
        public string LegalTabHtml = null;   // If present, use it 
        public string LegalPrivacyTermsText = null;
        public string ButtonPrivacyLabel = null;
        public string ButtonPrivacyUrl = null;
        public string ButtonTermsLabel = null;
        public string ButtonTermsUrl = null;
        public List<string> AppColors = null;
        public List<ScriptInfo> SampleScripts = null;
        public int TutorialCount = 4;

    }

    /// <summary>
    /// Progress of one download; the constructor sets name and byte counts but leaves
    /// FileDescription null.
    /// </summary>
    public class DownloadProgress
    {
        public DownloadProgress(string fileName, int bytesReceived, int totalBytes)
        {
            this.FileName = fileName;
            this.BytesReceived = bytesReceived;
            this.TotalBytes = totalBytes;
        }
        public string FileName { get; set; }
        public string FileDescription { get; set; }
        public int TotalBytes { get; set; }
        public int BytesReceived { get; set; }
        /// <summary>
        /// A fraction rather than a percentage: 512 bytes of 2048 gives 0.25.
        /// </summary>
        public float PercentComplete => (float)BytesReceived / (float)TotalBytes;

        /// <summary>
        /// True only on an exact match, so 0 of 0 bytes also counts as finished.
        /// </summary>
        public bool IsFinished => BytesReceived == TotalBytes;
    }



    /// <summary>
    /// Scripts mirrors the Script table as of the last LoadScripts call, and SaveScriptsToDatabase
    /// compares incoming scripts against it.
    /// </summary>
    public class PerusalData : SqliteBase
    {
        public List<ScriptInfo> Scripts;
        /// <summary>
        /// Settings read from the database are written into this shared instance, and its paths
        /// locate the database and script files.
        /// </summary>
        AppData ad = AppData.Instance;

        /// <summary>
        /// Each step value names the stage reported if an exception occurs.
        /// </summary>
        public PerusalData()
        {

            string step = "PD1";
            Scripts = new List<ScriptInfo>();

            // Setup Database
            PathSDB = Path.Combine(ad.PathSqlite, "Perusal.sdb");
            // The table definition is built before the database opens, so it is ready when
            // UpdateDataDefinitions runs.
            SetupTableDefinitions();

            try
            {
                OpenDb();

                step = "PD2";
                // Runs on the open connection before any read, so the Script table and its columns
                // are in place when LoadPerusalData queries them.
                UpdateDataDefinitions(true);

                step = "PD3";
                LoadPerusalData();

                step = "PD4";
                CloseDb();
            }
            catch (Exception ex)
            {
                // The catch closes the database as well, so an error at any step does not leave
                // the connection open.
                Utils.DisplayException(ex, "PD-001", step);
                CloseDb();
            }
        }


        /// <summary>
        /// Describes a single Script table with eight columns; Code is the key that the update and
        /// delete statements below match on.
        /// </summary>
        void SetupTableDefinitions()
        {
            TableDefinitions = new List<DataTableDef>();


            DataTableDef td = new DataTableDef { Name = "Script" };
            td.Fields = new List<TableField>();
            td.Fields.Add(new TableField { Name = "Code" });
            td.Fields.Add(new TableField { Name = "Name" });
            td.Fields.Add(new TableField { Name = "PageNumber" });
            td.Fields.Add(new TableField { Name = "ScoreStartPageNum" });
            td.Fields.Add(new TableField { Name = "PageNumLibretto" });
            td.Fields.Add(new TableField { Name = "PageNumScore" });
            td.Fields.Add(new TableField { Name = "ExpirationDate" });
            td.Fields.Add(new TableField { Name = "ZoomFactor" });
            TableDefinitions.Add(td);

        }


        /// <summary>
        /// Copies stored settings into AppData and then fills Scripts, using the connection the
        /// constructor opened.
        /// </summary>
        void LoadPerusalData()
        {
            string local;

            // Setup the standard data
            local = GetDataBaseSetting("DeveloperSettings", "", true);
            // DeveloperSettings is stored as JSON and is deserialized only when a non-empty value
            // was saved, leaving DeveloperBuildOptions untouched otherwise.
            if (local != "")
            {
                ad.DeveloperBuildOptions = JsonConvert.DeserializeObject<ImageBuildOptions>(local);
            }
            ad.CurrentScriptCode = GetDataBaseSetting("SelectedScript", "", false);
            ad.CurrentScriptName = GetDataBaseSetting("SelectedName", "", false);
            ad.CurrentEncryptionKey = GetDataBaseSetting("EncryptionKey", "", false);
            LoadScripts();
        }

        /// <summary>
        /// Rebuilds Scripts from the table sorted by Name; it neither opens nor closes the
        /// database, so the caller must hold an open connection.
        /// </summary>
        public void LoadScripts()
        {
            ScriptInfo si;
            string scriptPath;

            using (SqliteCommand cmd = CreateCommand())
            {
                // Get the database data
                cmd.CommandText = "SELECT * from Script order by Name  ";
                using SqliteDataReader r = cmd.ExecuteReader();
                // Clearing first keeps the list an exact copy of the table instead of appending to
                // earlier rows.
                Scripts.Clear();
                while (r.Read())
                {
                    si = new ScriptInfo();
                    si.Code = r["Code"].ToString();
                    si.ProductionName = r["Name"].ToString();
                    si.ExpirationDate = r["ExpirationDate"].ToString();
                    si.PageNumber = GetIntField(r, "PageNumber", 0);
                    si.ZoomFactor = GetIntField(r, "ZoomFactor", 100);
                    si.ScoreStartPageNum = GetIntField(r, "ScoreStartPageNum", 0);
                    si.PageNumLibretto = GetIntField(r, "PageNumLibretto", 1);
                    si.PageNumScore = GetIntField(r, "PageNumScore", 1);
                    // A script counts as downloaded when <Code>.epf exists in the scripts folder;
                    // IsDownloaded is then "Y", otherwise an empty string.
                    scriptPath = Path.Combine(ad.PathScripts, si.Code + ".epf");
                    si.IsDownloaded = File.Exists(scriptPath) ? "Y" : "";
                    Scripts.Add(si);
                }
            }
        }

        /// <summary>
        /// Saves one script's page, zoom, name and expiration values to the row with the same Code,
        /// in its own transaction; ScoreStartPageNum is not written, a missing row changes nothing,
        /// and Scripts is not reloaded.
        /// </summary>
        public void PostScriptInfo(ScriptInfo si)
        {
            try
            {
                OpenDb();
                BeginTransaction();
                using (SqliteCommand cmd = CreateCommand())
                {
                    cmd.CommandText = "update Script set " +
                        "   Name=@Name, " +
                        "   PageNumber=@PageNumber, " +
                        "   PageNumLibretto=@PageNumLibretto, " +
                        "   PageNumScore=@PageNumScore, " +
                        "   ZoomFactor=@ZoomFactor, " +
                        "   ExpirationDate=@ExpirationDate " +
                        "   where Code = @Code";
                    cmd.Parameters.Add(new SqliteParameter("@Code", si.Code));
                    cmd.Parameters.Add(new SqliteParameter("@Name", si.ProductionName));
                    cmd.Parameters.Add(new SqliteParameter("@ExpirationDate", si.ExpirationDate));
                    cmd.Parameters.Add(new SqliteParameter("@PageNumber", si.PageNumber));
                    cmd.Parameters.Add(new SqliteParameter("@PageNumLibretto", si.PageNumLibretto));
                    cmd.Parameters.Add(new SqliteParameter("@PageNumScore", si.PageNumScore));
                    cmd.Parameters.Add(new SqliteParameter("@ZoomFactor", si.ZoomFactor));
                    cmd.ExecuteNonQuery();
                }
                CommitTransaction();
                CloseDb();

            }
            catch (Exception ex)
            {
                Utils.DisplayException(ex, "PD-003", "");
                CloseDb();
            }
        }



        /// <summary>
        /// The incoming list is treated as the full set: each entry is inserted or updated, every
        /// row whose code is not in it is deleted, and all of this is committed in one transaction
        /// before Scripts is reloaded.
        /// </summary>
        public void SaveScriptsToDatabase(List<ScriptInfo> scripts)
        {
            ScriptInfo si;
            ScriptInfo sd;
            int i;
            string codeList = "";
            List<string> codes = new List<string>();
            // Decides whether the statement for the current script runs; it is set true for each
            // script and cleared only when an existing row already has the same name and
            // expiration date.
            bool noneChanged = false;

            Console.WriteLine("Script count:" + scripts.Count.ToString());
            string step = "start";
            try
            {
                OpenDb();
                BeginTransaction();
                for (i = 0; i < scripts.Count; i++)
                {
                    si = scripts[i];
                    if (codeList != "") codeList += ", ";
                    // Builds a quoted code list that is only written to the console; the delete
                    // below uses parameters instead.
                    codeList += string.Format("'{0}'", si.Code);
                    codes.Add(si.Code);

                    step = "Save: " + i.ToString();
                    noneChanged = true;
                    using (SqliteCommand cmd = CreateCommand())
                    {
                        // Looks the code up in the in-memory list from the last load, not in the
                        // table itself.
                        sd = Scripts.Find(obj => obj.Code == si.Code);
                        if (sd == null)
                        {
                            Console.WriteLine("Code: {0} - Insert ", si.Code);

                            // A new row starts with PageNumLibretto at 1 and PageNumScore equal to
                            // ScoreStartPageNum.
                            cmd.CommandText = "insert into Script (Code,Name,ExpirationDate,ScoreStartPageNum,  " +
                                                   "PageNumLibretto, PageNumScore)    " +
                                                   "values (@Code,@Name, @ExpirationDate, @ScoreStartPageNum,  " +
                                                   " 1, @ScoreStartPageNum ) ";
                        }
                        else
                        {
                            Console.WriteLine("Code: {0} - Update ", si.Code);
                            // An update also resets ZoomFactor to 100, but it runs only when the
                            // name or expiration date differs.
                            cmd.CommandText = "update Script  set Name = @Name, ExpirationDate = @ExpirationDate, " +
                                                    "ZoomFactor=100 , ScoreStartPageNum = @ScoreStartPageNum " +
                                                    "  where code =@Code ";
                            if (sd.ProductionName == si.ProductionName && sd.ExpirationDate == si.ExpirationDate)
                            {
                                noneChanged = false;
                            }

                        }
                        // Parameters are bound only when a statement will run, so unchanged
                        // scripts send nothing to the database.
                        if (noneChanged)
                        {
                            cmd.Parameters.Add(new SqliteParameter("@Code", si.Code));
                            cmd.Parameters.Add(new SqliteParameter("@Name", si.ProductionName));
                            cmd.Parameters.Add(new SqliteParameter("@ScoreStartPageNum", si.ScoreStartPageNum));
                            cmd.Parameters.Add(new SqliteParameter("@ExpirationDate", si.ExpirationDate));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                Console.WriteLine("CodeList: " + codeList);
                using (SqliteCommand cmd = CreateCommand())
                {
                    string paramList = "";
                    for (i = 0; i < codes.Count; i++)
                    {
                        if (paramList != "") paramList += ", ";
                        paramList += "@Code" + i.ToString();
                        cmd.Parameters.Add(new SqliteParameter("@Code" + i.ToString(), codes[i]));
                    }
                    // With codes A and B the clause reads not in (@Code0, @Code1); with an empty
                    // list it compares against the literal '~ALL~', so every row is deleted unless
                    // its code is exactly that text.
                    if (paramList == "") paramList = " '~ALL~' ";
                    cmd.CommandText = "Delete from Script " +
                                      "  where code not in ( " + paramList + " )  ";
                    cmd.ExecuteNonQuery();
                }
                CommitTransaction();
                // Reloads before closing, because LoadScripts needs the connection that is still
                // open.
                LoadScripts();
                CloseDb();

            }
            catch (Exception ex)
            {
                Utils.DisplayException(ex, "PD-002", step);
                CloseDb();
            }
            Console.WriteLine("Scripts:" + Scripts.Count.ToString());

        }

        /// <summary>
        /// Empties the Script table, blanks five stored settings in one transaction and reloads
        /// Scripts, which is then empty.
        /// </summary>
        internal void ClearActivationData()
        {
            TruncateTable("Script");
            OpenDb();
            BeginTransaction();
            SetDataBaseSetting("SelectedScript", "", false);
            SetDataBaseSetting("ActivationCode", "", false);
            SetDataBaseSetting("EncryptionKey", "", false);
            SetDataBaseSetting("SelectedName", "", false);
            SetDataBaseSetting("LastName", "", false);
            CommitTransaction();
            LoadScripts();
            CloseDb();

        }

        /// <summary>
        /// Deletes the row with this code on the connection the caller already opened; Scripts
        /// keeps the entry until the next LoadScripts.
        /// </summary>
        internal void RemoveScriptByCode(string code)
        {
            try
            {
                using (SqliteCommand cmd = CreateCommand())
                {
                    cmd.CommandText = "delete from  Script " +
                        "     where Code = @Code ";
                    cmd.Parameters.Add(new SqliteParameter("@Code", code));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.DisplayException(ex, "PD-004", "");
            }
        }

    }
}
