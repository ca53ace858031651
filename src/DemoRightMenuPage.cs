/*
 * A demo page that lays out a grid of test buttons in an absolute layout, each one exercising a
 * popup, prompt, menu or app-data action of the base page class. The constructor builds the
 * layout, wraps it in a scroll view as the detail area, and then sets up the right-hand menu.
 * Prompt results come back later through the PopupIsComplete override, keyed by the popup id given
 * when the prompt was opened. Right-menu picks arrive through MenuSelected. The toggle flags, the
 * press counter, SelItems and the developer-popup controls are fields so that these callbacks can
 * read what the earlier calls set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace priroVan {
	public class DemoRightMenuPage: RightMenuWithPopupsPage {
		List<Button> TestButtons = new List<Button>();
		AbsoluteLayout FullLayout;
		Label LblResult;
		Label LblDeviceId;
		/// <summary>
		/// Buttons start at y 60 so the first row sits below the two labels placed at y 5 and y 25.
		/// </summary>
		int ButtonStartYPos = 60, 
			iPressedCount = 0;
		AppData ad = AppData.Instance;
		/// <summary>
		/// These flags only drive the button and menu texts written by ShowMenuSettings; bOkToExit
		/// is also the answer given by OkToLeavePage.
		/// </summary>
		bool bShowingActity = false, 
			 bOkToExit = true,
			 bMenu1Val = false,
			 bMenu2Val = true;

		public DemoRightMenuPage() {
			this.Title = "Demo Page: UI";
			// BuildPageLayout must run before SetupRightMenu, because SetupRightMenu calls
			// ShowMenuSettings, which writes to BtnOKToLeavePage and BtnShowActivity, and those
			// are created inside SetupTestButtons.
			BuildPageLayout();
			DetailArea = new ScrollView { Content = FullLayout, BackgroundColor = Color.Aqua, Padding = 5 };
			SetupRightMenu();
		}

		void ShowResult(string msg) {
			LblResult.Text = "Result: " + msg;
		}

		void ShowDeviceId() {
			LblDeviceId.Text = "Device Id: [ " + ad.DeviceAppId + " ]";
		}

		void BuildPageLayout() {
			Console.WriteLine("BPL 1");
			FullLayout = new AbsoluteLayout { BackgroundColor = Color.White };
			Console.WriteLine("BPL 2");
			// Controls are positioned from this handler rather than here, because the layout's
			// real width is only known once it has been sized.
			FullLayout.SizeChanged += FullLayoutSizeChanged;
			Console.WriteLine("BPL 3");
			LblResult = new Label { Text = "Result: N/A", TextColor = Color.Red };
			FullLayout.Children.Add(LblResult);
			LblDeviceId = new Label { Text = "Device Id: N/A", TextColor = Color.Red };
			FullLayout.Children.Add(LblDeviceId);
			// Replaces the placeholder text straight away with the id currently held by AppData.
			ShowDeviceId();
			Console.WriteLine("BPL 4");
			SetupTestButtons();
			Console.WriteLine("BPL 5");
		}

		void FullLayoutSizeChanged(object sender, EventArgs e) {
			Console.WriteLine("args: " + e.ToString());
			PositionControls();
		}

		/// <summary>
		/// Compared with GetCurrentOrientation's result, so layout is redone only when the
		/// orientation changes, not on every size change.
		/// </summary>
		string OrientationSizedFor = ""; // Orientation last re-sized for

		void PositionControls() {
			Console.WriteLine("FullLayout size: ( {0}, {1} )", FullLayout.Width, FullLayout.Height);
			var CurOrientation = GetCurrentOrientation();
			// A width change that keeps the same orientation returns here and keeps the old
			// bounds.
			if (OrientationSizedFor == CurOrientation) { return; }
			AbsoluteLayout.SetLayoutBounds(LblResult, new Rectangle(10, 5, FullLayout.Width - 20, 50));
			AbsoluteLayout.SetLayoutBounds(LblDeviceId, new Rectangle(10, 25, FullLayout.Width - 20, 50));
			int itemHt = 40, deltaX = 200, y = ButtonStartYPos, iCount = 0;
			// Example: a width of 650 gives 650 / 200 = 3 buttons per row. A width under 200 gives
			// 0, so the check below wraps on every pass and each button gets its own row, starting
			// at y 100 instead of 60.
			int maxInRow = (int)(FullLayout.Width / deltaX);
			for (int i = 0; i < TestButtons.Count; i++) {
				// Wraps to a new row after maxInRow buttons. With 3 per row, buttons 0 to 2 sit at
				// x 0, 200 and 400 with y 60, and button 3 starts the next row at y 100.
				if (iCount >= maxInRow) { iCount = 0; y += itemHt; }
				AbsoluteLayout.SetLayoutBounds(TestButtons[i], new Rectangle(iCount * deltaX, y, deltaX, itemHt));
				iCount++;
			}
			OrientationSizedFor = CurOrientation;
		}

		void SetupRightMenu() {
			List<SelectableItem> itms = new List<SelectableItem>();
			itms.Add(new SelectableItem { Title = "Menu 1 Setting", Id="M1",SelPos = 0, Selected = false });
			itms.Add(new SelectableItem { Title = "Menu 2 Setting", Id="M2", SelPos = 1, Selected = false });
			itms.Add(new SelectableItem { Title = "Menu 3 Setting", Id="M3", SelPos = 2, Selected = false });
			// The ids M1 to M3 are the keys that SetRightMenuTitle and MenuSelected use to find
			// each entry.
			InitializeRightMenu(itms, 200);
			ShowMenuSettings();
		}

		void ShowMenuSettings() {
			// The title names the action a press would take, so option 1 starts as "Set option 1
			// On" and option 2 as "Set option 2 Off".
			SetRightMenuTitle("M1", "Set option 1 " + (bMenu1Val ? "Off" : "On"));
			SetRightMenuTitle("M2", "Set option 2 " + (bMenu2Val ? "Off" : "On"));
			SetRightMenuTitle("M3", "Option pressed: " + iPressedCount.ToString() + " times.");
			BtnOKToLeavePage.Text = bOkToExit ? "OK to Exit Page" : "Cannot Exit Page";
			BtnShowActivity.Text = bShowingActity ? "Stop Activity" : "Show Activity";
		}

		/// <summary>
		/// The order in which buttons are added is their order in the grid. Two of them are also
		/// kept in fields so that ShowMenuSettings can rewrite their text.
		/// </summary>
		void SetupTestButtons() {
			TestButtons.Add(new Button {
				Text = "Write Path to Console",
				Command = new Command(() => {
					Console.WriteLine("\n\n" + ad.PathRoot + "\n");
				})
			});
			TestButtons.Add(new Button {
				Text = "Divide by Zero",
				Command = new Command(() => { // crash the program
					var d = 10;
					var n = 3;
					n -= 3;
					// n is 0 at this point, so this integer division throws DivideByZeroException
					// inside the command.
					var result = d / n;
				})
			});
			TestButtons.Add(new Button {
				Text = "Developer Mode Options",
				Command = new Command(() => {
					DeveloperOptionsPopup();
				})
			});
			TestButtons.Add(new Button {
				Text = "Stop Developer Mode",
				Command = new Command(() => {
					// Developer mode is ended in memory, stored as "N" so the change persists, and
					// the developer page is removed from the left menu.
					ad.DeveloperMode = false;
					ad.PerusalInfo.SetDataBaseSetting("DeveloperMode", "N");
					ad.LeftMenu.RemoveDeveloperPage();
					DisplayAlert("Info", "Developer mode ended", "OK");
				})
			});
			TestButtons.Add(new Button {
				Text = "Change Service URL",
				Command = new Command(() => {
					ChangeWebService();
				})
			});
			TestButtons.Add(new Button {
				Text = "Clear Persistant Device ID",
				Command = new Command(() => {
					ad.RemoveDeviceId();
					// Resets the label directly instead of calling ShowDeviceId.
					LblDeviceId.Text = "Device Id: N/A";
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt Single Line",
				Command = new Command(() => {
					PromptSingleLine();
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt Text Area",
				Command = new Command(() => {
					PromptTextArea();
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt Selection List",
				Command = new Command(() => {
					PromptListSelection(false);
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt Multi Selection List",
				Command = new Command(() => {
					PromptListSelection(true);
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt Line & Validate",
				Command = new Command(() => {
					PromptSingleLine(true);
				})
			});
			TestButtons.Add(new Button {
				Text = "Prompt numeric",
				Command = new Command(() => {
					PromptSingleLineNumeric(true);
				})
			});
			TestButtons.Add(new Button {
				Text = "Change Right Menu Option",
				Command = new Command(() => {
					ChangeRightMenuOption();
				})
			});
			TestButtons.Add(new Button {
				Text = "User Defined Popup",
				Command = new Command(() => {
					UserDefinedPopup();
				})
			});
			TestButtons.Add(new Button {
				Text = "Setup Bottom Buttons",
				Command = new Command(() => {
					DisplayAlert("Bottom Buttons", "See implementation of 'User Defined Popup'", "OK");
				})
			});
			TestButtons.Add(new Button {
				Text = "Show Tip",
				Command = new Command(() => {
					SetupPageTips("AboutUs.html");
				})
			});
			// Kept in a field because ShowMenuSettings replaces this initial text during
			// construction and after each toggle.
			BtnOKToLeavePage = new Button {
				Text = "OK To Leave Page",
				Command = new Command(() => {
					bOkToExit = !bOkToExit;
					ShowMenuSettings();
				})
			};
			TestButtons.Add(BtnOKToLeavePage);
			TestButtons.Add(new Button {
				Text = "Show Right Menu",
				Command = new Command(() => {
					ShowRightMenu(true);
				})
			});
			TestButtons.Add(new Button {
				Text = "Close Generic Popup",
				Command = new Command(() => {
					DisplayAlert("Close Generic", "See 'Cancel' and 'OK' implementation in Generic Popup", "OK");
				})
			});
			TestButtons.Add(new Button {
				Text = "Show HTML",
				Command = new Command(() => {
					ShowHTML("AboutUs.html");
				})
			});
			TestButtons.Add(new Button {
				Text = "Send PDF",
				Command = new Command(() => {
					NotImplemented();
				})
			});
			BtnShowActivity = new Button {
				Text = "Show Activity",
				Command = new Command(() => {
					// The flag is flipped first, so ShowActivity receives the new state and the
					// button text then shows the opposite action.
					bShowingActity = !bShowingActity;
					ShowActivity(bShowingActity);
					ShowMenuSettings();
				})
			};
			TestButtons.Add(BtnShowActivity);
			// finally, add to layout
			for (int i = 0; i < TestButtons.Count; i++) { FullLayout.Children.Add(TestButtons[i]); }
		}

		void NotImplemented() {
			DisplayAlert("To Do", "Not Implemented", "OK");
		}

		List<SelectableItem> SelItems;
		void PromptListSelection(bool multiSelect) {
			// Kept in a field so that PopupIsComplete can read the Selected flags after the
			// multi-select popup closes. In multi mode, items 0, 2, 4, 6 and 8 start out selected.
			SelItems = new List<SelectableItem>();
			SelectableItem itm;
			for (int i = 0; i < 10; i++) {
				itm = new SelectableItem { Title = "Item " + i.ToString(), Id = i.ToString(), SelPos = i };
				if (multiSelect && i % 2 == 0) { itm.Selected = true; }
				SelItems.Add(itm);
			}
			// The id passed here selects the matching case in PopupIsComplete when the popup
			// closes.
			SelectFromList(multiSelect ? "MULTI_SEL" : "SINGLE_SEL", "   Select Item", SelItems, multiSelect);
		}

		void PromptSingleLineNumeric(bool v) {
			// The id "EnterNumber" routes the result to PopupIsComplete. No validator is passed,
			// and 'N' is the type code handed to PromptForText.
			PromptForText("EnterNumber", "123", "Enter Number", 1,83, null, 'N');
		}

		void DeveloperOptionsPopup() {
			RelativeLayout developerUI = BuildDeveloperPopup();
 			// Its OK and Cancel buttons close the popup themselves, and the id has no case in
 			// PopupIsComplete.
 			MakeGenericPopup("DEVELOPER_POPUP", developerUI, 270, 300, 30);
		}

		RelativeLayout BuildDeveloperPopup() {
			RelativeLayout bg = new RelativeLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgb(240, 240, 240)
			};
			// The controls are held in fields so SaveDeveloperSettings can read their values after
			// OK is pressed. Each one is filled from the current DeveloperBuildOptions.
			DevEditDPI = new Entry { Text = ad.DeveloperBuildOptions.ImageDPI.ToString() , WidthRequest = 100 };
			DevEncryptScript = new Switch { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
			DevEncryptScript.IsToggled = ad.DeveloperBuildOptions.IsImageFileEncrypted;
			DevEncryptSettings = new Switch { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
			DevEncryptSettings.IsToggled = ad.DeveloperBuildOptions.AreSettingsEncrypted;
			DevImageType = new Picker { Title = "Color" , VerticalOptions = LayoutOptions.CenterAndExpand  };
			DevImageType.Items.Add("PNG");
			DevImageType.Items.Add("TIFF");
			DevImageType.Items.Add("RAW");
			// An ImageType other than these three leaves the picker with no selection, and the
			// switch in SaveDeveloperSettings then keeps the stored value unchanged.
			switch (ad.DeveloperBuildOptions.ImageType) {
				case "PNG": DevImageType.SelectedIndex = 0; break;
				case "TIFF": DevImageType.SelectedIndex = 1; break;
				case "RAW": DevImageType.SelectedIndex = 2; break;
			}
			Label lbl = new Label { Text = "Current Script Delete Actions" };
			lbl.TextColor = Color.Blue;
			// Fixed positions put labels in a column at x 5 and their controls at x 100 or 150,
			// with rows 40 units apart.
			bg.Children.Add(new Label { Text = "DPI" }, Constraint.Constant(5), Constraint.Constant(15));
			bg.Children.Add(new Label { Text = "Image Type" }, Constraint.Constant(5), Constraint.Constant(55));
			bg.Children.Add(new Label { Text = "Encrypt Script" }, Constraint.Constant(5), Constraint.Constant(95));
			bg.Children.Add(new Label { Text = "Encrypt Settings" }, Constraint.Constant(5), Constraint.Constant(135));
			bg.Children.Add(lbl, Constraint.Constant(25), Constraint.Constant(180));
			bg.Children.Add(DevEditDPI, Constraint.Constant(100), Constraint.Constant(10));
			bg.Children.Add(DevImageType, Constraint.Constant(100), Constraint.Constant(50));
			bg.Children.Add(DevEncryptScript, Constraint.Constant(150), Constraint.Constant(90));
			bg.Children.Add(DevEncryptSettings, Constraint.Constant(150), Constraint.Constant(130) );
			// bottom buttons
			var btnDelImages = new Button {
				Text = "Images",
				Command = new Command(() => {
					// Each delete button asks for confirmation in ConfirmDelete and leaves the
					// popup open.
					ConfirmDelete("Images");
				})
			};
			var btnDelFolder = new Button {
				Text = "Folder",
				Command = new Command(() => {
					ConfirmDelete("Folder");
				})
			};
			var btnDelScript = new Button {
				Text = "Script",
				Command = new Command(() => {
					ConfirmDelete("Script");
				})
			};
			bg.Children.Add(btnDelImages, Constraint.Constant(20),  Constraint.Constant(200));
			bg.Children.Add(btnDelFolder, Constraint.Constant(110), Constraint.Constant(200));
			bg.Children.Add(btnDelScript, Constraint.Constant(200), Constraint.Constant(200));

			var btnCancel = new Button {
				Text = "Cancel",
				Command = new Command(() => {
					CloseGenericPopup(false);
				})
			};
			var btnOK = new Button {
				Text = "OK",
				Command = new Command(() => {
					// The popup is closed before saving. The control fields still hold the entered
					// values, so SaveDeveloperSettings can read them afterwards.
					CloseGenericPopup(false);
					SaveDeveloperSettings();
				})
			};
			SetupBottomButtons(bg, 180, btnOK, btnCancel);
			return bg;
		}

		void SaveDeveloperSettings() {
			ShowResult("OK Pressed from DEVELOPER popup");
			int dpi;
			// Text that does not parse, such as "abc", keeps the previous DPI.
			if (Int32.TryParse(DevEditDPI.Text, out dpi)) { ad.DeveloperBuildOptions.ImageDPI = dpi; }
			ad.DeveloperBuildOptions.IsImageFileEncrypted = DevEncryptScript.IsToggled;
			ad.DeveloperBuildOptions.AreSettingsEncrypted = DevEncryptSettings.IsToggled;
			switch (DevImageType.SelectedIndex) {
				case 0: ad.DeveloperBuildOptions.ImageType = "PNG"; break;
				case 1: ad.DeveloperBuildOptions.ImageType = "TIFF"; break;
				case 2: ad.DeveloperBuildOptions.ImageType = "RAW"; break;
			}
			// The whole options object is stored as JSON under "DeveloperSettings", so every field
			// is saved together.
			string devOptions = JsonConvert.SerializeObject(ad.DeveloperBuildOptions );
			ad.PerusalInfo.SetDataBaseSetting("DeveloperSettings", devOptions, true);
		}

		/// <summary>
		/// async void, so callers are not made to wait on the confirmation. "Images" and "Folder"
		/// pass their own names to RemoveScriptData, while "Script" maps to "All". Any other value,
		/// or a cancelled prompt, deletes nothing.
		/// </summary>
		async void ConfirmDelete(string delType) {
			// NB: does not close popup
			if (await DisplayAlert("Script: " + ad.CurrentScriptName,
									"OK to delete " + delType + "?", "OK", "Cancel")) {
				switch (delType) {
					case "Images": ad.RemoveScriptData (ad.CurrentScriptCode, "Images"); break;
					case "Folder": ad.RemoveScriptData(ad.CurrentScriptCode, "Folder"); break;
					case "Script": ad.RemoveScriptData(ad.CurrentScriptCode, "All"); break;
				}
			}
		}

		void UserDefinedPopup() {
			BuildUserPopup();
			MakeGenericPopup("SAMPLE_USER_POPUP", UserPopup, 170, 160, 12);
		}

		void BuildUserPopup() {
			// A new layout and entry are built each time the popup opens, so text typed on an
			// earlier opening is not kept.
			UserPopup = new RelativeLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Yellow
			};
			EditName = new Entry();
			// The entry leaves a margin of 15 on each side, which makes its width the parent width
			// minus 30.
			UserPopup.Children.Add(EditName,
				Constraint.Constant(15),
				Constraint.Constant(10),
				Constraint.RelativeToParent((parent) => {
					return parent.Width - 30;
				}),
				Constraint.Constant(30)
			);
			var btnCancel = new Button {
				Text = "Cancel",
				Command = new Command(() => {
					CloseGenericPopup(false);
				})
			};
			var btnClear = new Button {
				Text = "Clear",
				Command = new Command(() => {
					EditName.Text = "";
				})
			};
			var btnOK = new Button {
				Text = "OK",
				Command = new Command(() => {
					CloseGenericPopup(false);
					// Reads EditName after the close call and shows the text directly on the
					// result label.
					ShowResult("OK Pressed from Popup: " + EditName.Text);
				})
			};
			SetupBottomButtons(UserPopup, 180, btnOK, btnClear, btnCancel);
		}

		void PromptTextArea() {
			PromptForText("EnterMultiLine", "Some info", "Enter Lines", 4,  133, null, 'T');
		}

		/// <summary>
		/// Used as the validator for the validated prompt. It returns false for empty or
		/// whitespace-only input, so "   " trims to "" and raises the alert.
		/// </summary>
		bool RequireValue(string s) {
			bool bOK = true;
			if (s.Trim() == "") {
				DisplayAlert("Edit", "Value must be entered", "OK");
				bOK = false;
			}
			return bOK;
		}

		void ChangeWebService() {
			// The current base URL is the initial text, so pressing OK without editing sets the
			// same URL again.
			string sCurrentUrl = WebAccess.Instance.CurrentBaseURL();
			PromptForText("SVC_URL", sCurrentUrl, "Enter service URL", 1,333, null, 'T');
		}

		void PromptSingleLine(bool validate = false) {
			if (validate) {
				PromptForText("EnterLine", "Default Line", // id, initial text
								"Enter 1 validated Line", 1,133, // prompt, numlines
								new FunctionOneStringParameter(RequireValue),
								'T'); // Text = default
			}
			else {
				PromptForText("EnterLine", "Default Line", "Enter 1 Line", 1,133, null, 'T');
			}
		}

		/// <summary>
		/// Returning false keeps the user on the page and shows why.
		/// </summary>
		public override bool OkToLeavePage() {
			Console.WriteLine("Demo Page OkToLeavePage?");
			if (!bOkToExit) { DisplayAlert("Exit Check", "Cannot leave page", "OK"); }
			return bOkToExit;
		}

		public override void PopupIsComplete() {
			// intercept (local) popup responses
			Console.WriteLine("\nPopupComplete CloseType:{0} ID:{1} Text:{2}", PopupCloseType, PopupId, PopupSelText);
			// Any close type other than OK counts as a cancel, and no popup-specific handling runs.
			if (PopupCloseType != PopupClose.OK) { ShowResult("Cancel Pressed"); return; }
			// PopupId selects the handling. Ids without a case here, such as DEVELOPER_POPUP, fall
			// through and do nothing.
			switch (PopupId) {
				case "SVC_URL":
					ShowResult("New URL: " + PopupSelText);
					// The label shows the text as entered, but the trimmed text is what gets
					// applied and stored.
					SetNewServiceUrl(PopupSelText.Trim());
					break;
				case "EnterLine":
					ShowResult("Entered Line: " + PopupSelText);
					break;
				case "EnterMultiLine":
					ShowResult("Entered Lines: " + PopupSelText);
					break;
				case "EnterNumber":
					ShowResult("Entered Number: " + PopupSelText);
					break;
				case "SINGLE_SEL":
					ShowResult("Single Select: " + PopupSelText);
					break;
				case "SAMPLE_USER_POPUP":
					ShowResult("User Popup: [" + PopupSelText + "]");
					break;
				case "MULTI_SEL":  
					// Builds a comma-separated list of the selected titles from the same list
					// passed to SelectFromList. For example, items 0 and 2 selected give "Item 0,
					// Item 2", and no selection gives an empty string.
					string sResult = "";
					for (int i = 0; i < SelItems.Count; i++) {
						if (SelItems[i].Selected ) {
							if (sResult != "") { sResult += ", "; }
							sResult += SelItems[i].Title;
						}
					}
					ShowResult("Multi Select: " + sResult);
					break;
			}
		}

		void SetNewServiceUrl(string newUrl) {
			// Applies the new URL right away and stores it under "AlternateServiceUrl" so it
			// persists.
			WebAccess.Instance.ChangeBaseURL(newUrl);
			ad.PerusalInfo.SetDataBaseSetting("AlternateServiceUrl", newUrl);
		}

		void ChangeRightMenuOption() {
			// The count appears in the M3 menu title once ShowMenuSettings runs.
			iPressedCount++;
			ShowMenuSettings();
			ShowResult("Check Right menu 3 option. " + iPressedCount.ToString() );
		}

		/// <summary>
		/// The base handler runs first. M1 and M2 flip their flags and refresh the titles, while M3
		/// only shows an alert.
		/// </summary>
		public async override void MenuSelected(int pos, string id) {
			base.MenuSelected(pos, id);
			Console.WriteLine(String.Format("View Menu Pos:{0} ID:{1}", pos, id));
			switch (id) {
				case "M1":
					bMenu1Val = !bMenu1Val;
					ShowMenuSettings();
					break;
				case "M2":
					bMenu2Val = !bMenu2Val;
					ShowMenuSettings();
					break;
				case "M3":
					await DisplayAlert("Menu", "Menu Option 3 selected", "OK");
					break;
			}
		}

		#region DeveloperPopupUI

		Entry DevEditDPI;
		Switch DevEncryptScript;
		Switch DevEncryptSettings;
		Picker DevImageType;
		#endregion

		#region the user popup
		/// <summary>
		/// ShowMenuSettings writes to both buttons, so they must be assigned before it is first
		/// called.
		/// </summary>
		Button BtnOKToLeavePage, BtnShowActivity;
		RelativeLayout UserPopup;
		
		Entry EditName;
		#endregion
	}
}
