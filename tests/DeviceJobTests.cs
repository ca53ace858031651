/*
 * Runs the app with no service address and checks what a new, unregistered user sees: the landing
 * page, the side menu and its pages, the checks made before registering, the developer-mode word
 * and the built-in sample script. Each test gets its own data folder. Running twice on the same
 * folder shows what the app keeps between starts. Screen n is what the nth command printed.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The app on the device stand-in, with no service.</summary>
	public class DeviceJobTests
	{
		[Fact]
		public void StartShowsLandingPageAndKeepsTheDeviceIdAcrossRuns()
		{
			string data = Phone.NewDataFolder();
			string first = Phone.Run(data)[0];

			Assert.StartsWith("==== Welcome ====", first);
			Assert.Contains("image: priroVan.Assets.landing_logo.png 24x24", first);
			Assert.Contains("web: Welcome to e-scripts", first);
			Assert.Contains("button: [View Tutorial]", first);
			// The first start creates Perusal.sdb and the Scripts and Audio folders in the data
			// folder.
			Assert.True(File.Exists(Path.Combine(data, "Perusal.sdb")));
			Assert.True(Directory.Exists(Path.Combine(data, "Scripts")) && Directory.Exists(Path.Combine(data, "Audio")));
			string id = Phone.Setting(data, "DeviceAppId");
			// The id is 36 characters of lowercase hex digits and dashes, the shape of a GUID's
			// usual text form.
			Assert.Matches("^[0-9a-f-]{36}$", id);

			Phone.Run(data);
			// The second run on the same folder keeps that id rather than making a new one.
			Assert.Equal(id, Phone.Setting(data, "DeviceAppId"));
		}

		[Fact]
		public void SideMenuListsThePagesAndEachOpens()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap View Script", "menu", "tap Register Device", "menu", "tap Tutorial",
				"menu", "tap About", "menu", "tap Legal");

			Assert.Equal(new[] { "mnuAbout.png  View Script", "mnuDownloadScript.png  Available Scripts", "mnuWebSetup.png  Register Device",
					"mnuAbout.png  Tutorial", "mnuAbout.png  About", "mnuAbout.png  Legal" },
				screens[1].Split('\n').Where(l => l.StartsWith("row: ")).Select(l => l.Substring(5).Replace("priroVan.Assets.", "")));
			// With nothing viewed yet, View Script lands on Available Scripts; each screen begins
			// with its echoed command.
			Assert.StartsWith("tap View Script\n==== Available Scripts ====", screens[2]);
			Assert.Contains("==== Register Device ====", screens[4]);
			Assert.Contains("==== Tutorial ====", screens[6]);
			Assert.Contains("==== About ====", screens[8]);
			Assert.Contains("==== Legal ====", screens[10]);
		}

		[Fact]
		public void TutorialShowsItsFourPages()
		{
			string tutorial = Phone.Run(Phone.NewDataFolder(), "tap View Tutorial")[1];

			Assert.Contains("==== Tutorial ====", tutorial);
			for (int i = 1; i <= 4; i++)
			{
				Assert.Contains($"image: tutorial_{i}.png 36x64", tutorial);
			}
		}

		[Fact]
		public void AboutShowsItsPageAndVersionAndOpensLinksInTheBrowser()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap About", "link https://www.example.com/");

			Assert.Contains("web: About e-scripts", screens[2]);
			Assert.Contains("label: Version: 1.0 (1)", screens[2]);
			// The link opens in the browser, and the About page stays shown.
			Assert.Contains("browser: https://www.example.com/", screens[3]);
			Assert.Contains("web: About e-scripts", screens[3]);
		}

		[Fact]
		public void LegalShowsItsTextAndItsButtonsOpenTheirAddresses()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Legal", "tap Privacy Policy", "tap Terms of Use");

			Assert.Contains("web: Legal The scripts shown by this app are licensed for perusal only", screens[2]);
			Assert.Contains("label: Read our privacy policy and terms of use.", screens[2]);
			Assert.Contains("browser: https://www.example.com/privacy", screens[3]);
			Assert.Contains("browser: https://www.example.com/terms", screens[4]);
		}

		[Fact]
		public void RegisterChecksTheFieldAndTheNetworkBeforeAnyCall()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Register Device", "tap Register", "answer OK",
				"network off", "type 1 R-42", "tap Register");

			Assert.Contains("field 1: \"\" (Registration #)", screens[2]);
			Assert.Contains("alert: Sign In | Registration # Required | [OK]", screens[3]);
			// An empty field is refused first. With the network off, the typed code is then
			// refused before any call, so no service address is needed.
			Assert.Contains("alert: Registration problem | Internet is not available | [OK]", screens[7]);
		}

		[Fact]
		public void TestpageEntersDeveloperModeAndTheNextRunOpensOnLegal()
		{
			string data = Phone.NewDataFolder();
			var screens = Phone.Run(data, Phone.DeveloperMode.Append("menu").ToArray());

			Assert.Contains("alert: Info | Working in Developer Mode | [OK]", screens[4]);
			Assert.Contains("row: priroVan.Assets.mnuAbout.png  Demo Right Menu", screens[6]);
			string next = Phone.Run(data, "menu")[0];
			// Once developer mode has been entered, the next run opens on Legal instead of
			// Welcome.
			Assert.StartsWith("==== Legal ====", next);
		}

		[Fact]
		public void AvailableScriptsListsTheSampleAndOpensIt()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Available Scripts", "tap Hamlet (sample)");

			Assert.Contains("row: Hamlet (sample)", screens[2]);
			Assert.Contains("==== Hamlet (sample) ====", screens[3]);
			Assert.Contains("label: 1 / 4", screens[3]);
		}

		[Fact]
		public void SampleScriptPagesZoomsAndComesBackWhereItWasLeft()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Available Scripts", "tap Hamlet (sample)",
				"tap page_btn_right.png", "tap page_btn_left.png", "tap 1 / 4", "type 1 3", "tap OK",
				"tap 3 / 4", "type 1 99", "tap OK", "tap 4 / 4", "type 1", "tap OK", "slide 1 150",
				"menu", "tap About", "menu", "tap View Script");

			Assert.Contains("label: 2 / 4", screens[4]);
			// The right arrow at 4 shows page 2, taken from the sample's Scripts/SMP_HAMLET
			// folder.
			Assert.Contains("Scripts/SMP_HAMLET/2.png 85x110", screens[4]);
			Assert.Contains("label: 1 / 4", screens[5]);
			Assert.Contains("label: Enter Page #", screens[6]);
			Assert.Contains("label: 3 / 4", screens[8]);
			// Asking for page 99 of 4 at commands 9 to 11 gives the last page, 4 / 4. The empty
			// entry at 12 to 14 leaves it there.
			Assert.Contains("label: 4 / 4", screens[11]);
			Assert.Contains("label: 4 / 4", screens[14]);
			// Sliding the zoom to 150 reads back as 155.
			Assert.Contains("slider 1: 155", screens[15]);
			// After About and a return through View Script, the script reopens at the page and
			// zoom it was left on.
			Assert.Contains("label: 4 / 4", screens[19]);
			Assert.Contains("slider 1: 155", screens[19]);
		}

		[Fact]
		public void LibScoreJumpsBetweenLibrettoAndScore()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), "menu", "tap Available Scripts", "tap Hamlet (sample)",
				"tap Score", "tap page_btn_right.png", "tap Libretto", "tap Score");

			Assert.Contains("==== Hamlet (sample) ==== [  Score  ]", screens[3]);
			// Score jumps to page 3, where the sample's score begins.
			Assert.Contains("label: 3 / 4", screens[4]);
			Assert.Contains("[Libretto]", screens[4]);
			Assert.Contains("label: 4 / 4", screens[5]);
			Assert.Contains("label: 1 / 4", screens[6]);
			// Going back to Score returns to 4, the score page last seen, rather than to its start
			// at 3.
			Assert.Contains("label: 4 / 4", screens[7]);
		}
	}
}
