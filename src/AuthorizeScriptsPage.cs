/*
 * Runs the sign-in, registration and script-refresh screen. The activation code the user enters is
 * checked on the device, then sent to the server through AppData.GetServerDataFromKey. The user ID
 * field is also checked when CompanyNum is "101". The stored "ActivationCode" setting decides
 * whether the page shows new-device wording or refresh wording. After a first successful
 * activation, up to three scripts are downloaded one after another through an
 * ActionDownloadManager, with progress shown in a popup, and then the welcome choice appears.
 * Unregistering posts "DeviceDeactivate" and, on an "OK" result, deletes local script data and
 * resets the page to new-device mode.
 */
namespace priroVan
{
    using Appracatappra.ActionComponents.ActionDownloadManager;
    using System;
    using System.IO;
    using System.Threading;
    using Xamarin.Forms;

    public class AuthorizeScriptsPage : RightMenuWithPopupsPage
    {
        /// <summary>
        /// Shared app state; holds CompanyNum, DeveloperMode, ShowPassword and the left menu that
        /// this page reads and changes.
        /// </summary>
        AppData ad = AppData.Instance;

        Entry EditFirstName;
        Entry EditLastName;
        Entry EditActivationCode;
        Button BtnRefresh;
        Button BtnDeActivateDevice;
        Label LblRefresh;
        Label LblLegalNotice;
        Image ImgWelcomeImage;
        /// <summary>
        /// Settings store taken from ad.PerusalInfo; it must be set before BuildPageLayout runs,
        /// because GetDefaultValues reads it there.
        /// </summary>
        PerusalData pd;

        /// <summary>
        /// Popup controls built by BuildUserPopup; DownloadScript and the download callbacks update
        /// them while scripts download.
        /// </summary>
        Label actionLabel;
        Label nameLabel;
        ProgressBar progressBar;
        Label progressLabel;
        Button cancelButton;
        RelativeLayout UserPopup;

        /// <summary>
        /// Created anew on each DownloadInitialScripts run that has scripts to fetch; its event
        /// handlers use the fields below.
        /// </summary>
        ActionDownloadManager _downloadManager;
        /// <summary>
        /// Details of the script being downloaded. DownloadScript sets them, and the completion,
        /// error and cancel callbacks read them.
        /// </summary>
        string _scriptPath;
        string _scriptCode;
        string _scriptName;

        /// <summary>
        /// Number of scripts to fetch (at most 3) and the zero-based position of the current one;
        /// together they decide when the chain of downloads stops.
        /// </summary>
        int _downloadCount;
        int _downloadIndex;

        public AuthorizeScriptsPage()
        {
            this.Title = "Refresh Scripts";
            // Assigned before building the layout because BuildPageLayout ends by loading stored
            // values from pd.
            pd = ad.PerusalInfo;
            BuildPageLayout();
            BuildUserPopup();
            // Runs last so it can overwrite the field values that GetDefaultValues loaded and set
            // the wording for the current mode.
            SetupNewOrRefreshMode();
        }

