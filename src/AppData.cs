/*
 * Holds app-wide state in one shared instance: storage paths, device and version details, branding
 * text and colours, and the current script and key. Initialize must run first; it fills in device
 * data, creates the storage folders, creates PerusalInfo, resolves the device id, sets up
 * WebAccess, and then applies stored settings and the embedded branding file. GetServerDataFromKey
 * posts the activation code to the service, saves the returned script list and passes the company
 * data to SaveSettings. SaveSettings deletes downloaded script files when the key or code changes.
 * Script files live under PathScripts as one zip per code plus a folder of the same name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;

using Newtonsoft.Json;

using Xamarin.Forms;
using PCLCrypto;

namespace priroVan
{
	public class AppData
	{
		/// <summary>
		/// A default only. GetBrandedData replaces it with the value from the branding file, and
		/// Initialize then forces ShowAllSamples on unless the number ends up as "101".
		/// </summary>
		public string CompanyNum = "100";
		public string LandingPageText = "";
		public string CompanyName = "Company Name";
		public string ProductName = "E-SCRITPS";
		public string RegisterLegalText = "";
		public string LegalTabHtmlFile = "";
		public int PagesInTutorial;
		public string PathRoot = "";
		public string PathScripts = "";
		public string PathAudio = "";
		public string PathSqlite = "";
		public string CurrentScriptCode = "";
		public string CurrentScriptName = "";
		public string CurrentEncryptionKey = "";
		public string LastName = "";

		public int ResXDevInd;
		public int ResYDevInd;
		/// <summary>
		/// ResMinBothDevInd stays -1 until SetDeviceIndependentResolution receives non-zero sizes,
		/// and a positive value makes later calls return early. ResMinBoth is the numerator of the
		/// scaling ratio; while it is -1 the ratio is negative and no scaling is chosen.
		/// </summary>
		public int ResMinBothDevInd = -1;
		public int ResMinBoth = -1;
		/// <summary>
		/// Stays 1.0 unless SetDeviceIndependentResolution picks 2.0 or 3.0 on Android.
		/// </summary>
		public double DeviceScalingFactor = 1.0;

		public SqliteBase sb = new SqliteBase ();
		public WebAccess wa = new WebAccess ();
		public MenuPage LeftMenu;
		/// <summary>
		/// Initialize overwrites this from the DeveloperMode setting, so the true default holds
		/// only before that call.
		/// </summary>
		public bool DeveloperMode = true;
		public string DeviceAppId = "";
		public string DeviceOS = "x-iOS";
		public string DeviceOSVersion = "x-9.3";
		public string DeviceName = "x-iPhone 6s+";
		public string AppVersion = "x-0.3.3";
		public string AppBuildNo = "";
		public List<ScriptInfo> SampleScripts;
		public PerusalData PerusalInfo;
		public ImageBuildOptions DeveloperBuildOptions;

		// control all view of passwords
		public bool ShowPassword;
		// temporary control to view all scripts for testing
		public bool ShowAllSamples;


		public BrandOptions CompanyBrandOptions;

		/// <summary>
		/// Created once when the class is first used and shared through Instance, so all instance
		/// fields act as global state.
		/// </summary>
		private static readonly AppData _instance = new AppData ();
		private bool AppDataInitialized;

		/// <summary>
		/// Static defaults read when pages are built. GetBrandedData may replace them from
		/// AppColors, so a page built before Initialize keeps these defaults.
		/// </summary>
		public static Xamarin.Forms.Color ColorTextBackground = Xamarin.Forms.Color.White;
		public static Xamarin.Forms.Color ColorNavTint = Xamarin.Forms.Color.Blue;
		public static Xamarin.Forms.Color ColorMenuText = Xamarin.Forms.Color.White;
		public static Xamarin.Forms.Color ColorNavBarText = Xamarin.Forms.Color.White;
		public static Xamarin.Forms.Color ColorHeaderTint = Xamarin.Forms.Color.Teal;
		public static Xamarin.Forms.Color ColorPageBackground = Xamarin.Forms.Color.White;
		public static Xamarin.Forms.Color ColorMenuBackground = Xamarin.Forms.Color.Blue;
		public static Xamarin.Forms.Color ColorButtons = Xamarin.Forms.Color.FromHex("#8BC34A");


		public static AppData Instance {
			get {
				return _instance;
			}
		}




		/// <summary>
		/// Initializes app.
		/// Verify if GUID exist in the File System
		/// If not, create one and save it.
		/// Save this identifier in the SQLite for future use.
		/// retrieve Device identifier info.
		/// </summary>
		public void Initialize ()
		{
			// Repeat calls return here, so paths, the device id and branding are not reloaded.
			if (AppDataInitialized) {
				return;
			}

			DeveloperBuildOptions = new ImageBuildOptions ();

			// Must run before WebAccess.Init, which receives the OS, version, device name and app
			// version filled in here.
			GetDeviceSpecificData ();

			// Start of Data
			PathRoot = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
			// The database shares the root folder, so the third existence check below is about the
			// root itself.
			PathSqlite = PathRoot;

			PathScripts = Path.Combine (PathRoot, "Scripts");
			PathAudio = Path.Combine (PathRoot, "Audio");

			if (!Directory.Exists (PathScripts)) {
				Directory.CreateDirectory (PathScripts);
			}

			if (!Directory.Exists (PathAudio)) {
				Directory.CreateDirectory (PathAudio);
			}

			if (!Directory.Exists (PathSqlite)) {
				Directory.CreateDirectory (PathSqlite);
			}

			AppDataInitialized = true;
			Console.WriteLine ("Initialize  RootPath: \n{0}\nCompany:{1}", PathRoot, CompanyNum);

			string baseUrl = "https://ep.service.example/EP_Service.svc/";

			// PerusalInfo has to exist before CheckForDeviceAppId, because GetDeviceId reads, and
			// may write, the DeviceAppId setting through it.
			PerusalInfo = new PerusalData (); // Do not move this statement

			CheckForDeviceAppId ();
			WebAccess.Instance.Init (DeviceOS, DeviceOSVersion, DeviceName, AppVersion, DeviceAppId, baseUrl);

			// Any stored value other than "Y", including a missing one, turns developer mode off.
			DeveloperMode = PerusalInfo.GetDataBaseSetting ("DeveloperMode", "", false) == "Y";
			var url = PerusalInfo.GetDataBaseSetting ("AlternateServiceUrl", "", false);
			// A non-empty AlternateServiceUrl setting replaces the base URL passed to Init just
			// above.
			if (url != "") {
				WebAccess.Instance.ChangeBaseURL (url);
			}

			Console.WriteLine ("DevceAppId: {0}", DeviceAppId);

			// Both flags default to "N" and become true only for an exact "Y".
			ShowPassword = PerusalInfo.GetDataBaseSetting ("ShowPassword", "N", false) == "Y";
			ShowAllSamples = PerusalInfo.GetDataBaseSetting ("ShowAllSamples", "N", false) == "Y";

			// Branding runs after the settings, so the check below sees the company number from
			// the branding file. For every company other than "101" it overrides the
			// ShowAllSamples setting.
			GetBrandedData ();

			if (CompanyNum != "101" ) {
				ShowAllSamples = true;
			}
		}


		private void GetBrandedData ()
		{
			Assembly assembly = Assembly.GetExecutingAssembly ();

			// Reads the branding JSON embedded in this assembly. If the resource name does not
			// match, the stream is null and the StreamReader constructor throws.
			Stream stream = assembly.GetManifestResourceStream ("priroVan.brand_options.txt");
			string text = "";
			using (var reader = new System.IO.StreamReader (stream)) {
				text = reader.ReadToEnd ();
			}

			CompanyBrandOptions = JsonConvert.DeserializeObject<BrandOptions> (text);
			CompanyNum = CompanyBrandOptions.CompanyNum;
			LandingPageText = CompanyBrandOptions.LandingPageText;
			RegisterLegalText = CompanyBrandOptions.RegistrationLegal;
			LegalTabHtmlFile = CompanyBrandOptions.LegalTabHtml;
			// Legal fields missing from the JSON deserialize as null and become empty strings
			// here, so callers need no null checks.
			if (LegalTabHtmlFile == null) {
				LegalTabHtmlFile = "";
			}
			if (RegisterLegalText == null) {
				RegisterLegalText = "";
			}

			// Only a non-empty product or company name replaces the built-in default.
			if (CompanyBrandOptions.ProductName != "") {
				ProductName = CompanyBrandOptions.ProductName;
			}
			if (CompanyBrandOptions.CompanyName != "") {
				CompanyName = CompanyBrandOptions.CompanyName;
			}


			PagesInTutorial = CompanyBrandOptions.TutorialCount;

			SampleScripts = CompanyBrandOptions.SampleScripts;
			// Each sample script from the branding file is marked as a sample with "Y".
			foreach (var sci in SampleScripts) {
				sci.IsSample = "Y";
			}

			// Each AppColors entry has the form name:r,g,b, for example "Buttons:0,128,255".
			// Entries that do not split into exactly two parts, unknown names and values that
			// MakeColor rejects are skipped, leaving the defaults in place.
			if (CompanyBrandOptions.AppColors != null) {
				foreach (var entry in CompanyBrandOptions.AppColors) {
					var tcv = entry.Split (':');
					if (tcv.Length != 2) {
						continue;
					}
					Xamarin.Forms.Color? cnew;

					switch (tcv [0]) {
					case "Buttons":
						cnew = MakeColor (tcv [1]);
						if (cnew != null) {
							ColorButtons = (Xamarin.Forms.Color)cnew;
						}
						break;
					case "TitleBar":
						cnew = MakeColor (tcv [1]);
						if (cnew != null) {
							// TitleBar sets both the navigation tint and the menu background.
							ColorNavTint = (Xamarin.Forms.Color)cnew;
							ColorMenuBackground = (Xamarin.Forms.Color)cnew;
						}
						break;
					case "Text":
						cnew = MakeColor (tcv [1]);
						if (cnew != null) {
							// Text sets all four text and background colours to the same value.
							ColorMenuText = (Xamarin.Forms.Color)cnew;
							ColorNavBarText = (Xamarin.Forms.Color)cnew;
							ColorTextBackground = (Xamarin.Forms.Color)cnew;
							ColorPageBackground = (Xamarin.Forms.Color)cnew;
						}
						break;
					}
				}
			}
			Console.WriteLine ("BrandedData");
		}


		/// <summary>
		/// Parses "r,g,b" into a colour and returns null unless there are exactly three parts that
		/// each parse as a non-negative integer. Each slot starts at -1, so a missing or unparsable
		/// part fails the check: "0,128,255" gives FromRgb(0,128,255), while "0,128" or "0,x,255"
		/// gives null.
		/// </summary>
		private Xamarin.Forms.Color? MakeColor (string v)
		{
			Xamarin.Forms.Color? rcolor;
			rcolor = null;
			string[] cvalues;
			int n;
			int[] vals = new int[] { -1, -1, -1 };
			cvalues = v.Split (',');

			if (cvalues.Length == 3) {
				for (int i = 0; i < 3; i++) {
					if (int.TryParse (cvalues [i], out n)) {
						vals [i] = n;
					}
				}
			}
			if (vals [0] >= 0 && vals [1] >= 0 && vals [2] >= 0) {
				rcolor = Xamarin.Forms.Color.FromRgb (vals [0], vals [1], vals [2]);

			}
			return rcolor;
		}



		/// <summary>
		/// Checks for device app identifier.
		/// Verify if GUID exist in the File System
		/// If not, create one and save it.
		/// Save this identifier in the SQLite for future use.
		/// </summary>
		private void CheckForDeviceAppId ()
		{
			DeviceAppId = GetDeviceId ();

			Console.WriteLine ("DeviceAppId: " + DeviceAppId);
		}

		/// <summary>
		/// Gets the device identifier.
		/// </summary>
		/// <returns>The device identifier.</returns>
		public string GetDeviceId ()
		{
			string sUid = null;
			// The hardware serial comes first. The database value and then a new GUID are used
			// only when the serial is empty or "unknown".
			sUid = Android.OS.Build.Serial;

			if (sUid == "" || sUid == "unknown") {
				sUid = PerusalInfo.GetDataBaseSetting ("DeviceAppId", "", false);

				// On a first run without a usable serial, a new GUID is stored under DeviceAppId
				// so later launches get the same id back.
				if (sUid == "") {
					sUid = System.Guid.NewGuid ().ToString ();
					PerusalInfo.SetDataBaseSetting ("DeviceAppId", sUid, false);
					Console.WriteLine ("DeviceAppID created & saved to database: {0}", sUid);
				} else {
					Console.WriteLine ("DeviceAppID retrieved from database: {0}", sUid);
				}
			} else {
				Console.WriteLine ("DeviceAppID retrieved from Android device: {0}", sUid);
			}
			return sUid;
		}

		/// <summary>
		/// Removes the device serial number and records as "not activated"
		/// </summary>
		/// <returns>The device identifier.</returns>
		public void RemoveDeviceId ()
		{
			string sUid = null;
			sUid = Android.OS.Build.Serial;

			// A hardware serial is never stored, so the database entry is cleared only in the
			// fallback case. The in-memory id is cleared in every case.
			if (sUid == "" || sUid == "unknown") {
				sUid = PerusalInfo.GetDataBaseSetting ("DeviceAppId", "", false);
				if (sUid != "") {
					PerusalInfo.SetDataBaseSetting ("DeviceAppId", "", false);
				}
			}
			DeviceAppId = "";
		}


		/// <summary>
		/// Gets the device specific data for :
		///	AppVersion, AppBuildNo, DeviceOSVersion, DeviceName, DeviceOS
		/// </summary>
		private void GetDeviceSpecificData ()
		{
			Android.Content.Context context = Android.App.Application.Context;

			// VersionName and VersionCode both come from the installed package info for this app.
			AppVersion = context.PackageManager.GetPackageInfo (context.PackageName, 0).VersionName;
			AppBuildNo = context.PackageManager.GetPackageInfo (context.PackageName, 0).VersionCode.ToString ();

			DeviceOSVersion = Android.OS.Build.VERSION.Release;     // Build.VERSION.Release = "4.1"
			DeviceName = Android.OS.Build.Manufacturer + " : " + Android.OS.Build.Model;
			DeviceOS = "Android";
		}


		public void SetDeviceIndependentResolution (int width, int height)
		{

			// Runs only once: after a positive minimum is recorded, later sizes are ignored. A
			// zero width or height returns before anything is stored, so a later call can still
			// set the values.
			if (ResMinBothDevInd > 0) {
				return;
			}

			if (width == 0 || height == 0) {
				return;
			}

			ResXDevInd = width;
			ResYDevInd = height;

			// The smaller side is the reference. Example: with ResMinBoth at 1080 and a size of
			// 360x640, the ratio is 3.0 and the factor becomes 3.0; with ResMinBoth at 720 the
			// ratio is 2.0 and the factor becomes 2.0. A ratio of 1.5 or less leaves the factor
			// unchanged.
			ResMinBothDevInd = (width < height ? width : height);
			if (Device.OS == TargetPlatform.Android) {      //   (NB: uses scale setting)
				double ratio = 1.0 * ResMinBoth / ResMinBothDevInd;
				if (ratio > 2.5) {
					DeviceScalingFactor = 3.0;
				} else if (ratio > 1.5) {
					DeviceScalingFactor = 2.0;
				}
			}
		}

		/// <summary>
		/// Removes script data, typically to delete the information if downloaded
		/// </summary>
		/// <param name="scriptCode">Script code.</param>
		/// <param name="deltype">All, Items, Folder</param>
		public void RemoveScriptData (string scriptCode, string deltype)
		{
			Console.WriteLine ("remove: " + scriptCode + " " + deltype);

			// Every deltype, including Items, deletes the files directly inside the script's
			// folder.
			string scriptPath = Path.Combine (PathScripts, scriptCode);
			if (Directory.Exists (scriptPath)) {
				string[] files = Directory.GetFiles (scriptPath, "*.*");
				foreach (string file in files) {
					File.Delete (file);
				}
			}
			// Folder and All also remove the folder itself, and only All deletes the zip named by
			// GetScriptFileName.
			if (deltype == "Folder" || deltype == "All") {
				if (Directory.Exists (scriptPath)) {
					Directory.Delete (scriptPath);
				}
			}
			if (deltype == "All") {
				var zipFile = GetScriptFileName (scriptCode);
				if (File.Exists (zipFile)) {
					File.Delete (zipFile);
				}
			}

		}

		public string GetScriptFileName (string code)
		{
			// Trimming makes " AB1 " and "AB1" map to the same path, PathScripts/AB1.zip.
			code = code.Trim ();
			return Path.Combine (PathScripts, code + ".zip");
		}

		/// <summary>
		/// Will delete expired script if active (normally done at first activation through date change
		/// </summary>
		internal void ClearExpiredScripts ()
		{
			Console.WriteLine ("IMPLEMENT AppData.ClearExpiredScripts");
			List<ScriptInfo> toDelete = new List<ScriptInfo> ();
			// In yyyy-MM-dd format, text order matches date order, so a positive compare means the
			// expiration date is before today. An empty or null ExpirationDate also compares
			// lower, so such scripts are removed as well.
			string sToday = DateTime.Now.ToString ("yyyy-MM-dd");
			foreach (var sc in PerusalInfo.Scripts) {
				if (string.Compare (sToday, sc.ExpirationDate) > 0) {
					toDelete.Add (sc);
				}

			}
			// Expired entries are collected first because the loop below removes them from
			// PerusalInfo.Scripts, which cannot change while it is being enumerated. Files, list
			// entries and database rows are all removed inside one transaction.
			if (toDelete.Count > 0) {
				PerusalInfo.OpenDb ();
				PerusalInfo.BeginTransaction ();
				foreach (var sc in toDelete) {
					RemoveScriptData (sc.Code, "All");
					PerusalInfo.Scripts.Remove (sc);
					PerusalInfo.RemoveScriptByCode (sc.Code);
				}
				PerusalInfo.CommitTransaction ();
				PerusalInfo.CloseDb ();
			}
		}



		/// <summary>
		/// Gets the scripts from the server based on activation key.
		/// </summary>
		/// <param name="activationKey">Company Activation Key</param>
		/// <returns>The server data from key.</returns>
		public async Task<string> GetServerDataFromKey (
			string activationKey, RightMenuWithPopupsPage callingPage, bool silentMode)
		{
			string sToday = DateTime.Now.ToString ("yyyy-MM-dd");

			// Silent mode ignores the key argument and uses the stored ActivationCode. If none is
			// stored, it returns "OK" without contacting the server.
			if (silentMode) {
				string step = "Start";
				try {
					activationKey = (string)PerusalInfo.GetDataBaseSetting ("ActivationCode", "", false);
					if (activationKey == "") {
						return "OK";
					}
					step = " : 1";
					string lastCheck = (string)PerusalInfo.GetDataBaseSetting ("LastServerCheckAttempt", "", false);
					step = " : 2";
					string lastSuccess = (string)PerusalInfo.GetDataBaseSetting ("LastServerCheckSuccess", "2000-01-01", false);
					Console.WriteLine ("lastSuccess: [{0}]", lastSuccess);
					step = " : 3";
					// An empty DaysToCheckServer falls back to 1. Int32.Parse throws on
					// non-numeric text, and that exception lands in the catch below.
					string sDaysToCheck = ((string)PerusalInfo.GetDataBaseSetting ("DaysToCheckServer", "1", false)).Trim ();  // just once a day!!!
					if (sDaysToCheck == "") {
						sDaysToCheck = "1";
					}
					Console.WriteLine ("sDaysToCheck: [{0}]", sDaysToCheck);
					int itv = Int32.Parse (sDaysToCheck);
					step = " : 4";

					// Counts whole days between today and the last successful check. With
					// DaysToCheckServer at 1, a success yesterday gives days 1, and since 1 > 0
					// the method returns "Server Fail:1"; only a success today passes. With 3,
					// days 0 to 2 pass.
					int days = (int)(DateTime.Parse (sToday) - DateTime.Parse (lastSuccess)).TotalDays;
					Console.WriteLine ("Days since: " + days);
					if (days > itv - 1) {
						return "Server Fail:" + days.ToString ();
					}
					// If an attempt was already recorded today, the method returns "OK" without
					// posting again.
					if (lastCheck == sToday) {
						return "OK";
					}
				} catch (Exception ex0) {
					// The failure is shown, and the method then falls through to the server call
					// below.
					Utils.DisplayException (ex0, "AD-002", step);
				}
			}

			// The attempt date is written before contacting the server, so a failed call still
			// counts as today's attempt.
			PerusalInfo.SetDataBaseSetting ("LastServerCheckAttempt", sToday, false);

			var sResult = "OK";
			// The code is uppercased to match the stored code, which SaveSettings also compares in
			// uppercase.
			activationKey = activationKey.ToUpper ();

			try {
				if (WebAccess.InternetIsAvailable ()) {

					callingPage.ShowActivity (true, 8.0f);

					WebAccess web = WebAccess.Instance;
					string svc = "DeviceActivate";
					web.SetupNewServiceCall (svc, callingPage);

					web.AddParam ("ActivationCode", activationKey);
					web.AddParam ("Email", "");
					// If PostData returns false, sResult stays "OK".
					if (await web.PostData ()) {

						sResult = web.GetResultValue ("Result");    // we need to verify email & activation key

						List<ScriptInfo> tScripts;
						// A plain "OK" saves the returned scripts, then the company settings, and
						// then refreshes the menu caption.
						if (sResult.Equals ("OK")) {
							var sScripts = web.GetResultValue ("Scripts");
							tScripts = JsonConvert.DeserializeObject<List<ScriptInfo>> (sScripts);
							PerusalInfo.SaveScriptsToDatabase (tScripts);
							SaveSettings (web.GetResultValue ("Companies"), activationKey);
							LeftMenu.SetRefreshScriptCaption ();
						}
						// A result that mentions both EXPIRED and ACTIVATION, in any case, clears
						// the saved script list and deletes the files in PathScripts before saving
						// the company settings.
						if (sResult.ToUpper ().Contains ("EXPIRED") && sResult.ToUpper ().Contains ("ACTIVATION")) {
							tScripts = new List<ScriptInfo> ();
							PerusalInfo.SaveScriptsToDatabase (tScripts);
							RemoveAllNonSampleScriptFiles ();
							SaveSettings (web.GetResultValue ("Companies"), activationKey);
						}

					}
				} else {
					sResult = "Internet is not available";
				}
			} catch (Exception ex) {
				// Any exception, including one from the JSON or database steps, becomes the
				// returned text instead of propagating.
				sResult = ex.ToString ();
			}
			// Hides the activity indicator on every path past the silent checks, including the
			// offline and error cases.
			callingPage.ShowActivity (false, 8.0f);
			return sResult;
		}

		private void RemoveAllNonSampleScriptFiles ()
		{
			// Each file directly in PathScripts is treated as a script named by its file name
			// without extension. Its folder is emptied and removed, and then the file itself is
			// deleted. A file named only ".zip" has an empty name and is skipped.
			string[] files = System.IO.Directory.GetFiles (PathScripts);

			foreach (string f in files) {
				string name = System.IO.Path.GetFileNameWithoutExtension (f);
				Console.WriteLine ("Remove code:" + name);

				if (name != "") {
					RemoveScriptData (name, "Folder");  // ok to call even if not exists
					System.IO.File.Delete (f);
				}
			}
		}

		private void SaveSettings (string jsonCompanies, string activationCode)
		{
			// Only the first company in the list supplies the encryption key and the check
			// interval. With an empty list the stored values are not read, so everything compares
			// as empty, and a non-empty activation code forces the rewrite below with an empty
			// key.
			var rCos = JsonConvert.DeserializeObject<List<CompanyInfo>> (jsonCompanies);
			string encryptionKey = "";
			string sDaysToCheck = "";

			string currentEncryptionKey = "";
			string currentActivationCode = "";
			string currentDaysToCheck = "";
			string oldScriptCode = CurrentScriptCode;

			if (rCos.Count > 0) {
				encryptionKey = rCos [0].EncryptionKey;
				sDaysToCheck = rCos [0].DaysToCheckServer.ToString ();

				currentEncryptionKey = (string)PerusalInfo.GetDataBaseSetting ("EncryptionKey", "", false);
				currentActivationCode = ((string)PerusalInfo.GetDataBaseSetting ("ActivationCode", "", false)).ToUpper ();
				currentDaysToCheck = ((string)PerusalInfo.GetDataBaseSetting ("DaysToCheckServer", "", false)).ToUpper ();
				// A changed key or code deletes the downloaded script files so they can be fetched
				// again.
				if (currentEncryptionKey != encryptionKey || activationCode != currentActivationCode) {	// Key or code changed
					RemoveAllNonSampleScriptFiles ();		// silently remove all files, to be re-loadable
				}
			}

			// The success date is recorded even when nothing else changes, because
			// GetServerDataFromKey counts days from this value.
			string lastCheck = DateTime.Now.ToString ("yyyy-MM-dd");
			PerusalInfo.SetDataBaseSetting ("LastServerCheckSuccess", lastCheck, false);

			// Sample codes, which start with SMP_, are kept. Any other current script that is no
			// longer in PerusalInfo.Scripts is cleared.
			if (CurrentScriptCode != "" && !CurrentScriptCode.StartsWith ("SMP_")) {	// if last script deleted (to be downloaded), reset current
				int n = PerusalInfo.Scripts.FindIndex (obj => obj.Code == CurrentScriptCode);
				if (n < 0) {
					CurrentScriptCode = "";
					CurrentScriptName = "";
				}
			}

			// The database writes are skipped only when the key, code, interval and current script
			// all match what was read. A change to any of them rewrites all six settings.
			if (currentEncryptionKey == encryptionKey
					&& currentActivationCode == activationCode
					&& currentDaysToCheck == sDaysToCheck
					&& oldScriptCode == CurrentScriptCode) {
				// If the information is the same, nothing to do
				return;
			}
			// The in-memory key is updated before the writes, so it holds the new key even if the
			// database update fails.
			CurrentEncryptionKey = encryptionKey;

			// Each step tag is set before its write so the error report names the failing setting.
			// On failure, the commit and CloseDb are skipped.
			string step = "S1";
			try {

				PerusalInfo.OpenDb ();
				PerusalInfo.BeginTransaction ();
				step = "S2";
				PerusalInfo.SetDataBaseSetting ("ActivationCode", activationCode.Trim (), false);     // Only in DB. Not in memory version
				step = "S3";
				PerusalInfo.SetDataBaseSetting ("EncryptionKey", encryptionKey, false);
				step = "S4";
				PerusalInfo.SetDataBaseSetting ("DaysToCheckServer", sDaysToCheck, false);
				step = "S5";
				PerusalInfo.SetDataBaseSetting ("SelectedScript", CurrentScriptCode, false);
				step = "S6";
				PerusalInfo.SetDataBaseSetting ("SelectedName", CurrentScriptName, false);
				step = "S7";
				PerusalInfo.SetDataBaseSetting ("LastName", LastName, false);
				step = "S8";
				PerusalInfo.CommitTransaction ();
				PerusalInfo.CloseDb ();


			} catch (Exception ex) {
				Utils.DisplayException (ex, "AD-001", step);
			}
		}
	}
}
