/*
 * Drives the app against the service stub and against a socket that answers slowly. It covers
 * activation, refresh and unregister, downloading and opening encrypted scripts, the periodic
 * server check, expiry and damaged files. The Service fixture starts one stub process per test
 * class, with S100 in its media folder, and kills it afterwards. Each test writes a registered
 * device into a new folder through Phone.Register, with the stub's address, Service.Key and a
 * chosen last-check date, then runs the app.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using priroVan;
using Xunit;

namespace Tests
{
	/// <summary>The service stand-in, with one encrypted script (S100) in its media folder, for one test class.</summary>
	public sealed class Service : IDisposable
	{
		/// <summary>
		/// This key has 32 characters, the same length as the key in RulesTests. Phone.Register
		/// stores it as the device's key.
		/// </summary>
		public const string Key = "K3y-for-the-company-scripts-0032";
		public readonly string Url;
		readonly Process server;

		public Service()
		{
			string media = Phone.NewDataFolder();
			// The folder 100 and the code S100 form the path /media/100/Scripts/S100.zip, which
			// the stub serves.
			Directory.CreateDirectory(Path.Combine(media, "100", "Scripts"));
			File.WriteAllBytes(Path.Combine(media, "100", "Scripts", "S100.zip"), EncryptedScript(3));
			// StartService reads the stub's first output line, so the listener is running before
			// Url is returned.
			Url = Phone.StartService(media, out server);
		}

		/// <summary>A script zip as the company makes it: pages 1.eif, 2.eif, ... each a 40x60 PNG encrypted with Key.</summary>
		public static byte[] EncryptedScript(int pages)
		{
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
			{
				for (int i = 1; i <= pages; i++)
				{
					// Every page starts from the same bytes, and each entry is encrypted with Key
					// on its own.
					byte[] png = Convert.FromHexString("89504E470D0A1A0A0000000D49484452000000280000003C0802000000");
					using (Stream entry = archive.CreateEntry(i + ".eif").Open())
					{
						entry.Write(Crypto.Encrypt(png, Key));
					}
				}
			}
			// ZipArchive writes the end of the zip only when it is disposed, so ToArray comes
			// after the using block; MemoryStream.ToArray still works on a closed stream.
			return zip.ToArray();
		}

		public void Dispose()
		{
			// The stub loops forever, so killing the process is the only way it ends.
			server.Kill();
		}
	}

	/// <summary>Registration, a registered device, downloads, the server check, expiry and bad files.</summary>
	public class ServiceJobTests : IClassFixture<Service>
	{
		readonly Service service;
		static readonly ScriptInfo Tempest = new ScriptInfo { Code = "S100", ProductionName = "The Tempest", ExpirationDate = "2099-12-31" };

		public ServiceJobTests(Service service)
		{
			this.service = service;
		}

		string Registered(DateTime lastSuccess, params ScriptInfo[] scripts)
		{
			string data = Phone.NewDataFolder();
			Phone.Register(data, service.Url, Service.Key, lastSuccess, scripts);
			return data;
		}

		[Fact]
		public void RegisteringACodeIsRefusedByTheService()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Register Device", "type 1 testpage", "tap Register", "answer OK",
				"menu", "tap Demo Right Menu", "tap Change Service URL", "type 1 " + service.Url, "tap OK",
				"menu", "tap Register Device", "type 1 ABC-123", "tap Register", "wait 2000");

			// Developer mode is entered only to point the app at the stub. The stub refuses every
			// activation, so the Register tap at 14 ends in Invalid Sign In at 15.
			Assert.Contains("alert: Registration problem | Invalid Sign In | [OK]", screens[15]);
		}

		[Fact]
		public void RegisteredDeviceIsRefusedOnRefreshAndUnregisterAndKeepsItsData()
		{
			string data = Registered(DateTime.Today, Tempest);
			var screens = Phone.Run(data, "menu", "tap Refresh Script List", "tap Refresh Script List", "wait 2000", "answer OK",
				"tap Unregister Device", "answer Yes", "wait 2000");

			Assert.Contains("row: priroVan.Assets.mnuWebSetup.png  Refresh Script List", screens[1]);
			Assert.Contains("==== Refresh Scripts ====", screens[2]);
			// A registered device's menu shows Refresh Script List in place of Register Device,
			// and the page shows the stored code.
			Assert.Contains("field 1: \"ABC-123\" (Registration #)", screens[2]);
			Assert.Contains("button: [Unregister Device]", screens[2]);
			Assert.Contains("alert: Registration problem | Invalid Sign In | [OK]", screens[4]);
			Assert.Contains("alert: Unregister | Sripts will now be removed.  Are you sure you want to unregister this device? | [Yes] [No]", screens[6]);
			Assert.Contains("alert: Error | Invalid Activation Code | [OK]", screens[8]);
			Assert.Equal("ABC-123", Phone.Setting(data, "ActivationCode"));
			// Both service calls are refused, so the activation code and the one script stay
			// despite the Yes.
			Assert.Single(Phone.Open(data).Scripts);
		}

		[Fact]
		public void AuthorizedScriptDownloadsAndOpensDecrypted()
		{
			string data = Registered(DateTime.Today, Tempest);
			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap The Tempest", "wait 2000", "tap page_btn_right.png");

			// The date is written in the current culture's long date format.
			Assert.Contains("label: Expires: " + new DateTime(2099, 12, 31).ToString("D"), screens[2]);
			// The download icon marks a script that is not yet on the device.
			Assert.Contains("row: priroVan.Assets.download.png  The Tempest", screens[2]);
			Assert.Contains("row: Hamlet (sample)", screens[2]);
			Assert.Contains("==== The Tempest ====", screens[4]);
			Assert.Contains("label: 1 / 3", screens[4]);
			// An image line with a size shows that the page was decrypted and read as a picture.
			Assert.Contains("image: (stream) 40x60", screens[4]);
			Assert.Contains("label: 2 / 3", screens[5]);
			Assert.Contains("image: (stream) 40x60", screens[5]);
			Assert.True(File.Exists(Path.Combine(data, "Scripts", "S100.zip")));
		}

		[Fact]
		public void ScriptTheServiceLacksGivesAnErrorAndLeavesNoFile()
		{
			// S404 is not in the stub's media folder, so the request gets a 404.
			string data = Registered(DateTime.Today, new ScriptInfo { Code = "S404", ProductionName = "Lost Play", ExpirationDate = "2099-12-31" });
			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap Lost Play", "wait 2000");

			Assert.Contains("label: Error downloading!", screens[4]);
			Assert.False(File.Exists(Path.Combine(data, "Scripts", "S404.zip")));
		}

		[Fact]
		public void ScriptsWithDifferentDatesAreAllListedAsDownloaded()
		{
			string data = Registered(DateTime.Today,
				new ScriptInfo { Code = "X1", ProductionName = "Play One", ExpirationDate = "2099-01-01" },
				new ScriptInfo { Code = "X2", ProductionName = "Play Two", ExpirationDate = "2099-02-01" },
				new ScriptInfo { Code = "X3", ProductionName = "Play Three", ExpirationDate = "2099-03-01" });
			// The zips are already in place, so no row shows the download icon and Play Two opens
			// without a download.
			foreach (string code in new[] { "X1", "X2", "X3" })
				File.WriteAllBytes(Path.Combine(data, "Scripts", code + ".zip"), Service.EncryptedScript(2));

			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap Play Two", "wait 1000");

			Assert.Contains("Play Two", screens[2]);
			Assert.DoesNotContain("download.png", screens[2]);
			Assert.Contains("==== Play Two ====", screens[4]);
			Assert.Contains("label: 1 / 2", screens[4]);
			Assert.True(File.Exists(Path.Combine(data, "Scripts", "X2.zip")));
		}

		[Fact]
		public void CancelStopsTheDownloadAndRemovesThePartialFile()
		{
			var slow = new TcpListener(IPAddress.Loopback, 0);
			slow.Start();
			var hold = new Thread(() =>
			{
				using (Socket client = slow.AcceptSocket())
				{
					Thread.Sleep(300);
					// The headers promise 100000 bytes but only 1000 follow, so progress stops at
					// 1000 / 100000 = 1%. The long sleep holds the connection open until Cancel.
					client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100000\r\n\r\n" + new string('x', 1000)));
					Thread.Sleep(20000);
				}
			}) { IsBackground = true };
			hold.Start();
			string data = Phone.NewDataFolder();
			Phone.Register(data, $"http://127.0.0.1:{((IPEndPoint)slow.LocalEndpoint).Port}/EP_Service.svc/", Service.Key, DateTime.Today, Tempest);
			// The socket accepts only one connection. Before the run, the test marks today's
			// server check as attempted.
			Phone.Open(data).SetDataBaseSetting("LastServerCheckAttempt", DateTime.Today.ToString("yyyy-MM-dd"));

			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap The Tempest", "wait 1000", "tap Cancel");
			slow.Stop();

			Assert.Contains("label: Downloading...\nlabel: The Tempest\nprogress: 1%\nlabel: 1% Completed\nbutton: [CANCEL]", screens[4]);
			Assert.Contains("==== Available Scripts ====", screens[5]);
			// After Cancel the list comes back with no progress text, and the partly written
			// S100.zip is gone.
			Assert.DoesNotContain("Completed", screens[5]);
			Assert.False(File.Exists(Path.Combine(data, "Scripts", "S100.zip")));
		}

		[Fact]
		public void OverdueServerCheckSendsTheDeviceToRefresh()
		{
			string data = Registered(DateTime.Today.AddDays(-10), Tempest);
			var screens = Phone.Run(data, "menu", "tap Available Scripts", "answer OK");

			// Register stores DaysToCheckServer as 5, and a last success 10 days back is past
			// that, so the message quotes 10 days.
			Assert.Contains("alert: Server Connection | You have not connected to the server in 10 days. Please validate your perusal by pressing the 'Refresh Script List' button on the next page. | [OK]", screens[2]);
			Assert.Contains("==== Refresh Scripts ====", screens[3]);
		}

		[Fact]
		public void UnreachableServiceAtTheServerCheckIsReported()
		{
			string data = Phone.NewDataFolder();
			// FreePort stops its probe, so nothing listens on that port and the server check at
			// start is refused, even though the last success is today.
			Phone.Register(data, $"http://127.0.0.1:{Phone.FreePort()}/EP_Service.svc/", Service.Key, DateTime.Today, Tempest);
			var screens = Phone.Run(data, "wait 1000");

			Assert.Contains("alert: Error | Exception: Connection refused", screens[1]);
		}

		[Fact]
		public void ScriptNearItsExpiryWarnsAndAnExpiredOneIsRemoved()
		{
			var soon = new ScriptInfo { Code = "S201", ProductionName = "Soon Gone", ExpirationDate = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") };
			var old = new ScriptInfo { Code = "S202", ProductionName = "Long Gone", ExpirationDate = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") };
			string data = Registered(DateTime.Today, soon, old);
			File.WriteAllBytes(Path.Combine(data, "Scripts", "S201.zip"), Service.EncryptedScript(2));
			File.WriteAllBytes(Path.Combine(data, "Scripts", "S202.zip"), Service.EncryptedScript(2));

			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap Soon Gone", "answer OK",
				"menu", "tap Available Scripts", "tap Long Gone", "answer OK");

			// A script already on the device shows its expiry as a short date in place of the
			// download icon.
			Assert.Contains("row: " + DateTime.Today.AddDays(2).ToString("d") + "  Soon Gone", screens[2]);
			// Two days left gives a warning that names the date, and after it the script opens at
			// 4.
			Assert.Contains("alert: Script Expiration Warning | Soon Gone /  Evaluation period ends  / " + DateTime.Today.AddDays(2).ToString("MMMM dd, yyyy") + " | [OK]", screens[3]);
			Assert.Contains("label: 1 / 2", screens[4]);
			Assert.Contains("alert: Script Expiration | Long Gone /  Evaluation period has ended. | [OK]", screens[7]);
			Assert.Contains("==== Available Scripts ====", screens[8]);
			Assert.DoesNotContain("Long Gone", screens[8]);
			Assert.False(File.Exists(Path.Combine(data, "Scripts", "S202.zip")));
			// The expired script is dropped from the list, its zip is deleted and it is removed
			// from the stored scripts.
			Assert.DoesNotContain(Phone.Open(data).Scripts, s => s.Code == "S202");
		}

		[Fact]
		public void UnreadableScriptFileIsRemovedAndTheListShown()
		{
			var broken = new ScriptInfo { Code = "S300", ProductionName = "Torn Pages", ExpirationDate = "2099-12-31" };
			string data = Registered(DateTime.Today, broken);
			File.WriteAllText(Path.Combine(data, "Scripts", "S300.zip"), "not a zip");

			var screens = Phone.Run(data, "menu", "tap Available Scripts", "tap Torn Pages", "wait 1500");

			// A file that is not a zip is deleted, and the list is shown again under the alert on
			// the same screen.
			Assert.Contains("alert: Script Error | Script cannot be Accessed.  Please download it again. | [OK]", screens[4]);
			Assert.Contains("==== Available Scripts ====", screens[4]);
			Assert.False(File.Exists(Path.Combine(data, "Scripts", "S300.zip")));
		}
	}
}