        /// <summary>
        /// Switches the page between new-device mode and refresh mode, based on whether a stored
        /// activation code exists.
        /// </summary>
        void SetupNewOrRefreshMode()
        {
            // An empty stored code means the device has not been activated, so the page shows
            // sign-in or registration wording.
            string origActivationCode = pd.GetDataBaseSetting("ActivationCode");
            if (origActivationCode == "")
            {
                this.Title = "Log In";
                EditActivationCode.Text = "";
                BtnDeActivateDevice.IsVisible = false;
                BtnRefresh.Text = "Log In";
                LblRefresh.Text = "Please log in to get started";
                // LblLegalNotice is only created when RegisterLegalText is non-empty, so it may be
                // null here.
                if (LblLegalNotice != null) LblLegalNotice.IsVisible = true;
                // In developer mode the code field is prefilled for CompanyNum 101, 103 or 104;
                // any other number leaves it empty.
                if (ad.DeveloperMode)
                {
                    if (ad.CompanyNum == "101")
                    {
                        EditActivationCode.Text = "<DEV_ACTIVATION_CODE_101>";
                    }
                    if (ad.CompanyNum == "103")
                    {
                        EditActivationCode.Text = "<DEV_ACTIVATION_CODE_103>";
                    }
                    if (ad.CompanyNum == "104")
                    {
                        EditActivationCode.Text = "<DEV_ACTIVATION_CODE_104>";
                    }
                }
                // Every CompanyNum except "101" replaces the "Log In" wording set above with
                // "Register" wording, so "Log In" only survives for "101".
                if (ad.CompanyNum != "101")
                {
                    this.Title = "Register Device";
                    BtnRefresh.Text = "Register";
                    LblRefresh.Text = "Please register to get started";
                }
            }
            else
            {
                this.Title = "Refresh Scripts";
                EditActivationCode.Text = origActivationCode;
                BtnDeActivateDevice.IsVisible = true;
                BtnRefresh.Text = "Refresh Script List";
                LblRefresh.Text = "Refresh Authorized Scripts";
                if (LblLegalNotice != null) LblLegalNotice.IsVisible = false;
            }
            // For companies other than "101" the code is always shown in plain text, overriding
            // the masking set from ShowPassword; only "101" obeys the switch.
            if (ad.CompanyNum != "101")
            {
                EditActivationCode.IsPassword = false;
            }
        }

