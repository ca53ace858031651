/*
 * Wraps one SQLite connection to the file at PathSDB and builds schema upkeep, a key/value
 * Settings table and change-time stamps on top of it. OpenDb must run before any method that uses
 * Connection directly. TruncateTable opens and closes its own connection. The setting getter and
 * setter open one only if none is open, through CheckToOpenDB and CheckToCloseDB.
 * UpdateDataDefinitions compares TableDefinitions with sqlite_master, creating missing tables and
 * adding missing columns. Only TruncateTable catches errors, into DB_Error; the other methods let
 * exceptions propagate to the caller.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace priroVan
{
	public class SqliteBase
	{
		/// <summary>
		/// Schema that UpdateDataDefinitions enforces; it must be assigned before that call, which
		/// may append a Settings entry to it.
		/// </summary>
		public List<DataTableDef> TableDefinitions;
		/// <summary>
		/// File path placed after "Data Source=" when OpenDb builds the connection string.
		/// </summary>
		public string PathSDB = "";
		public string CloudDTime = "";
		/// <summary>
		/// Cleared by every OpenDb and set to the exception message when TruncateTable fails.
		/// </summary>
		public string DB_Error = "";
		SqliteConnection Connection;
		SqliteTransaction Transaction;
		/// <summary>
		/// Tag of the caller that opened the connection through CheckToOpenDB; only that same tag
		/// closes it again, so a setting call made while a connection is already open leaves it
		/// open.
		/// </summary>
		string FunctionLocallyOpeningDB = "";

		public SqliteBase()
		{
		}

		/// <summary>
		/// Each call builds a new connection and replaces the Connection field, so calls should be
		/// paired with CloseDb.
		/// </summary>
		public void OpenDb()
		{
			DB_Error = "";
			Connection = new SqliteConnection("Data Source=" + PathSDB);
			Connection.Open();
		}

		/// <summary>
		/// Drops the transaction reference without committing it, then closes; throws if no
		/// connection is open.
		/// </summary>
		public void CloseDb()
		{
			Transaction = null;
			Connection.Close();
			Connection = null;
		}

		/// <summary>
		/// Opens only when no connection exists and records the caller's tag; if one is already
		/// open, the tag is left unchanged.
		/// </summary>
		private void CheckToOpenDB(string callingFunction)
		{
			if (Connection == null)
			{
				FunctionLocallyOpeningDB = callingFunction;
				OpenDb();
			}
		}

		/// <summary>
		/// Closes only when the tag matches the opener, so when OpenDb was called elsewhere the tag
		/// stays empty and the connection stays open.
		/// </summary>
		private void CheckToCloseDB(string callingFunction)
		{
			if (FunctionLocallyOpeningDB == callingFunction)
			{
				CloseDb();
				FunctionLocallyOpeningDB = "";
			}
		}

		/// <summary>
		/// Requires an open connection; the transaction is held until CommitTransaction or CloseDb
		/// clears it.
		/// </summary>
		public void BeginTransaction()
		{
			Transaction = Connection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			Transaction.Commit();
			Transaction = null;
		}

		public SqliteCommand CreateCommand()
		{
			return Connection.CreateCommand();
		}

		/// <summary>
		/// Calls OpenDb unconditionally and CloseDb on both paths, so the object has no connection
		/// afterwards, even if one was open before. On failure the delete is not committed.
		/// </summary>
		public void TruncateTable(string table)
		{
			try
			{
				OpenDb();
				BeginTransaction();
				using (SqliteCommand cmd = this.CreateCommand())
				{
					// The name is quoted as an identifier, with embedded double quotes doubled, so
					// a"b becomes "a""b".
					cmd.CommandText = "delete from \"" + table.Replace("\"", "\"\"") + "\"";
					cmd.ExecuteNonQuery();
				}

				CommitTransaction();
				CloseDb();
			}
			catch (Exception ex1)
			{
				DB_Error = ex1.Message;
				System.Console.WriteLine("Error: " + ex1.Message);
				CloseDb();
			}
		}

		/// <summary>
		/// Returns defVal for an empty or blank field, and also for one that fails to parse: " 42 "
		/// gives 42, "abc" gives defVal. A DBNull value prints as an empty string, so it also gives
		/// defVal. TryParse leaves 0 on failure, hence the reset.
		/// </summary>
		public int GetIntField(SqliteDataReader r, string field, int defVal = 0)
		{
			int ret = defVal;
			string sval = r[field].ToString().Trim();
			if (sval != "")
			{
				if (! int.TryParse(sval, out ret))
				{
					ret = defVal;
				}
			}
			return ret;
		}

		private void CreateTable(DataTableDef dt)
		{
			string sql = "";
			sql = "CREATE TABLE \"" + dt.Name + "\" (";
			int n1 = 0;
			foreach (TableField tf in dt.Fields)
			{
				// The separator goes before every field except the first.
				if (n1 > 0)
				{
					sql = sql + " , ";
				}


				sql = sql + "\"" + tf.Name + "\" ";
				switch (tf.Type)
				{
					case "I":
						sql += " INTEGER";
						break;
					case "T":
					case "D":
						sql += " TEXT";
						break;
					case "B":
						sql += " BOOL";
						break;
				}

				if (tf.Primary == "Y")
				{
					sql += " PRIMARY KEY  AUTOINCREMENT  NOT NULL";
				}

				n1 += 1;
			}
			sql += ")";
			System.Console.WriteLine("sql: " + sql);

			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}

		}

		/// <summary>
		/// Adds each defined field whose name is missing from the live table and returns true if at
		/// least one column was added. Columns are only added, never dropped or retyped.
		/// </summary>
		private bool UpdateFields(DataTableDef dt)
		{
			bool ret = false;
			List<string> fl = new List<string>();
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "PRAGMA table_info(" + dt.Name + ")  ";
				using SqliteDataReader r = cmd.ExecuteReader();
				while (r.Read())
				{
					// Upper-cased so the lookup below ignores case differences between the
					// definition and the stored schema.
					fl.Add(r["Name"].ToString().ToUpper());
				}
			}

			foreach (TableField tf in dt.Fields)
			{
				string fd = tf.Name.ToUpper();
				if (fl.IndexOf(fd) < 0) //new field
				{
					ret = true;
					// Only the type is appended here; the Primary flag is not used for added
					// columns.
					string sql = "ALTER TABLE \"main\".\"" + dt.Name + "\" ADD COLUMN \"" + tf.Name + "\" ";
					switch (tf.Type)
					{
						case "I":
							sql += "INTEGER";
							break;
						case "T":
						case "D":
							sql += "TEXT";
							break;
						case "B":
							sql += "BOOL";
							break;
					}

					using (SqliteCommand cmd = Connection.CreateCommand())
					{
						cmd.CommandText = sql;
						cmd.ExecuteNonQuery();
					}

				}
			}

			return ret;
		}


		/// <summary>
		/// Requires an open connection and a non-null TableDefinitions. Each definition either gets
		/// its missing columns or is created, all inside one transaction.
		/// </summary>
		public void UpdateDataDefinitions(bool useSettingsTable = false)
		{
			List<string> tl = new List<string>();
			SqliteTransaction t = null;
			bool didChange = false;

			// Each call with true appends another untyped Settings definition; a repeat copy just
			// finds the table and its columns already present.
			if (useSettingsTable)
			{
				DataTableDef up = new DataTableDef{ Name = "Settings" };
				up.Fields = new List<TableField>();
				up.Fields.Add(new TableField { Name = "Parameter" });
				up.Fields.Add(new TableField { Name = "Value" });
				TableDefinitions.Add(up);
			}

			t = Connection.BeginTransaction();

			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "SELECT Name  FROM sqlite_master where type='table'   ";
				using SqliteDataReader r = cmd.ExecuteReader();
				while (r.Read())
				{
					// Upper-cased to match the upper-cased definition names below.
					tl.Add(r["Name"].ToString().ToUpper());
				}
			}
			System.Console.WriteLine("tables: " + tl.Count.ToString());

			foreach (DataTableDef tab in TableDefinitions)
			{
				string tname = tab.Name.ToUpper();
				if (tl.IndexOf(tname) >= 0)
				{
					bool fieldsAdded = UpdateFields(tab);
					if (fieldsAdded)
					{
						didChange = true;
					}
				}
				else
				{
					System.Console.WriteLine("Create Table: " + tab.Name);
					CreateTable(tab);
				}

				// This runs for every definition, so the transaction commits whenever
				// TableDefinitions is non-empty; with an empty list nothing is committed.
				didChange = true;
			}

			if (didChange)
			{
				t.Commit();
			}
		}

		/// <summary>
		/// Prefixes "~" and shifts each character code up by one, so "ab" becomes "~bc" and an
		/// empty string becomes "~".
		/// </summary>
		private string ObfuscateString(string val)
		{
			string ns = "~";
			for (int i = 0; i < val.Length; i++)
			{
				ns += ((char)(val[i] + 1)).ToString();
			}
			return ns;
		}

		/// <summary>
		/// Inverse of the shift above: skips the first character and shifts each remaining one down
		/// by one, so "~bc" gives "ab".
		/// </summary>
		private string DeObfuscateString(string val)
		{
			string ns = "";
			for (int i = 1; i < val.Length; i++)
			{
				ns += ((char)(val[i] - 1)).ToString();
			}
			return ns;
		}


		public void SetDataBaseSetting(string key, string val, bool doNotObfuscate = false)
		{
			AppData ad = AppData.Instance;
			bool encrypt = false;
			if (doNotObfuscate)
			{
				encrypt = false;
			}
			else
			{
				encrypt = ad.DeveloperBuildOptions.AreSettingsEncrypted;
			}
			if (encrypt)
			{
				key = ObfuscateString(key);
				val = ObfuscateString(val);
			}

			bool foundRecord = false;
			CheckToOpenDB("SDBS");
			// check first to see if the record already exists
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "SELECT value from Settings where parameter = @Parameter  ";
				cmd.Parameters.Add(new SqliteParameter("@Parameter", key));
				using SqliteDataReader r = cmd.ExecuteReader();
				if (r.Read())
				{
					foundRecord = true;
				}
			}

			// if record found, perform update, else perform insert
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				if (foundRecord)
				{
					cmd.CommandText = "update settings set Value = @Value where parameter = @Parameter  ";
				}
				else
				{
					cmd.CommandText = "insert into  settings (Parameter,Value)  values (@Parameter,@Value)  ";
				}

				cmd.Parameters.Add(new SqliteParameter("@Parameter", key));
				cmd.Parameters.Add(new SqliteParameter("@Value", val));
				cmd.ExecuteNonQuery();
			}
			CheckToCloseDB("SDBS");
		}


		/// <summary>
		/// Shifts the key exactly as the setter does, so both agree on the stored form. Only a
		/// found value is un-shifted; defVal is returned as given.
		/// </summary>
		public string GetDataBaseSetting(string key, string defVal = "", bool doNotObfuscate = false)
		{
			AppData ad = AppData.Instance;
			bool encrypt = false;
			if (doNotObfuscate)
			{
				encrypt = false;
			}
			else
			{
				encrypt = ad.DeveloperBuildOptions.AreSettingsEncrypted;
			}
			string ret = defVal;
			if (encrypt)
			{
				key = ObfuscateString(key);
			}

			CheckToOpenDB("GDBS");
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "SELECT value from Settings where parameter = @Parameter  ";
				cmd.Parameters.Add(new SqliteParameter("@Parameter", key));
				using SqliteDataReader r = cmd.ExecuteReader();
				if (r.Read())
				{
					ret = r["Value"].ToString();
					if (encrypt)
					{
						ret = DeObfuscateString(ret);
					}
				}
			}
			CheckToCloseDB("GDBS");
			return ret;
		}

		/// <summary>
		/// Requires an open connection. Stamps Utils.TimeStamp under ChangedDTime; for a table such
		/// as Orders it writes Orders_ChangedDTime and sets Orders_Posted to "N", then also updates
		/// the global ChangedDTime. These keys are written unshifted.
		/// </summary>
		public void SetDataBaseChangeTime(string table = "")
		{
			int n;
			string tblname = "ChangedDTime";
			string tblname1 = "";
			if (table != "")
			{
				tblname = table + "_" + tblname;
				tblname1 = table + "_Posted";
			}
			string s = "";
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "select count(*) as cnt from settings   where Parameter = @Parameter ";
				cmd.Parameters.Add(new SqliteParameter("@Parameter", tblname));
				using SqliteDataReader r = cmd.ExecuteReader();
				if (r.Read())
				{
					// count(*) always yields one row, so s becomes the insert when no row exists
					// and the update otherwise.
					n = int.Parse(r["cnt"].ToString());
					if (n == 0)
					{
						s = "insert into Settings (Parameter,Value) values (@Parameter,@Value)";
					}
					else
					{
						s = "update Settings set   Value = @Value where Parameter = @Parameter";
					}
				}
			}
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = s;
				cmd.Parameters.Add(new SqliteParameter("@Parameter", tblname));
				cmd.Parameters.Add(new SqliteParameter("@Value", Utils.TimeStamp()));
				cmd.ExecuteNonQuery();
			}

			if (table != "")
			{
				using (SqliteCommand cmd = Connection.CreateCommand())
				{
					cmd.CommandText = "select count(*) as cnt from settings   where Parameter = @Parameter ";
					cmd.Parameters.Add(new SqliteParameter("@Parameter", tblname1));
					using SqliteDataReader r = cmd.ExecuteReader();
					if (r.Read())
					{
						n = int.Parse(r["cnt"].ToString());
						if (n == 0)
						{
							s = "insert into Settings (Parameter,Value) values (@Parameter,'N' )";
						}
						else
						{
							s = "update Settings set   Value = 'N'  where Parameter = @Parameter";
						}
					}
				}

				using (SqliteCommand cmd = Connection.CreateCommand())
				{
					cmd.CommandText = s;
					cmd.Parameters.Add(new SqliteParameter("@Parameter", tblname1));
					cmd.ExecuteNonQuery();
				}

				// Recursion goes one level deep: the inner call has an empty table and skips this
				// branch.
				SetDataBaseChangeTime("");
			}
		}

		/// <summary>
		/// Reads the unshifted stamp written above and returns an empty string when none exists;
		/// requires an open connection.
		/// </summary>
		public string GetDataBaseChangeTime(string table = "")
		{
			string ret = "";
			string tblname = "ChangedDTime";
			if (table != "")
			{
				tblname = table + "_" + tblname;
			}
			using (SqliteCommand cmd = Connection.CreateCommand())
			{
				cmd.CommandText = "SELECT value from Settings where parameter = @Parameter  ";
				cmd.Parameters.Add(new SqliteParameter("@Parameter", tblname));
				using SqliteDataReader r = cmd.ExecuteReader();
				if (r.Read())
				{
					ret = r["Value"].ToString();
				}
			}

			return ret;
		}


	}
}
