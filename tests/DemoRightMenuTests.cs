/*
 * Drives the Demo Right Menu page of the app in developer mode and checks what each control
 * prints. Every test starts on a new data folder and reaches the page through OnDemoPage, then
 * adds its own commands. Phone.Run splits the output at each prompt, so screens[0] is the start
 * screen and screens[n] is what the nth command printed; the seven entry commands put a test's
 * first own command at screens[8].
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The Demo Right Menu page, reached in developer mode.</summary>
	public class DemoRightMenuTests
	{
		static string[] OnDemoPage(params string[] commands) =>
			Phone.DeveloperMode.Concat(new[] { "menu", "tap Demo Right Menu" })
				.Concat(commands).ToArray();

		[Fact]
		public void PromptsAndListsReportWhatWasEntered()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), OnDemoPage(
				"tap Prompt Single Line", "type 1 hello", "tap OK",
				"tap Prompt Line & Validate", "type 1  ", "tap OK", "answer OK", "tap Cancel",
				"tap Prompt numeric", "tap OK",
				"tap Prompt Selection List", "tap Item 3",
				"tap Prompt Multi Selection List", "tap Item 1", "tap Item 0", "tap OK",
				"tap User Defined Popup", "type 1 Bob", "tap OK"));

			// Counting from 8: the prompt opens at 8, hello is typed at 9 and OK is tapped at 10.
			Assert.Contains("label: Result: Entered Line: hello", screens[10]);
			// A field holding only spaces is refused at 13, the same as an empty one.
			Assert.Contains("alert: Edit | Value must be entered | [OK]", screens[13]);
			Assert.Contains("label: Result: Cancel Pressed", screens[15]);
			// Nothing is typed after the prompt opens at 16, so the 123 comes from the app itself.
			Assert.Contains("label: Result: Entered Number: 123", screens[17]);
			Assert.Contains("label: Result: Single Select: Item 3", screens[19]);
			// Item 2 is already checked when the list opens at 20, before any tap.
			Assert.Contains("row: Item 2  priroVan.Assets.check.png", screens[20]);
			Assert.Contains("row: Item 1  priroVan.Assets.check.png", screens[21]);
			// Items 2, 4, 6 and 8 came checked, the tap at 21 added Item 1 and the tap at 22 left
			// Item 0 out, so a tap toggles its row.
			Assert.Contains("label: Result: Multi Select: Item 1, Item 2, Item 4, Item 6, Item 8", screens[23]);
			Assert.Contains("label: Result: OK Pressed from Popup: Bob", screens[26]);
		}

		[Fact]
		public void DeveloperOptionsServiceUrlAndDeviceIdAreKept()
		{
			string data = Phone.NewDataFolder();
			var screens = Phone.Run(data, OnDemoPage(
				"tap Developer Mode Options", "type 1 300", "pick 1 TIFF", "toggle 1", "tap OK", "tap Developer Mode Options", "tap Cancel",
				"tap Change Service URL", "type 1 http://127.0.0.1:1/EP_Service.svc/", "tap OK",
				"tap Clear Persistant Device ID"));

			// The dialog reopened at 13 shows what OK kept at 12: the typed 300, the picked TIFF,
			// and switch 1 turned off by a single toggle.
			Assert.Contains("field 1: \"300\"", screens[13]);
			Assert.Contains("picker 1: TIFF of PNG, TIFF, RAW", screens[13]);
			Assert.Contains("switch 1: off", screens[13]);
			Assert.Contains("switch 2: on", screens[13]);
			Assert.Contains("label: Result: New URL: http://127.0.0.1:1/EP_Service.svc/", screens[17]);
			// This is the same setting that Phone.Register writes for a registered device.
			Assert.Equal("http://127.0.0.1:1/EP_Service.svc/", Phone.Setting(data, "AlternateServiceUrl"));
			Assert.Contains("label: Device Id: N/A", screens[18]);
			// Clearing leaves an empty setting, which the page shows as N/A.
			Assert.Equal("", Phone.Setting(data, "DeviceAppId"));
		}

		[Fact]
		public void StopDeveloperModeRemovesTheDemoEntry()
		{
			string data = Phone.NewDataFolder();
			var screens = Phone.Run(data, OnDemoPage("tap Stop Developer Mode", "answer OK", "menu"));

			Assert.Contains("alert: Info | Developer mode ended | [OK]", screens[8]);
			Assert.DoesNotContain("Demo Right Menu", screens[10]);
			// After developer mode ends, a later run on the same folder opens on Welcome again.
			Assert.StartsWith("==== Welcome ====", Phone.Run(data)[0]);
		}

		[Fact]
		public void DivideByZeroCrashesTheApp()
		{
			Exception crash = Assert.ThrowsAny<Exception>(() => Phone.Run(Phone.NewDataFolder(), OnDemoPage("tap Divide by Zero")));

			// Phone.Run throws when the app exits non-zero and puts the app's output and error log
			// in the message, so the exception name is found there.
			Assert.Contains("System.DivideByZeroException", crash.Message);
		}

		[Fact]
		public void RightMenuOptionsToggleAndTheLeavePageVetoHolds()
		{
			var screens = Phone.Run(Phone.NewDataFolder(), OnDemoPage(
				"tap Right", "tap Set option 1 On", "tap Change Right Menu Option", "tap Right", "tap Option pressed: 1 times.", "answer OK",
				"tap Show Activity", "tap Show Tip", "tap Tips", "answer OK", "tap Send PDF", "answer OK",
				"tap OK to Exit Page", "menu", "tap About", "answer OK"));

			Assert.Contains("row: Set option 1 On", screens[8]);
			Assert.Contains("row: Set option 1 Off", screens[11]);
			Assert.Contains("row: Option pressed: 1 times.", screens[11]);
			Assert.Contains("alert: Menu | Menu Option 3 selected | [OK]", screens[12]);
			Assert.Contains("activity: running", screens[14]);
			Assert.Contains("[Right] [Tips]", screens[15]);
			Assert.Contains("alert: Not ready | ShowHTML not implemented | [OK]", screens[16]);
			Assert.Contains("alert: To Do | Not Implemented | [OK]", screens[18]);
			Assert.Contains("button: [Cannot Exit Page]", screens[20]);
			// Tapping OK to Exit Page at 20 turns the veto on; the About tap at 22 is stopped, and
			// after the alert the side menu is still shown at 23.
			Assert.Contains("alert: Exit Check | Cannot leave page | [OK]", screens[22]);
			Assert.Contains("row: priroVan.Assets.mnuAbout.png  About", screens[23]);
		}
	}
}