        /// <summary>
        /// Builds the scrolling form: image, prompt, user ID (only for "101"), code, show-password
        /// switch (only for "101"), main button, optional legal notice, then the unregister button.
        /// It ends by loading stored values.
        /// </summary>
        void BuildPageLayout()
        {
            StackLayout content = new StackLayout()
            {
                Padding = 10,
                Spacing = 10,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            this.ImgWelcomeImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 200,
                WidthRequest = 400
            };
            // The image is loaded from an embedded resource in the assembly.
            ImgWelcomeImage.Source = ImageSource.FromResource("priroVan.Assets.welcome_image.png");

            LblRefresh = new Label { Text = "Refresh Authorized Scripts", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            // The legal notice label is created only when there is text for it; later code checks
            // for null before using it.
            if (ad.RegisterLegalText != "")
            {
                LblLegalNotice = new Label
                {
                    Text = ad.RegisterLegalText,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
            }

            this.BtnRefresh = new Button
            {
                Text = "Refresh Script List",
                BackgroundColor = AppData.ColorButtons,
                TextColor = Color.White
            };
            BtnRefresh.Clicked += RefreshListPressed;

            this.BtnDeActivateDevice = new Button
            {
                Text = "    Unregister Device    ",
                BackgroundColor = AppData.ColorButtons,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            BtnDeActivateDevice.Clicked += DeactivateDevicePressed;

            this.EditFirstName = new Entry
            {
                BackgroundColor = Color.White,
                Keyboard = Keyboard.Default,
                FontSize = 20,
                Text = "",
                Placeholder = "First Name",
                TextColor = Color.Black
            };

            this.EditLastName = new Entry
            {
                BackgroundColor = Color.White,
                Keyboard = Keyboard.Default,
                FontSize = 20,
                Text = "",
                Placeholder = "User ID or Email",
                TextColor = Color.Black
            };

            // Masking is the inverse of the saved ShowPassword preference.
            this.EditActivationCode = new Entry
            {
                BackgroundColor = Color.White,
                Keyboard = Keyboard.Default,
                FontSize = 20,
                Text = "",
                Placeholder = "Password",
                TextColor = Color.Black,
                IsPassword = !ad.ShowPassword
            };

            // For companies other than "101" this field holds a registration number rather than a
            // password.
            if (ad.CompanyNum != "101")
            {
                EditActivationCode.Placeholder = "Registration #";
            }

            Utils.FormatEntry(EditFirstName, "");
            Utils.FormatEntry(EditLastName, "");
            Utils.FormatEntry(EditActivationCode, "");

            Label lblShowPassword = new Label { Text = "Show Password" };
            Switch switchShowPassword = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                IsToggled = ad.ShowPassword
            };

            StackLayout stackShowPassword = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { lblShowPassword, switchShowPassword }
            };

            // Hooked up after the switch's initial IsToggled is set in its initializer.
            switchShowPassword.Toggled += ShowPasswordToggled;

            content.Children.Add(ImgWelcomeImage);
            content.Children.Add(LblRefresh);
            // The user ID entry (placeholder "User ID or Email") is shown only for "101";
            // ValidData requires it only in that case.
            if (ad.CompanyNum == "101")
            {
                content.Children.Add(EditLastName);
            }
            content.Children.Add(EditActivationCode);
            if (ad.CompanyNum == "101")
            {
                content.Children.Add(stackShowPassword);
            }
            content.Children.Add(BtnRefresh);
            if (LblLegalNotice != null)
            {
                content.Children.Add(LblLegalNotice);
            }
            content.Children.Add(BtnDeActivateDevice);

            ScrollView scroller = new ScrollView()
            {
                Content = content
            };

            // Page body slot provided by the RightMenuWithPopupsPage base class.
            DetailArea = scroller;
            // Fills the entries from the database each time the page is built.
            GetDefaultValues();
        }

        /// <summary>
        /// Keeps three things in step: the shared flag, the entry's masking, and the stored "Y"/"N"
        /// setting.
        /// </summary>
        void ShowPasswordToggled(object sender, ToggledEventArgs e)
        {
            ad.ShowPassword = e.Value;
            EditActivationCode.IsPassword = !(ad.ShowPassword);
            pd.SetDataBaseSetting("ShowPassword", (ad.ShowPassword) ? "Y" : "N");
        }

        /// <summary>
        /// Turns on developer mode: stores the setting, sets the shared flag and adds the developer
        /// page to the left menu. The alert is not awaited.
        /// </summary>
        void SetupTestMode()
        {
            pd.SetDataBaseSetting("DeveloperMode", "Y");
            ad.DeveloperMode = true;
            ad.LeftMenu.AddDeveloperPage();
            DisplayAlert("Info", "Working in Developer Mode", "OK");
        }

        /// <summary>
        /// Called by RefreshListPressed after ValidData passes. It handles the "TESTPAGE" shortcut,
        /// a server answer of "DeveloperMode", success, and error text.
        /// </summary>
        async void CheckAccessCode()
        {
            // The check trims the text and ignores case, so " testpage " also enters developer
            // mode without contacting the server.
            if (EditActivationCode.Text.Trim().ToUpper() == "TESTPAGE")
            {
                SetupTestMode();
                return;
            }

            // Read before the server call, so that the branch below reflects whether a code was
            // stored before this attempt.
            string origActivationCode = pd.GetDataBaseSetting("ActivationCode");
            string serverResult = "OK";
            serverResult = await ad.GetServerDataFromKey(EditActivationCode.Text.Trim(), this, false);
            if (serverResult == "DeveloperMode")
            {
                SetupTestMode();
                return;
            }
            if (serverResult == "OK")
            {
                // The mode is refreshed first so the page shows refresh wording before the
                // downloads or the welcome alert appear.
                SetupNewOrRefreshMode();
                if (origActivationCode == "")
                {
                    // Need to download initial scripts
                    DownloadInitialScripts();
                }
                else
                {
                    // Previous ActivationCode exists
                    DisplayWelcome();
                }
            }
            else
            {
                // Shortens server error text. The "expired" check runs second and wins when both
                // match; for example, "Invalid Activation, account expired" becomes "Account has
                // expired". Other text is shown unchanged.
                string shortErrorMessage = serverResult;
                if (serverResult.StartsWith("Invalid Activation"))
                {
                    shortErrorMessage = "Invalid Sign In";
                }
                if (serverResult.Contains("expired"))
                {
                    shortErrorMessage = "Account has expired";
                }
                await DisplayAlert("Registration problem", shortErrorMessage, "OK");
            }
        }

        /// <summary>
        /// Shows a two-button alert; the accept button ("View Tutorial") returns true and opens the
        /// tutorial menu item, otherwise the scripts menu item opens.
        /// </summary>
        async void DisplayWelcome()
        {
            string welcomeMessage = "Welcome to \n" + ad.CompanyName + " " + ad.ProductName;
            bool result = await DisplayAlert("Registration Successful!", welcomeMessage, "View Tutorial", "Select Script");
            if (result)
            {
                ad.LeftMenu.Selected("mnuTutorial");
            }
            else
            {
                ad.LeftMenu.Selected("mnuScripts");
            }
        }

        /// <summary>
        /// After a first activation, downloads the first scripts in pd.Scripts one at a time and
        /// shows the welcome alert when all of them finish.
        /// </summary>
        async void DownloadInitialScripts()
        {
            if (! WebAccess.InternetIsAvailable())
            {
                await DisplayAlert("", "Internet is not available", "OK");
            }
            else
            {
                // The count is capped at three: 5 scripts gives 3, 2 gives 2, and 0 skips the
                // popup and the welcome alert entirely.
                _downloadCount = (pd.Scripts.Count > 3) ? 3 : pd.Scripts.Count;
                if (_downloadCount > 0)
                {
                    MakeGenericPopup("AUTH_DOWNLOAD_POPUP", UserPopup, 300, 140, 10, false);
                    _downloadIndex = 0;

                    _downloadManager = new ActionDownloadManager();
                    // The percentage arrives as a fraction, possibly off the UI thread, so updates
                    // are marshalled to the main thread; 0.456 shows as "45% Completed" because
                    // the cast truncates.
                    _downloadManager.FileDownloadProgressPercent += percentage =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            progressBar.Progress = percentage;
                            progressLabel.Text = string.Format("{0}% Completed", (int)(percentage * 100));
                        });
                    };
                    // Fires after each single queued file. With a count of 3, the index goes to 1,
                    // then 2, selecting the script that just finished and downloading the next
                    // one; at 3 the popup closes and the welcome alert appears.
                    _downloadManager.AllDownloadsCompleted += () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _downloadIndex++;
                            if (_downloadIndex < _downloadCount)
                            {
                                ad.CurrentScriptCode = _scriptCode;
                                ad.CurrentScriptName = _scriptName;
                                ad.PerusalInfo.SetDataBaseSetting("SelectedScript", _scriptCode);
                                ad.PerusalInfo.SetDataBaseSetting("SelectedName", _scriptName);
                                DownloadScript();
                            }
                            else
                            {
                                CloseGenericPopup(false);
                                DisplayWelcome();
                            }
                        });
                    };
                    // On error, the label changes and any partial zip at _scriptPath is deleted;
                    // the popup stays open until Cancel is pressed.
                    _downloadManager.DownloadError += message =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            progressLabel.Text = "Error downloading!";
                            if (File.Exists(_scriptPath))
                            {
                                File.Delete(_scriptPath);
                            }
                        });
                    };
                    // Each run with scripts to download sets the command again, replacing the one
                    // from an earlier run, so a click cancels once.
                    cancelButton.Command = new Command(() =>
                    {
                        // Cancel suspends the manager, then deletes the partial file and closes
                        // the popup on the main thread.
                        _downloadManager.SuspendDownload();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (File.Exists(_scriptPath))
                            {
                                File.Delete(_scriptPath);
                            }
                            CloseGenericPopup(false);
                        });
                    });
                    // Starts the chain with index 0; later downloads are started from the
                    // completion handler.
                    DownloadScript();
                }
            }
        }

        /// <summary>
        /// Downloads the script at _downloadIndex. It updates the popup, removes that script's
        /// existing "Folder" data, builds the media URL, queues the file and starts the manager.
        /// </summary>
        void DownloadScript()
        {
            WebAccess wa = WebAccess.Instance;

            _scriptCode = pd.Scripts[_downloadIndex].Code;
            _scriptName = pd.Scripts[_downloadIndex].ProductionName;

            // Shown one-based, for example "Downloading... (1/3)".
            actionLabel.Text = "Downloading... (" + (_downloadIndex + 1) + "/" + _downloadCount + ")";
            nameLabel.Text = _scriptName;
            progressBar.Progress = 0;
            ad.RemoveScriptData(_scriptCode, "Folder");
            // This path is used only to delete the file on error or cancel; the manager itself is
            // given the scripts directory.
            _scriptPath = Path.Combine(ad.PathScripts, _scriptCode + ".zip");

            string url = wa.CurrentBaseURL();
            // The service path becomes the media path. For company 101 and code ABC, a base ending
            // in "/EP_Service.svc/" becomes ".../media/101/Scripts/ABC.zip".
            url = url.Replace("/EP_Service.svc/","/media/");
            url = url + ad.CompanyNum + "/Scripts/" + _scriptCode + ".zip";

            _downloadManager.QueueFile(url, ad.PathScripts);

            // Downloading is started on a thread-pool thread, which is why the event handlers
            // above marshal back to the main thread.
            ThreadPool.QueueUserWorkItem(
                callback => _downloadManager.StartDownloading());
        }

        /// <summary>
        /// Opens the database around the three reads and closes it afterwards.
        /// </summary>
        void GetDefaultValues()
        {
            pd.OpenDb();
            EditFirstName.Text = pd.GetDataBaseSetting("FirstName");
            EditLastName.Text = pd.GetDataBaseSetting("LastName");
            EditActivationCode.Text = pd.GetDataBaseSetting("ActivationCode");
            pd.CloseDb();
        }

        /// <summary>
        /// Asks for confirmation; only "Yes" goes on to contact the server.
        /// </summary>
        async void DeactivateDevicePressed(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("Unregister", "Sripts will now be removed.  Are you sure you want to unregister this device?", "Yes", "No");
            if (result)
            {
                RemoveDevice();
            }
            Console.WriteLine("RefreshListPressed Pressed");
        }

        /// <summary>
        /// Posts the stored activation code to "DeviceDeactivate". Local data is removed only when
        /// the result is exactly "OK"; any other result text, or an exception's full text, is shown
        /// in an alert.
        /// </summary>
        async void RemoveDevice()
        {
            try
            {
                if (WebAccess.InternetIsAvailable())
                {
                    ShowActivity(true, 8);

                    WebAccess wa = WebAccess.Instance;
                    string result;
                    string svcName = "DeviceDeactivate";
                    wa.SetupNewServiceCall(svcName, this);
                    wa.AddParam("ActivationCode", pd.GetDataBaseSetting("ActivationCode"));
                    if (await wa.PostData())
                    {
                        ShowActivity(false, 8);
                        result = wa.GetResultValue("Result");
                        if (result.Equals("OK"))
                        {
                            RemoveAuthorizedData();
                        }
                        else
                        {
                            await DisplayAlert("Error", result, "OK");
                        }
                    }
                }
                else
                {
                    // Hides the activity indicator before reporting that there is no connection.
                    ShowActivity(false, 8);
                    await DisplayAlert("Connection problem", "Internet is not available", "OK");
                }
            }
            catch (Exception ex)
            {
                ShowActivity(false, 8);
                await DisplayAlert("Connection Error", ex.ToString(), "OK");
            }
        }

        /// <summary>
        /// Deletes every downloaded script: each *.zip name without its extension is treated as a
        /// script code and removed with "All". It then clears activation data and the current
        /// script and key, and resets the page and menu wording.
        /// </summary>
        void RemoveAuthorizedData()
        {
            string scriptDir = ad.PathScripts;
            string[] zipFilesInDir = Directory.GetFiles(scriptDir, "*.zip");
            string scriptName;
            foreach (string filename in zipFilesInDir)
            {
                scriptName = Path.GetFileNameWithoutExtension(filename);
                ad.RemoveScriptData(scriptName, "All");
            }
            ad.PerusalInfo.ClearActivationData();
            ad.CurrentScriptCode = "";
            ad.CurrentScriptName = "";
            ad.CurrentEncryptionKey = "";
            EditLastName.Text = "";
            ad.LastName = "";
            // Runs after ClearActivationData so the mode check reads the stored code afresh.
            SetupNewOrRefreshMode();
            ad.LeftMenu.SetRefreshScriptCaption();
        }

        /// <summary>
        /// Requires a user ID only when CompanyNum is "101" and always requires a code; the message
        /// wording depends on the company.
        /// </summary>
        bool ValidData()
        {
            if ((EditLastName.Text.Trim() == "") && (ad.CompanyNum == "101"))
            {
                DisplayAlert("Sign In", "User ID Required", "OK");
                return false;
            }
            if (EditActivationCode.Text.Trim() == "")
            {
                if (ad.CompanyNum == "101")
                {
                    DisplayAlert("Sign In", "Password Required", "OK");
                }
                else
                {
                    DisplayAlert("Sign In", "Registration # Required", "OK");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the trimmed user ID and turns on ShowAllSamples before the server check; these
        /// stay saved even when the check fails.
        /// </summary>
        void RefreshListPressed(object sender, EventArgs e)
        {
            Console.WriteLine("RefreshListPressed Pressed");
            if (ValidData())
            {
                ad.LastName = EditLastName.Text.Trim();
                pd.SetDataBaseSetting("LastName", ad.LastName);
                pd.SetDataBaseSetting("ShowAllSamples", "Y");
                ad.ShowAllSamples = true;
                CheckAccessCode();
            }
        }

        /// <summary>
        /// Builds the download popup. Every child sits at x=15, is 30 high and is as wide as the
        /// parent minus 30. The child tops are 10, 30, 50 (70 on iOS), 80 and 100, inside the
        /// 300x140 popup opened by DownloadInitialScripts.
        /// </summary>
        void BuildUserPopup()
        {
            this.UserPopup = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            this.actionLabel = new Label { Text = "Downloading...", HorizontalOptions = LayoutOptions.CenterAndExpand };
            UserPopup.Children.Add(
                actionLabel,
                Constraint.Constant(15),
                Constraint.Constant(10),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width - 30;
                }),
                Constraint.Constant(30)
            );

            this.nameLabel = new Label { Text = "<FileName>", LineBreakMode = LineBreakMode.TailTruncation, HorizontalOptions = LayoutOptions.CenterAndExpand };
            UserPopup.Children.Add(
                nameLabel,
                Constraint.Constant(15),
                Constraint.Constant(30),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width - 30;
                }),
                Constraint.Constant(30)
            );

            this.progressBar = new ProgressBar { Progress = 0, HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = true };
            // The progress bar sits 20 points lower on iOS than on other platforms.
            UserPopup.Children.Add(
                progressBar,
                Constraint.Constant(15),
                Constraint.Constant((Device.OS == TargetPlatform.iOS) ? 70 : 50),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width - 30;
                }),
                Constraint.Constant(30)
            );

            this.progressLabel = new Label { Text = "0%", HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.MiddleTruncation, IsVisible = true };
            UserPopup.Children.Add(
                progressLabel,
                Constraint.Constant(15),
                Constraint.Constant(80),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width - 30;
                }),
                Constraint.Constant(30)
            );

            this.cancelButton = new Button { Text = "Cancel", HorizontalOptions = LayoutOptions.Center };
            Utils.FormatButton(cancelButton, Color.White);
            UserPopup.Children.Add(
                cancelButton,
                Constraint.Constant(15),
                Constraint.Constant(100),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width - 30;
                }),
                Constraint.Constant(30)
            );
        }


    }
}
