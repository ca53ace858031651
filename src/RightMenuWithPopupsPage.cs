using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace priroVan
{
	public class RightMenuWithPopupsPage : ContentPage
	{
		//Major features of this page
		//1) contains a right menu ListView that is normally crunched off to the right to show the page and can slide selectable items
		//   such as Notebooks and Topics from the right
		//2) contains popups that display in the middle of the page to get settings for different parts of the page
		//   - can create popups with a list view, an entry or an editor depending on the need


		AppData Ad = AppData.Instance;
		RelativeLayout MainPanel;
		public string WindowSizedForOrientation = "";

		ListView rightMenu = null; 
		Xamarin.Forms.Layout detailArea = null;
		Button CloseMenuButton;
		List<Frame> popupFrameList; 
		public Entry PopupEntryView = null;
		Editor PopupEditorView = null;

	
		double ScreenWidth;
		double RightMenuWidth;

		public double CurrentPageWidth;
		public double CurrentPageHeight; 

		public string PopupId;
		public string PopupSelId;
		public string PopupSelText;
		public int PopupSelRow;
		public int PopupCloseType;
		bool PopupIsMultiSelect;
		bool PopupIsModal;

		bool Debugging = false;

		int BorderMainPanel = 0;
		int BorderHideButton = 0;
		int BorderRightMenu = 0;
		int BorderPopup = 1;

		string TipsHtmlFile = "";
		Label TestingLabel;
		FunctionOneStringParameter ValidateStringEntry = null;
		public FunctionWithNoParameters RightMenuPressedAction = null;
		ActivityIndicator ActIndicator = null; 

		public void SetupPageTips(string tipsFile)
		{
			//set the html file to be displayed
			TipsHtmlFile = tipsFile;

			//add the button for the page
			ToolbarItem item1 = new ToolbarItem("Tips",  null,
		       () => { ShowTip();}, ToolbarItemOrder.Default);
			ToolbarItems.Add(item1);		
		} /* SetupPageTips */

		void ShowTip()
		{
			Console.WriteLine("Show Tips");
			ShowHTML(TipsHtmlFile);
		}


		public virtual bool OkToLeavePage()
		{
			//allow different tests to determine is the application is in a position to leave the page
			Console.WriteLine("OkToLeavePage?");
			return true;
		} /* OkToLeavePage */


		public void InitializeRightMenu(List<SelectableItem> items, int menuWidth)
		{
			//called from main window to populate the right menu. Subsequent calls populate the menu with new items
			if (rightMenu != null)
			{
				//right menu has already been created. Repopulate it
				rightMenu.ItemsSource = items;
			}
			else
			{
				//on the first call this code runs
				RightMenuWidth = menuWidth;
				rightMenu = new ListView
				{
					RowHeight = 35,
					ItemsSource = items,
					BackgroundColor = AppData.ColorMenuBackground
				};

				rightMenu.ItemTemplate = new DataTemplate(typeof(MenuSelectTextCell)); 

				rightMenu.ItemSelected += (sender, e) =>
				{
					SelectableItem sel = e.SelectedItem as SelectableItem;
					if (sel == null)
					{
						return;
					}
					MenuSelected(sel.SelPos, sel.Id);
				};

				rightMenu.IsVisible = false;

				//set up the panel holding the menu
				MainPanel.Children.Add(rightMenu,
								  Constraint.RelativeToParent((parent) =>
								  {
									  return parent.Width - menuWidth - BorderRightMenu;
								  }),
								  Constraint.Constant(BorderRightMenu),
								  Constraint.RelativeToParent((parent) =>
								  {
									  return menuWidth;
								  }),
								  Constraint.RelativeToParent((parent) =>
				   {
					   return parent.Height - BorderRightMenu * 2;
				   })
				);

				//create the left/right slide toolbar button
				ToolbarItem item1 = new ToolbarItem
				{
					Text = "Right",
					Icon = "slideoutRight.png",
					Command = new Command(() =>
					{
						Console.WriteLine("right Menu");
						ShowRightMenu(!rightMenu.IsVisible);
						return;
					})
				};

				ToolbarItems.Add(item1);
			}
		} /* InitializeRightMenu */



		public void SetRightMenuTitle(string id, string title)
		{
			// This assumes InitializeRightMenu has run and that ItemsSource is a
			// List<SelectableItem>. An unknown id changes nothing.
			List<SelectableItem> items = (List<SelectableItem>)rightMenu.ItemsSource; 
			int pos = -1;

			//find the item with the key
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Id == id)
				{
					pos = i;
					break;
				}
			}

			if (pos >= 0 && pos < items.Count)
			{
				items[pos].Title = title;

				//reload the list with the new information
				rightMenu.ItemsSource = null;
				rightMenu.ItemsSource = items;
			}
		} /* SetRightMenuTitle */


		public virtual void MenuSelected(int pos, string id)
		{
			//generic code to test the selected position. The navigation between pages should be done here
			ShowRightMenu(false);
			return;
		} /* MenuSelected */


		public async void ShowRightMenu(bool showMenu)
		{
			//this function slides the rightMenu element to the left over the top the page
			//when it's time to remove the menu the rightMenu is moved off the screen

			if (RightMenuPressedAction != null)
			{
				RightMenuPressedAction();
			}

			Rectangle newPos = rightMenu.Bounds;

            // The selection results are reset only when opening the menu, so a popup's results
            // survive the menu being closed.
            if (showMenu)
            {
                PopupId = "";
                PopupSelId = "";
                PopupSelText = "";
                PopupSelRow = -1;
			}

			// Opening or closing the menu always closes every popup first, which also fires
			// PopupIsComplete.
			CloseGenericPopup(true);          

			if (showMenu)
			{
				//move item to the right of the window. Then make it visible, Otherwise, when visibility is set the right menu crosses the screen
				newPos.X = ScreenWidth;
				CloseMenuButton.IsVisible = true;
				rightMenu.IsVisible = true;
				rightMenu.Layout(newPos);

				//set the right menu slide-in effect
				newPos.X = ScreenWidth - RightMenuWidth;
				await rightMenu.LayoutTo(newPos, 125, Easing.SinInOut);
			}
			else
			{
				//slide the menu off the right side of the screen, then hide it
				newPos.X = ScreenWidth;
				await rightMenu.LayoutTo(newPos, 125, Easing.SinInOut);

				rightMenu.SelectedItem = null;
				CloseMenuButton.IsVisible = false;
				rightMenu.IsVisible = false;
			}
		} /* ShowRightMenu */

		public string GetCurrentOrientation()
		{
			string result = "";
			var currentPage = Xamarin.Forms.Application.Current.MainPage;
			if (currentPage != null)
			{
				result = (currentPage.Width > currentPage.Height ? "L" : "P");
			}
			return result;
		} /* GetCurrentOrientation */


		public RightMenuWithPopupsPage()
		{
			if (Debugging)
			{
				BorderMainPanel = 15;
				BorderHideButton = 10;
				BorderRightMenu = 5;
				BorderPopup = 5;
			}

			popupFrameList = new List<Frame>();

			//this relative panel is the main panel for the page.
			MainPanel = new RelativeLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = AppData. ColorTextBackground
			};


			//when the main panel changes we need to adjust the size of the device independent graphics
			if (Ad.ResMinBothDevInd <= 0)
				MainPanel.SizeChanged += OnPageSizeChanged;

			// The close button spans the whole page behind the menu and popups and is nearly
			// transparent. A tap outside them reaches it and closes the menu or the top popup.
			CloseMenuButton = new Button{Text = " "};
			CloseMenuButton.BackgroundColor = Color.Blue;
			CloseMenuButton.Opacity = .1;

			CloseMenuButton.Clicked += (sender, e) =>
			{
				Console.WriteLine("CloseMenuButtonPressed");
                // A modal popup cannot be dismissed by tapping the background. Only its own
                // buttons close it.
                if (PopupIsModal)
					return;
				if (rightMenu != null)
					if (rightMenu.IsVisible)
						ShowRightMenu(false);
				CloseGenericPopup();
			};
			CloseMenuButton.IsVisible = false;



			//the label is for testing so the display shows a label
			TestingLabel = new Label {Text="\nIn the Default RightMenuWithPopupsPage constructor ", HorizontalOptions = LayoutOptions.CenterAndExpand}; 

			//add the testing label. It is replaced when the detail area is set.
			MainPanel.Children.Add(TestingLabel,
									Constraint.Constant(10),
									Constraint.Constant(0),
									Constraint.RelativeToParent((parent) =>
								  {
									  return parent.Width - 20;
								  }),

								   Constraint.RelativeToParent((parent) =>
							    {
									return parent.Height - 15;
							    })
						          );

			//finally set the page mainPanel as the content for this page
			Content = MainPanel;
		} /* RightMenuWithPopupsPage */


		void OnPageSizeChanged(object sender, EventArgs args)
		{
			//this code is called when the screen is rotated or when the page is first displayed
			Layout box = (Layout)sender;

			//set the screen independent parameters for the current resolution
			if (Ad.ResMinBothDevInd <= 0)
				Ad.SetDeviceIndependentResolution((int)box.Width, (int)box.Height);

			CurrentPageWidth = box.Width;
			CurrentPageHeight = box.Height;

			TestingLabel.Text = string.Format("Screen size:{0} × {1}", Width, Height);
		} /* OnPageSizeChanged */


		public Layout DetailArea
		{
			get { return detailArea;}

			set {
				//this is the main content area of the display.

				detailArea = value;

				// Setting the detail area clears every child of MainPanel, including any popups. The
				// right menu and the spinner, once made, are added back on top with their constraints.
				while (MainPanel.Children.Count > 0)
				   MainPanel.Children.RemoveAt(0);

				MainPanel.Children.Add(detailArea,
										 Constraint.Constant(BorderMainPanel),
										 Constraint.Constant(BorderMainPanel),
									 Constraint.RelativeToParent((parent) =>
									 {
										 // ScreenWidth is only captured inside this layout
										 // constraint. ShowRightMenu relies on the detail area
										 // having been laid out at least once.
										 ScreenWidth = parent.Width;			//get the width of the display so the right menu can move that position
											return parent.Width - BorderMainPanel*2;
									 }),

									  Constraint.RelativeToParent((parent) =>
									 {
											return parent.Height - BorderMainPanel*2;
									 })
								  );
				//the close button covers the display behind a menu or popup

				MainPanel.Children.Add(CloseMenuButton,
										  Constraint.Constant(BorderHideButton),
										  Constraint.Constant(BorderHideButton),
										  Constraint.RelativeToParent((parent) =>
					   {
						   return parent.Width-BorderHideButton*2;
					   }),

					   Constraint.RelativeToParent((parent) =>
					   {
						   return parent.Height - BorderHideButton*2;
					   })
				  );
				if (rightMenu != null)
					((ICollection<View>)MainPanel.Children).Add(rightMenu);
				if (ActIndicator != null)
					((ICollection<View>)MainPanel.Children).Add(ActIndicator);
			}
		} /* DetailArea */

		public void CloseGenericPopup(bool closeAllPopups=false)
		{
			int minPopup, maxPopup;
			maxPopup = popupFrameList.Count-1;

			minPopup = closeAllPopups ? 0 : maxPopup;

			if (popupFrameList.Count > 0)
			{
				// The loop walks backwards so RemoveAt never shifts an index still to be visited.
				// With an empty list, maxPopup is -1 and the Count check skips the loop.
				for (int nP = maxPopup; nP >= minPopup; --nP)
				{
					MainPanel.Children.Remove(popupFrameList[nP]);
					popupFrameList.RemoveAt(nP);
				}

			}

			if (PopupCloseType == PopupClose.Undefined)
				PopupCloseType = PopupClose.Cancel;

			// PopupIsComplete runs on every close, including the close-all from ShowRightMenu,
			// even when no popup was open. Overrides should check PopupCloseType and PopupId.
			PopupIsComplete();

			//if no popups are left then remove the close button from the display
			if (popupFrameList.Count==0)
			{
				PopupEntryView = null;
				PopupEditorView = null;
				CloseMenuButton.IsVisible = false;
			}

			// Closing any popup clears the modal flag, even if modal popups are still stacked
			// below it.
			PopupIsModal = false;
		} /* CloseGenericPopup */


		public int PopupWindowCount()
		{
			//count the number of frames that are in the array.
			return popupFrameList.Count;
		} /* PopupWindowCount */


		public void ShowPDF(string htmlFile, string mailSubject)
		{
			Console.WriteLine("Show HTML: " + htmlFile);

			return;
		} /* ShowPDF */


		void SendPDF(string pdfFile, string subject)
		{
			return;
		} /* SendPDF */


		public void ShowHTML(string htmlFile)
		{
			DisplayAlert("Not ready", "ShowHTML not implemented", "OK");
			return;
		} /* ShowHTML */


		int GetMaxPopupWidth(double width, double height)
		{
			return 1000;
		}  /* GetMaxPopupWidth */


		int GetMaxPopupHeight(double width, double height)
		{
			return 1000;
		} /* GetMaxPopupHeight */


		public void MakeGenericPopup(string popupID, View vw, int width, int height, int yPos = 0, bool isModal=false)
		{
			PopupIsModal = isModal;
			// The frame is built and added on the main thread later, so popupFrameList.Count and
			// PopupId only change after this call returns. PopupIsModal is set straight away, so
			// the close button is blocked at once.
			Device.BeginInvokeOnMainThread(() =>
			{
                // Undefined marks a popup that is still open. CloseGenericPopup turns an unchanged
                // Undefined into Cancel, so closing without OK counts as a cancel.
                PopupCloseType = PopupClose.Undefined;
                PopupId = popupID;

				Console.WriteLine("start of  MakeGenericPopup");
	
				// Create an inner frame that has a border.
				Frame frame = new Frame
				{
					OutlineColor = Color.FromRgb(100, 100, 100),
					Padding = new Thickness(BorderPopup, BorderPopup, BorderPopup, BorderPopup),
          HasShadow = true					
				};

				// The list order is the stacking order. CloseGenericPopup removes from the end, so
				// the newest popup closes first.
				popupFrameList.Add(frame);  //save to list to remove at the end
				frame.Content = vw;

				//set the options when the width and height are 0
				if (width == 0 && height == 0)
				{
					MainPanel.Children.Add(frame,
  					Constraint.RelativeToParent((parent) =>
					   {
						    int maxWidth = GetMaxPopupWidth(parent.Width, parent.Height);
						    width = (int)(parent.Width - 40);
						    if (width > maxWidth)
							    width = maxWidth;
						    return ((parent.Width - width) / 2);
					   }),
					Constraint.Constant(yPos),
                    Constraint.RelativeToParent((parent) =>
					{
						int maxWidth = GetMaxPopupWidth(parent.Width, parent.Height);
						width = (int)(parent.Width - 40);
						if (width > maxWidth)
							width = maxWidth;
						return width;
					}),
					Constraint.RelativeToParent((parent) =>
				   {
                    int maxHeight = GetMaxPopupHeight(parent.Width, parent.Height);
						height = (int)(parent.Height - 20 - yPos);

						if (height > maxHeight)
							height = maxHeight;
						return height;
						}));
				}
				else
				{
                    MainPanel.Children.Add(frame,
                    Constraint.RelativeToParent((parent) =>
                   {
                        return ((parent.Width - width) / 2);
                   }),
                   Constraint.RelativeToParent((parent) =>
                   {
                        if (height < 0)
                            return -height;
                        else
                        {
                            // With a positive height and no yPos the popup is centred 50 units
                            // above the middle. For height 140 on an 800-high page, y = (800 -
                            // 240) / 2 = 280.
                            if (yPos <= 0)
                                return (parent.Height - (height + 100)) / 2;
                            else
                                return yPos;
                        }
                    }),
                    Constraint.Constant(width),
                    Constraint.RelativeToParent((parent) =>
                    {
                        if (height < 0)
                            return parent.Height + height * 2;
                        else
                            return height;
                    }));
                }      

				CloseMenuButton.IsVisible = true;

				MainPanel.ForceLayout();

			});

		} /* MakeGenericPopup */


		public virtual void PopupIsComplete()
		{
			//this should be overridden
			Console.WriteLine("Base Popup Complete");
		} /* PopupIsComplete */


		void SingleSelectItemChosen(SelectableItem sel)
		{
			//a single item on the popup was chosen. 
			PopupSelId = sel.Id;
			PopupSelText = sel.Title;
			PopupSelRow = sel.SelPos;
			PopupCloseType = PopupClose.OK;
			CloseGenericPopup();
		} /* SingleSelectItemChosen */


		void MultiSelectItemChosen(SelectableItem sel)
		{
			sel.Selected = !sel.Selected;
			Console.WriteLine("MultiLine Item Selected");
		} /* MultiSelectItemChosen */


		public void SelectFromList(string popupID, string title, List<SelectableItem> items, bool multiSelect, int widthReq = 200)
		{
			Console.WriteLine("ID: " + popupID + " Title: " + title + " ");

			PopupIsMultiSelect = multiSelect;
			PopupId = popupID;

			RelativeLayout popupPanel = new RelativeLayout
			{
				BackgroundColor = Color.FromRgb(240, 240, 240),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			Label headerTitle = new Label
			{
				Text = title,
				TextColor = Color.FromRgb(60, 60, 60),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				WidthRequest = widthReq
			};

			popupPanel.Children.Add(headerTitle,
									Constraint.Constant(0),
									Constraint.Constant(1),
									Constraint.RelativeToParent((parent) =>
									{
										return parent.Width;
									}),
									Constraint.Constant(30));

			Button okButton, cancelButton;
			okButton = null;
			if (multiSelect)
			{
				okButton = new Button { Text = "OK" };
				okButton.IsEnabled = true;

				okButton.Command = new Command(() =>
				{
					Console.WriteLine("OK Pressed");
					if (PopupEntryView != null)
						PopupSelText = PopupEntryView.Text;
					else if (PopupEditorView != null)
						PopupSelText = PopupEditorView.Text;
					PopupCloseType = PopupClose.OK;

					CloseGenericPopup();
				}
                );
			}

			cancelButton = new Button { Text = "Cancel" };
			cancelButton.IsEnabled = true;
			cancelButton.Command = new Command(() =>
			{
				Console.WriteLine("Cancel Pressed");
				PopupCloseType = PopupClose.Cancel;
				CloseGenericPopup();
			}
			);

			if (multiSelect)
				SetupBottomButtons(popupPanel, 200, okButton, cancelButton);
			else
				SetupBottomButtons(popupPanel, widthReq, cancelButton);

			ListView lv = new ListView
			{
				RowHeight = 40
			};

			lv.ItemTemplate = new DataTemplate(typeof(PopupSelectTextCell));

			lv.ItemSelected += (sender, e) =>
			{
				// Setting SelectedItem to null in ItemTapped raises ItemSelected again with null.
				// That call is ignored here.
				if (e.SelectedItem == null) 
					return;
				SelectableItem item = e.SelectedItem as SelectableItem;
				// Single-select also toggles Selected before closing, so the flag is flipped on
				// the item that was chosen.
				item.Selected = !item.Selected;

				if (!PopupIsMultiSelect)
					SingleSelectItemChosen(item);
			};
			// Clearing the selection after every tap lets the same row be tapped again to toggle
			// it.
			lv.ItemTapped += (sender, e) =>
			{
				((ListView) sender).SelectedItem = null;
			};

			lv.ItemsSource = items;
			popupPanel.Children.Add(lv,
									Constraint.Constant(5),
									Constraint.RelativeToParent((parent) =>
									{
										return headerTitle.Y + headerTitle.Height + 3;
									}),

									Constraint.RelativeToParent((parent) =>
									{
										return parent.Width - 10;
									}),

									Constraint.RelativeToParent((parent) =>
								 {
										return parent.Height - headerTitle.Height - 40 - 10;
								 }));


			// Passing -30 as the height makes the list popup fill the page height less 30 at the
			// top and bottom. See the negative-height case in MakeGenericPopup.
			MakeGenericPopup(popupID, popupPanel, widthReq, -30);

		} /* SelectFromList */


		public void PromptForText(string popupID, string initialValue, string promptText, int numLines, int widthReq, FunctionOneStringParameter validate = null, char keyboardType = 'T')
		{
			ValidateStringEntry = validate;

			// A single line gets 140 units, and each extra line adds 30. For 3 lines that is 140 +
			// 60 = 200.
			int popupHeight = 140;

			if (numLines > 1)
				popupHeight += (numLines - 1) * 30;


			PopupSelText = initialValue;

			RelativeLayout popupPanel = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgb(240, 240, 240)
			};

			Label title = new Label
			{
				Text = promptText,
				TextColor = Color.FromRgb(60,60,60),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				WidthRequest = widthReq
			};

			popupPanel.Children.Add(title,
									Constraint.Constant(0),
									Constraint.Constant(1),
									Constraint.RelativeToParent((parent) =>
									{
										return parent.Width;
									}),
									Constraint.Constant(30));

			Button okButton = new Button { Text = "OK" };
			okButton.IsEnabled = true;
			okButton.Command = new Command(() =>
			{
				string s = "";
				if (numLines == 1 && PopupEntryView != null)
					s = PopupEntryView.Text;
				else if (PopupEditorView != null)
					s = PopupEditorView.Text;


				Console.WriteLine("OK Pressed");
				if (ValidateStringEntry != null )
				{
					
					bool isOk = ValidateStringEntry(s);
					// On a failed validation the popup stays open; the validator must report the
					// error itself.
					if (isOk == false)
						return;
				}

				//if we got this far the user has entered good data
				//The ValidateStringEntry has to show any errors
				PopupSelText = s;
				PopupCloseType = PopupClose.OK;

				CloseGenericPopup();
			}
		);

			Button cancelButton = new Button { Text = "Cancel" };
			cancelButton.IsEnabled = true;
			cancelButton.Command = new Command(() =>
			{
				Console.WriteLine("Cancel Pressed");
				PopupCloseType = PopupClose.Cancel;
				CloseGenericPopup();
			}
			);

			Utils.FormatButton(okButton, Color.White, "");
			Utils.FormatButton(cancelButton, Color.White, "");

			//short delay before the entry gets the focus again
			TimeSpan interval = TimeSpan.FromMilliseconds(100);

			if (numLines == 1)
			{
				Keyboard keys = Keyboard.Text;
				if (keyboardType == 'N')
					keys = Keyboard.Numeric;
				PopupEntryView = new Entry
				{
					Text = initialValue,
					BackgroundColor = Color.White,
					Keyboard = keys,
					TextColor = Color.FromRgb(30,30,30)
				};
				Utils.FormatEntry(PopupEntryView, "");

				// The first Focus call can fail before the entry is on screen, so it is repeated
				// once after the delay.
				bool q = PopupEntryView.Focus();
				Console.WriteLine(q);
				Device.StartTimer(interval, () => // timer runs once after the interval
				{
					Console.WriteLine("timer done");
					PopupEntryView.Focus();
					return false; // return true to repeat counting, false to stop timer
				});

				popupPanel.Children.Add(PopupEntryView,
										Constraint.Constant(5),
									    Constraint.RelativeToParent((parent) =>
									    {
										    return title.Y + title.Height + 3;
									    }),
										Constraint.RelativeToParent((parent) =>
										{
											return parent.Width - 10;
										}),

										Constraint.Constant(40));
			}
			else
			{
				PopupEditorView = new Editor
				{
					BackgroundColor = Color.White,
					FontSize = 20,
					HeightRequest = numLines * 3,
					Keyboard = Keyboard.Default,
					Text = initialValue,
					TextColor = Color.Black,
				};
				
				bool q = PopupEditorView.Focus();
				Console.WriteLine(q);
				popupPanel.Children.Add(PopupEditorView,
										Constraint.Constant(5),
									    Constraint.RelativeToParent((parent) =>
									    {
										    return title.Y + title.Height + 3;
									    }),
										Constraint.RelativeToParent((parent) =>
										{
											return parent.Width - 10;
										}),

										Constraint.Constant(30 * numLines));
			}

			// The minimum is applied after the title was given the original widthReq, so only the
			// buttons and frame use 260.
			if (widthReq < 260)
				widthReq = 260;
			SetupBottomButtons(popupPanel, widthReq, okButton, cancelButton);

			MakeGenericPopup(popupID, popupPanel,
							 widthReq,
							 popupHeight, 30);
		} /* PromptForText */


		public void SetupBottomButtons(RelativeLayout rel, int viewWidth, Button btn1, Button btn2 = null, Button btn3 = null)
		{
			//process the buttons on the page.
			int buttonHeight = 40; //in pixels (each pixel of display is one unit high)
			int numButtons = 3;

			Button[] butt = new Button[] { btn1, btn2, btn3 };

			//see what buttons are available
			for (int i = 0; i < 3; i++)
				if (butt[i] != null)
					numButtons = i + 1;

			if (butt[0] != null)
			{
				rel.Children.Add(butt[0],
								 Constraint.Constant(2),
								 Constraint.RelativeToParent((parent) =>
								 {
									 return parent.Height - buttonHeight;
								 }),
								 Constraint.RelativeToParent((parent) => //each button gets an equal part of the width minus some padding around the button
								 {
									 return parent.Width / numButtons - 4;
								 }),

								 Constraint.Constant(buttonHeight));
			}

			if (butt[1] != null)
				rel.Children.Add(butt[1],
							 Constraint.RelativeToParent((parent) =>
							 {
								 return 2 + parent.Width / numButtons;
							 }),
							 Constraint.RelativeToParent((parent) =>
						 {
							 return parent.Height - buttonHeight;
						 }),

							 Constraint.RelativeToParent((parent) =>
						  {
							  return parent.Width / numButtons - 4;
						  }),


							 Constraint.Constant(buttonHeight));


			if (butt[2] != null)
				rel.Children.Add(butt[2],
							 Constraint.RelativeToParent((parent) =>
							 {
								 return 2 + parent.Width / numButtons * 2;
							 }),
							 Constraint.RelativeToParent((parent) =>
							 {
								 return parent.Height - buttonHeight;
							 }),

							 Constraint.RelativeToParent((parent) =>
							 {
								 return parent.Width / numButtons - 4;
							 }),


							 Constraint.Constant(buttonHeight));

		} /* SetupBottomButtons */


		public void ShowActivity(bool show, double activityScale=8)
		{
			//turns on or off a large spinning circle in the middle of the page to show activity when doing an activity for a long while
			Console.WriteLine("Show   Activity");
			if (show)
			{
				// The indicator is created once with the first scale given. Later scale arguments
				// are ignored.
				if (ActIndicator == null)
				{
					ActIndicator = new ActivityIndicator
					{
						IsVisible = false,
						IsRunning = false,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Scale = activityScale
					};

					//add the activity indicator and put it in the center of the screen
					MainPanel.Children.Add(ActIndicator,
					 Constraint.RelativeToParent((p) => { return p.Width / 2; }),
					 Constraint.RelativeToParent((p) => { return p.Height / 2; }),
					 null,
					 null
                	);
				}
				ActIndicator.IsVisible = true;
				ActIndicator.IsRunning = true;
			}
			else
			{
				if (ActIndicator != null)
				{
					ActIndicator.IsVisible = false;
					ActIndicator.IsRunning = false;
				}
			}
		} /* ShowActivity */
	} /* class RightMenuWithPopupsPage */
} /* namespace priroVan */
