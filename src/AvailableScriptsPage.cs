/*
 * Lists the user's authorized scripts together with sample scripts. Selecting a script either
 * opens it in the PDF view through the left menu or, if its zip is not yet on disk, downloads it
 * first. BuildPageLayout fills the static CommonExpirationDate before any ScriptListCell is
 * created, and each cell reads that value to decide whether it gets its own date column. A
 * download progress popup is built once in the constructor and reused for every download.
 * ActionDownloadManager events are moved onto the main thread before they touch the UI. Each time
 * the page appears, it checks the server connection status.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Appracatappra.ActionComponents.ActionDownloadManager;
using Newtonsoft.Json;
using System.Threading;

namespace priroVan
{
	/// <summary>
	/// A list row showing a download icon, an optional expiration date and the production name of a
	/// ScriptInfo.
	/// </summary>
	public class ScriptListCell : ViewCell
	{

		Label ScriptName;
		Label ExpireDate;
		Image DownloadImage;

		public ScriptListCell()
		{

			ScriptName = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black
			};
			ScriptName.SetBinding(Label.TextProperty, "ProductionName");
			ExpireDate = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				WidthRequest = 96
			};
			ExpireDate.SetBinding(Label.TextProperty, "ExpirationDate");

			DownloadImage = new Image
			{
				WidthRequest = 22,
                HeightRequest = 22,
                Source = ImageSource.FromResource("priroVan.Assets.download.png")
            };
			DownloadImage.HorizontalOptions = LayoutOptions.Start;


			// StackLayout to allow for adding/changing UI elements
			var sl = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(3, 10, 10, 10),
				HorizontalOptions = LayoutOptions.StartAndExpand,
			};

			sl.Children.Add(DownloadImage);
			
			// The per-row date appears only when the scripts have differing expiration dates. When
			// they all share one, that date is shown once above the list instead. The check runs
			// in the constructor, so it uses whatever value CommonExpirationDate held when the
			// cell was created.
			if (AvailableScriptsPage.CommonExpirationDate == "" && AppData.Instance.PerusalInfo.Scripts.Count > 0)
			{
			    sl.Children.Add(ExpireDate);                
            }
            sl.Children.Add(ScriptName);     

            View = sl;
		}
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// List view cells are recycled, so the binding context can become null. In that case
			// the row is left unchanged.
			var si = (ScriptInfo)BindingContext;
			if (si == null)
				return;

			// Fade This Cell If The File Is Already Downloaded
			bool downloaded = (si.IsDownloaded == "Y" || si.IsSample == "Y");
			// Example: IsDownloaded "Y" gives opacity 0.01, so the icon is nearly invisible but
			// the labels stay in the same place; any other value gives 0.9.
			DownloadImage.Opacity = (downloaded) ? 0.01 : 0.9; // if downloaded image should still be there, but transparent to preserve Label placement

			ScriptName.Text = si.ProductionName;

			// Format The Expiration Date
			ExpireDate.Text = Utils.FormatDate(si.ExpirationDate, "d");

		}
	}

	public class AvailableScriptsPage : RightMenuWithPopupsPage
	{
		ListView ScriptList;
        Label actionLabel;
        Label nameLabel;
        ProgressBar progressBar;
        Label progressLabel;
        Button cancelButton;
        EventHandler cancelHandler;

        RelativeLayout UserPopup;

        /// <summary>
        /// Replaced on each download; the cancel handler and event lambdas refer to this field.
        /// </summary>
        ActionDownloadManager _downloadManager;

        private AppData ad = AppData.Instance;

		public AvailableScriptsPage()
		{

			Title = "Available Scripts";

			BuildPageLayout();

            BuildUserPopup();

        }

		private void BuildPageLayout()
		{

			// Contain Everything In A StackLayout
			StackLayout card = new StackLayout
			{
				Padding = 4,
				Spacing = 4,
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				BackgroundColor = Color.White
			};

			// With no authorized scripts and no samples, the page shows a prompt and a button that
			// runs the left menu's "mnuRefresh" entry instead of a list.
			if (ad.PerusalInfo.Scripts.Count + ad.SampleScripts.Count == 0)
			{
				Label noScriptLabel = new Label
				{
					Text = "No scripts are available to view. Please select the 'Get Authorized Scripts' button below to get access to your authorized scripts. ",
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(20, 20)
				};
				Button refreshButton = new Button
				{
					Text = "Get Authorized Scripts",
					BackgroundColor = Color.FromHex("#8BC34A"),
					TextColor = Color.White,
					Command = new Command(() =>
					{
						ad.LeftMenu.Selected("mnuRefresh");
					})
				};
				card.Children.Add(noScriptLabel);
				card.Children.Add(refreshButton);

			}
			else
			{


				// Build Script List
				ScriptList = new ListView
				{
					RowHeight = 40
				};
				ScriptList.ItemTemplate = new DataTemplate(typeof(ScriptListCell));

				ScriptList.ItemSelected += (sender, e) =>
				{
					if (e.SelectedItem == null)
						return; //ItemSelected is called on deselection, which results in SelectedItem being set to null

					ScriptSelected(e.SelectedItem as ScriptInfo);

				};

				// First, let's look through the users scripts.
				// Combine scripts and samples into one list to put into the list view, but only display authorized scripts and ALL samples
				List<ScriptInfo> catScripts = new List<ScriptInfo>();
				// Authorized scripts come first, so CheckExistanceOfScripts and
				// CheckExpirationDates, which walk only PerusalInfo.Scripts, cover the head of
				// this list.
				catScripts.AddRange(ad.PerusalInfo.Scripts);
				if (ad.ShowAllSamples)
				{
					// Append ALL The Samples
					catScripts.AddRange(ad.SampleScripts);
				}
				else
				{
					// Only Append The Visible Samples
					for (int i = 0; i < ad.SampleScripts.Count - 1; i++)
					{
						// The loop stops at Count - 1, so every sample except the last one is
						// appended. With one sample or none, nothing is appended.
						catScripts.Add(ad.SampleScripts[i]);
					}
				}

				ScriptList.ItemsSource = catScripts;

				// Both calls must come before the check below, and before the list creates its
				// cells, because they set CommonExpirationDate.
				CheckExistanceOfScripts();
				CheckExpirationDates();

				if (CommonExpirationDate != "")
				{
					// Display Common Expiration Date Above List
					string expire = "Expires: ";
					DateTime expDate;
					// A parseable date is shown in the long "D" pattern; otherwise the raw string
					// is shown.
					if (DateTime.TryParse(CommonExpirationDate, out expDate))
					{
						expire += expDate.ToString("D");
					}
					else
					{
						expire += CommonExpirationDate;
					}
					Label label = new Label
					{
						Text = expire
					};
					card.Children.Add(label);
				}

				card.Children.Add(ScriptList);

			}

			// Set Page Detail Area
			DetailArea = card;
		}

        /// <summary>
        /// Static, so the value is shared by every page instance and read by ScriptListCell. An
        /// empty string means the scripts have no single common date.
        /// </summary>
        static public String CommonExpirationDate = "";

		/// <summary>
		/// Marks each authorized script as downloaded ("Y") when a file named after its Code with a
		/// ".zip" extension exists in PathScripts, and "" otherwise. With an empty list,
		/// CommonExpirationDate is left unchanged.
		/// </summary>
		void CheckExistanceOfScripts()
		{
			for (int i = 0; i < ad.PerusalInfo.Scripts.Count; i++)
			{
				ScriptInfo si = ad.PerusalInfo.Scripts[i];

				var scriptFileName = System.IO.Path.Combine(ad.PathScripts, si.Code + ".zip");
				si.IsDownloaded = File.Exists(scriptFileName) ? "Y" : "";

				// set CommonExpuiration date
				if (i == 0)
					CommonExpirationDate = si.ExpirationDate;
				else
				{
					if (si.ExpirationDate != CommonExpirationDate) // no common date, but every script's IsDownloaded is still set
					{
						CommonExpirationDate = "";
					}
				}
			}
		}

		void CheckExpirationDates()
		{

			// The reset means an empty script list leaves no common date. Example: dates A, A, B
			// give A, then A, then "" followed by a break.
			CommonExpirationDate = "";
			for (int i = 0; i < ad.PerusalInfo.Scripts.Count; i++)
			{
				ScriptInfo si = ad.PerusalInfo.Scripts[i];

				// set CommonExpuiration date
				if (i == 0)
					CommonExpirationDate = si.ExpirationDate;
				else
				{
					if (si.ExpirationDate != CommonExpirationDate) // don't need to look any further
					{
						CommonExpirationDate = "";
						break;
					}
				}
			}
		}

		/// <summary>
		/// Samples and already-downloaded scripts open directly. Any other script goes to
		/// DownloadScript, which opens the viewer itself once the download completes.
		/// CurrentScriptCode is set before either path.
		/// </summary>
		async void ScriptSelected(ScriptInfo si)
		{
			Console.WriteLine("selected: {0} : {1} : {2} : {3} ", si.Code, si.ExpirationDate, si.IsDownloaded, si.ProductionName);
			ad.CurrentScriptCode = si.Code;

			// see if script needs to directly downloaded, if so, do that.
			if (!ad.SampleScripts.Exists(e => e.Code.Equals(si.Code)) && si.IsDownloaded != "Y")
			{
				DownloadScript(si.Code, si.ProductionName);
				return;
			}

			// script is there, so just switch to viewing it.
			ad.CurrentScriptName = si.ProductionName;
			// save to database what script is selected
			ad.PerusalInfo.SetDataBaseSetting("SelectedScript", si.Code, false);
			// The selected code and name are stored as database settings before the viewer is
			// opened through the left menu.
			ad.PerusalInfo.SetDataBaseSetting("SelectedName", si.ProductionName, false);

			ad.LeftMenu.Selected("mnuViewPdf");
		}


		async void DownloadScript(string scriptCode, string scriptName)
		{

			// Without internet access, the method alerts the user and returns before showing the
			// popup.
			if (!WebAccess.InternetIsAvailable())
			{
				await DisplayAlert("", "Internet is not available", "OK");
				return;
			}

			var wa = WebAccess.Instance;

			try
			{

                MakeGenericPopup("SCRIPT_DOWNLOAD_POPUP", UserPopup, 300, 140, 10, true);

                nameLabel.Text = scriptName;

				// The script's extracted folder data is removed before the zip is fetched again.
				ad.RemoveScriptData(scriptCode, "Folder");

				// Download Requested Script Into Document Path
				var scriptPath = System.IO.Path.Combine(ad.PathScripts, scriptCode + ".zip");

				string url = wa.CurrentBaseURL();
				// The download URL is derived from the service base URL. The "/EP_Service.svc/"
				// segment becomes "/media/", followed by the company number, "/Scripts/", the
				// script code and ".zip".
				url = url.Replace("/EP_Service.svc/", "/media/");
				url = url + ad.CompanyNum + "/Scripts/" + scriptCode + ".zip";

                _downloadManager = new ActionDownloadManager();
                _downloadManager.FileDownloadProgressPercent += (percentage) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        progressBar.Progress = percentage;
                        // The percentage arrives as a fraction from 0 to 1. Example: 0.42 sets the
                        // bar to 0.42 and the label to "42% Completed".
                        progressLabel.Text = $"{(int)((percentage)* 100)}% Completed";

                    });
                };
                _downloadManager.AllDownloadsCompleted += () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // On success, the popup closes, the selection is recorded the same way
                        // ScriptSelected does it, and the PDF view opens.
                        CloseGenericPopup(false);

                        ad.CurrentScriptCode = scriptCode;
                        ad.CurrentScriptName = scriptName;

                        // save to database what script is selected
                        ad.PerusalInfo.SetDataBaseSetting("SelectedScript", scriptCode, false);
                        ad.PerusalInfo.SetDataBaseSetting("SelectedName", scriptName, false);

                        ad.LeftMenu.Selected("mnuViewPdf");
                    });
                };
                _downloadManager.DownloadError += (message) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // On error, the popup stays open with this message and the partial zip is
                        // deleted, so a later CheckExistanceOfScripts will not mark the script as
                        // downloaded.
                        progressLabel.Text = "Error downloading!";

                        if (System.IO.File.Exists(scriptPath))
                        {
                            // removed errored file
                            System.IO.File.Delete(scriptPath);
                        }
                    });
                };
                // The popup and its button are reused across downloads. Removing the previous
                // handler stops one click from cancelling several old download managers.
                if (cancelHandler != null)
                    cancelButton.Clicked -= cancelHandler;
                cancelHandler = (sender, e) =>
                {
                    _downloadManager.SuspendDownload();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // removed temporary load file, if it exists.
                        if (System.IO.File.Exists(scriptPath))
                        {
                            // removed cancelled file
                            System.IO.File.Delete(scriptPath);
                        }

                        CloseGenericPopup(false);
                    });

                };
                cancelButton.Clicked += cancelHandler;
				// The file is queued into PathScripts, the same folder that scriptPath and
				// CheckExistanceOfScripts look in.
				_downloadManager.QueueFile(url, ad.PathScripts);
				// Downloading runs on a thread-pool thread, so this try block only covers setup
				// and queueing. Failures during the transfer arrive through DownloadError.
				ThreadPool.QueueUserWorkItem(callback => {
					_downloadManager.StartDownloading();
				});

			}
			catch (Exception ex)
			{
                ShowActivity(false);
				await DisplayAlert("Connection Error", ex.ToString(), "OK");
			}
		}


        void BuildUserPopup()
        {
            //Build User Popup
            UserPopup = new RelativeLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            actionLabel = new Label()
            {
                Text = "Downloading...",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // Every popup child is placed 15 units from the left with a width of parent.Width -
            // 30, which leaves a 15-unit margin on both sides.
            UserPopup.Children.Add(actionLabel, Constraint.Constant(15), Constraint.Constant(10), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            nameLabel = new Label()
            {
                Text = "<FileName>",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            UserPopup.Children.Add(nameLabel, Constraint.Constant(15), Constraint.Constant(30), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            progressBar = new ProgressBar()
            {
                Progress = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true
            };
                // The progress bar sits at y 70 on iOS and y 50 on other platforms. The label
                // below it is fixed at y 80.
                UserPopup.Children.Add(progressBar, Constraint.Constant(15), Constraint.Constant(Device.OS == TargetPlatform.iOS ? 70 : 50), Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width - 30;
                }), Constraint.Constant(30));

            progressLabel = new Label()
            {
                Text = "0%",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                IsVisible = true
            };
            UserPopup.Children.Add(progressLabel, Constraint.Constant(15), Constraint.Constant(80), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            cancelButton = new Button()
            {
                Text = "Cancel",
                HorizontalOptions = LayoutOptions.Center
            };
            Utils.FormatButton(cancelButton, Color.White, "");
            UserPopup.Children.Add(cancelButton, Constraint.Constant(15), Constraint.Constant(100), Constraint.RelativeToParent((parent) =>
             {
                 return parent.Width - 30;
             }), Constraint.Constant(30));
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckForServerConnection();
        }

        /// <summary>
        /// Asks AppData for server data. If the reply contains "SERVER FAIL" in any letter case,
        /// the text after the first colon is used as the day count. Example: "SERVER FAIL:30" gives
        /// "in 30 days". The user is then alerted and sent to the left menu's "mnuRefresh" entry.
        /// </summary>
        async void CheckForServerConnection()
        {
            //show servermessage
            var data = await ad.GetServerDataFromKey("", this, true);
            var decipherdData = data;

            // first see if time is expired on server connection period
            if (decipherdData.ToUpper().Contains("SERVER FAIL")) // has this company been verified recently?
            {
                string[] iarr = decipherdData.Split(':');
                string errMsg = $"You have not connected to the server in {iarr[1]} days. Please validate your perusal by pressing the 'Refresh Script List' button on the next page.";
                await DisplayAlert("Server Connection", errMsg, "OK");
                //refresh scripts
                ad.LeftMenu.Selected("mnuRefresh");
            }

        }

    }
}
