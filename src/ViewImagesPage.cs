/*
 * Shows a script's pages one at a time as images, with a zoom slider, previous and next tap
 * targets, a tappable page counter for jumping to a page, and an optional button that toggles
 * between libretto and score pages. The constructor only builds controls; the script's files are
 * prepared in OnAppearing, in a fixed order: copy the sample zip if needed, count the zip entries,
 * extract pages, read the first page's proportions, check expiry, then load the current page. Page
 * position, zoom and section bookmarks live on the shared CurrentScript object and are written
 * back through PostScriptInfo whenever they change. Pages are either plain .png files or .eif
 * files decrypted in memory with the current encryption key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using System.IO;
using System.IO.Compression;
using System.Reflection;

using Syncfusion.SfRangeSlider.XForms;

namespace priroVan
{
    //*******************************************************

    public partial class ViewImagesPage : RightMenuWithPopupsPage //ContentPage
    {
        /// <summary>
        /// Shared application state: current script code and name, storage paths, encryption key,
        /// menu navigation and persisted script info.
        /// </summary>
        AppData ad = AppData.Instance;
        Label pageCountLabel;
        Label pageBuiltLabel;
        SfRangeSlider ZoomRange;
        Image ScriptPageImg;
        ScrollView ImageScroller;
        double ZoomFactor = 100;
        /// <summary>
        /// Reference width for 100% zoom; -1 means not yet measured, and SetImageControlSizes fills
        /// it in once from the scroller's size.
        /// </summary>
        double BaseImageWidth = -1;
        /// <summary>
        /// Width divided by height of page 1; it stays 1.0 (square) when page 1 is unavailable, so
        /// image height then equals width.
        /// </summary>
        double PageWidthHeightRatio = 1.0;
        string ScriptCode = "";
        ScriptInfo CurrentScript;
        /// <summary>
        /// Number of entries in the script zip, used as the last valid page number; 0 after a
        /// failed read.
        /// </summary>
        int PageCount = 0;
        DateTime ExpirationDate;
        ToolbarItem TbLibrettoScore;


        //*******************************************************

        public ViewImagesPage()
        {
            this.Title = ad.CurrentScriptName;
            BuildPageLayout();
        }

        //*******************************************************

        private void PageIsBuilt(int pageNum)
        {
            System.Console.WriteLine("Built  Page: " + pageNum);
            // Marshals to the UI thread because label changes must happen there; -1 signals that
            // building is done and hides the label.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (pageNum == -1)
                {
                    pageBuiltLabel.IsVisible = false;
                    pageBuiltLabel.Text = "";
                }
                else
                {
                    pageBuiltLabel.Text = "Building page " + pageNum;
                }

            });

        }

        //*******************************************************

        private void BuildPageLayout()
        {
            // Current Script Info via Zoom
            CurrentScript = ad.PerusalInfo.Scripts.Find(x => x.Code == ad.CurrentScriptCode);
            // The current code is looked up first in the purchased perusal list and then in the
            // sample list, so CurrentScript is expected to be found in one of them.
            if (CurrentScript == null)
                CurrentScript = ad.SampleScripts.Find(x => x.Code == ad.CurrentScriptCode);
            ZoomFactor = CurrentScript.ZoomFactor;
            // Values below the slider minimum of 75 fall back to 100%, keeping the stored zoom
            // inside the slider's 75–300 range.
            if (ZoomFactor < 75) ZoomFactor = 100;

            RelativeLayout PageLayout = new RelativeLayout();
            PageLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            PageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            ZoomRange = new SfRangeSlider();
            // ValueChanging fires while the knob is dragged, so zoom is applied and saved live
            // rather than only on release.
            ZoomRange.ValueChanging += (sender, e) => { ZoomSliderChanged(); };
            ZoomRange.Maximum = 300;
            ZoomRange.Minimum = 75;
            ZoomRange.Value = ZoomFactor;
            ZoomRange.RangeStart = 0;
            ZoomRange.RangeEnd = 100;
            ZoomRange.TickPlacement = TickPlacement.Outside;
            ZoomRange.ValuePlacement = ValuePlacement.Auto;
            ZoomRange.Orientation = Orientation.Horizontal;
            ZoomRange.TickFrequency = 20;
            ZoomRange.ShowValueLabel = false;
            ZoomRange.ToolTipPlacement = ToolTipPlacement.Inline;
            ZoomRange.SnapsTo = SnapsTo.Ticks;
            ZoomRange.ShowRange = false;
            ZoomRange.KnobColor = Color.White;
            ZoomRange.TrackSelectionColor = Color.FromRgb(66, 115, 185);
            ZoomRange.TrackColor = Color.FromRgb(182, 182, 182);


            pageCountLabel = new Label() { FontSize = 18, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            pageCountLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            pageCountLabel.VerticalOptions = LayoutOptions.Center;

            pageBuiltLabel = new Label()
            {
                FontSize = 10,
                Text = "",
                TextColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center
            };
            pageBuiltLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            pageBuiltLabel.VerticalOptions = LayoutOptions.Center;

            // Assemble Page
            ScriptPageImg = new Image();
            ScriptPageImg.BackgroundColor = Color.Silver;

            // Only logs the new size; layout is driven by ScrollerSizeChanged.
            ScriptPageImg.SizeChanged += ImageSizeChanged;

            AbsoluteLayout ImageLayout = new AbsoluteLayout();
            ImageLayout.BackgroundColor = Color.FromRgb(250, 250, 250);

            ImageLayout.Children.Add(ScriptPageImg);
            ImageScroller = new ScrollView() { BackgroundColor = Color.White, Orientation = ScrollOrientation.Vertical, Content = ImageLayout };
            // Scroller size changes (first layout, rotation) re-run the image sizing so the page
            // width follows the visible area.
            ImageScroller.SizeChanged += ScrollerSizeChanged;

            RelativeLayout toolbar = BuildToolbar();

            // The scroller starts 2 units below the 36-unit toolbar and takes the rest of the
            // height.
            int toolbarHeight = 36;
            PageLayout.Children.Add(toolbar,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.Constant(toolbarHeight));

            PageLayout.Children.Add(ImageScroller,
                Constraint.Constant(0),
                Constraint.Constant(toolbarHeight + 2),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height - (toolbarHeight + 2); }));


            // Added after the scroller so the faint arrow images sit above it in the layout's
            // child order and receive taps.
            SetupLeftAndRightButtons(PageLayout);
            //******************************************************
            this.DetailArea = PageLayout;

            // Tapping the "n / total" counter opens the go-to-page prompt.
            pageCountLabel.GestureRecognizers.Add(
          new TapGestureRecognizer()
          {
              Command = new Command(() => { OnPageCountClicked(); })
          });


            AddLibrettoScoreButton();

        }




        //*******************************************************
        /// <summary>
        /// If this script has a 'score start' pos greater
        /// than 0, add a ToolBar Button for moving from
        /// Score to Libretto and back
        /// </summary>
        private void AddLibrettoScoreButton()
        {
            // Scripts with no score section (start page below 1) get no toggle button, and
            // TbLibrettoScore stays null; ShowPageNumber only touches it under the same condition.
            if (CurrentScript.ScoreStartPageNum < 1) return;

            TbLibrettoScore = new ToolbarItem(
                "Lib/Score", // text
                null, // icon
                () => { JumpScriptSection(); },
                ToolbarItemOrder.Default,
                0);

            ToolbarItems.Add(TbLibrettoScore);

            // first time, before being toggled, show libretto button
            if (CurrentScript.PageNumScore < CurrentScript.ScoreStartPageNum)
                CurrentScript.PageNumScore = CurrentScript.ScoreStartPageNum;

        }
        
        /// <summary>
        /// Toggles sections using the per-section bookmarks kept by ShowPageNumber: on a score page
        /// it returns to the last libretto page, otherwise to the last score page. Example: score
        /// starts at 40, reader is on 45 with libretto bookmark 12, so it jumps to 12.
        /// </summary>
        private void JumpScriptSection()
        {
            CurrentScript.PageNumber = CurrentScript.PageNumber >= CurrentScript.ScoreStartPageNum ?
                CurrentScript.PageNumLibretto :
                CurrentScript.PageNumScore;

            LoadPageImage(CurrentScript.PageNumber);
        }

        //*******************************************************

        private void ImageSizeChanged(object sender, EventArgs e)
        {
            System.Console.WriteLine("Image Size ( {0}, {1} )", ScriptPageImg.Width, ScriptPageImg.Height);
        }

        //*******************************************************

        private void ToolBarBuildingPress()
        {
            System.Console.WriteLine("ToolBarBuildingPress Pressed");
        }

        //*******************************************************

        private void ZoomSliderChanged()
        {
            // The int cast drops any fraction before saving, for example 137.6 is stored as 137,
            // while the on-screen size uses the unrounded value.
            ZoomFactor = ZoomRange.Value;
            SetImageControlSizes();
            CurrentScript.ZoomFactor = (int)ZoomFactor;
            // Persists the zoom on every slider change so the next visit reopens at the same size.
            ad.PerusalInfo.PostScriptInfo(CurrentScript);
        }

        //*******************************************************

        private RelativeLayout BuildToolbar()
        {

            RelativeLayout toolbar = new RelativeLayout();
            toolbar.BackgroundColor = Color.FromRgb(240, 240, 240);

            toolbar.Children.Add(pageCountLabel,
                Constraint.Constant(10),
                Constraint.Constant(8));

            toolbar.Children.Add(pageBuiltLabel,
                Constraint.Constant(95),
                Constraint.Constant(12));

            // The slider occupies the right part of the toolbar: it starts at 60% of the width and
            // spans 40% minus a 15-unit right margin.
            toolbar.Children.Add(
                ZoomRange,
                Constraint.RelativeToParent((parent) => { return parent.Width * .6; }),
                Constraint.Constant(5),
                Constraint.RelativeToParent((parent) => { return parent.Width * .4 - 15; }),
                Constraint.Constant(30));

            return toolbar;
        }

        //*******************************************************
        //*******************************************************

        private void SetupLeftAndRightButtons(RelativeLayout layout)
        {

            Image btn_left = new Image()
            { Source = ImageSource.FromResource("priroVan.Assets.page_btn_left.png"), Opacity = .15 };
            // Faint, slightly enlarged images act as tap targets on the left and right edges.
            btn_left.Scale = 1.3;
            btn_left.GestureRecognizers.Add(new TapGestureRecognizer()
            { Command = new Command(() => { OnGoToPreviousPageClicked(); }) });

            Image btn_right = new Image()
            { Source = ImageSource.FromResource("priroVan.Assets.page_btn_right.png"), Opacity = .15 };
            btn_right.Scale = 1.3;
            btn_right.GestureRecognizers.Add(new TapGestureRecognizer()
            { Command = new Command(() => { OnGoToNextPageClicked(); }) });

            // The top edge sits at half the page height, so each 100-tall button hangs just below
            // the vertical middle.
            layout.Children.Add(btn_left,
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Height / 2.0; }),
                Constraint.Constant(40), Constraint.Constant(100));

            layout.Children.Add(btn_right,
                Constraint.RelativeToParent((parent) => { return parent.Width - 40; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 2.0; }),
                Constraint.Constant(40), Constraint.Constant(100));

        }


        #region IMAGE_SIZING

        private void SetImageControlSizes()
        {
            // Before the first layout pass Xamarin.Forms reports a size of -1, so the base stays
            // negative and is measured again on the next call; once positive it is kept for the
            // life of the page, even after rotation.
            if (BaseImageWidth < 0)
                BaseImageWidth = Math.Min(ImageScroller.Width, ImageScroller.Height);

            System.Console.WriteLine("Zoom Factor:" + ZoomFactor);
            // Same fallback as in BuildPageLayout, guarding any value that arrives below the
            // minimum.
            if (ZoomFactor < 75)
                ZoomFactor = 100;

            // Example: scroller 400×700 at zoom 150 gives base 400, w = 600, ratio 0.75 gives h =
            // 800, x = (400 − 600) / 2 = −100, clamped to 0 so the page's left edge stays
            // reachable when scrolling.
            double w = BaseImageWidth * ZoomFactor / 100.0;
            double h = w / PageWidthHeightRatio;
            double x = (ImageScroller.Width - w) / 2.0;
            if (x < 0) x = 0;

            AbsoluteLayout.SetLayoutBounds(ScriptPageImg, new Rectangle(x, 0, w, h));
        }


        //*******************************************************

        void ScrollerSizeChanged(object sender, EventArgs ev)
        {
            SetImageControlSizes();
        }

        #endregion

        //*******************************************************
        //*******************************************************

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Order matters: GetPageCount needs the zip in place, CheckForUnzippedPages compares
            // against PageCount, and GetPageScalingInfo needs the extracted page 1.
            CopySampleScriptIfNeeded();
            GetPageCount();
            CheckForUnzippedPages();
            GetPageScalingInfo();

            System.Console.WriteLine("ViewImagesPage OnAppearing");
            
            // A stored page number below 1 (for example a new script's 0) starts at the first
            // page.
            if (CurrentScript.PageNumber < 1)
                CurrentScript.PageNumber = 1;

            // Async and not awaited, so its alerts and any navigation can arrive after the first
            // page has loaded.
            CheckForExpirationWarning();

            // onFormLoad forces a sizing pass so the image has bounds before its first source is
            // set.
            LoadPageImage(CurrentScript.PageNumber, true);
        }

        //*******************************************************
        // Extract the sample script from the resources if it is missing
        void CopySampleScriptIfNeeded()
        {
            // only applies to sample scripts
            if (!ad.CurrentScriptCode.StartsWith("SMP_"))
                return;

            // The zip target path comes from the shared GetScriptFileName, the same name later
            // opened by GetPageCount and CheckForUnzippedPages.
            string fname = ad.GetScriptFileName(ad.CurrentScriptCode);

            if (File.Exists(fname)) // suppress extra disk activity
                return;

            // Embedded resource names use the root namespace plus folder, so the sample zip must
            // be built into the assembly under this name for the lookup to return a stream.
            string includePath = "priroVan.SampleScripts." + ad.CurrentScriptCode + ".zip";
            Assembly assembly = typeof(ViewImagesPage).GetTypeInfo().Assembly;
            using Stream stream = assembly.GetManifestResourceStream(includePath);
            using Stream fileStream = File.Create(fname);
            stream.CopyTo(fileStream);
            fileStream.Close();
        }

        //*******************************************************
        private void GetPageScalingInfo()
        {
            // Page 1 decides the proportions of every page, since one ratio is applied to the
            // image control for all pages.
            string targFile = Path.Combine(ad.PathScripts, ad.CurrentScriptCode, "1.png");
            // Encrypted scripts ship only .eif pages, so page 1 is decrypted into a .png copy to
            // measure it.
            if (!File.Exists(targFile))
                BuildPngFromEif(targFile);
  
            // If neither form of page 1 exists, the previous ratio (1.0 by default) stays in use.
            if (!File.Exists(targFile))
                return;

            Size sz = Utils.GetImageSize(targFile);
            // Requiring a height above .5 avoids dividing by zero when the size could not be read.
            if (sz.Height > .5)
                PageWidthHeightRatio = sz.Width / sz.Height;
        }

        //*******************************************************
        // Encrypted image?
        private void BuildPngFromEif(string targFile)
        {
            // Reads the whole encrypted file into a buffer sized from its length, decrypts it with
            // the current key, and writes the result next to it as the .png target.
            string sourceFile = targFile.Replace(".png", ".eif");
            if (File.Exists(sourceFile))
            {
                FileInfo fi = new FileInfo(sourceFile);
                byte[] fileData = new byte[fi.Length];
                FileStream SourceStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
                SourceStream.Read(fileData, 0, fileData.Length);
                SourceStream.Close();
                byte[] recData = Crypto.Decrypt(fileData, ad.CurrentEncryptionKey);

                var memImageStream = new MemoryStream(recData, 0, recData.Length);
                Stream fileStream = File.Create(targFile);
                memImageStream.CopyTo(fileStream);
                fileStream.Close();
            }
        }
        //*******************************************************

        private void GetPageCount()
        {
            string fileName = ad.GetScriptFileName(ad.CurrentScriptCode);
            try
            {
                // Each zip entry is counted as one page, so the last valid page number equals the
                // entry count.
                using (ZipArchive archive = ZipFile.OpenRead(fileName))
                    PageCount = archive.Entries.Count;
            }
            catch (Exception)
            {
                // Any failure opening the zip (missing or corrupt file) leaves zero pages and
                // starts the error path.
                PageCount = 0;
                ScriptCannotBeProcessed();
            }
        }

        //*******************************************************

        private void ScriptCannotBeProcessed()
        {
            // The alert is not awaited, so the data removal and the menu change to the scripts
            // page go ahead while it is shown.
            DisplayAlert("Script Error", "Script cannot be Accessed.  Please download it again.", "OK");
            // Deletes the script's local data so it can be downloaded again.
            ad.RemoveScriptData(ad.CurrentScriptCode, "All");
            ad.LeftMenu.Selected("mnuScripts");   // Move to Scripts Page
            return;

        }

        //*******************************************************
        // We have to extract the pages to their folder so
        // we can grab a page image to display.
        // 
        private void CheckForUnzippedPages()
        {
            try
            {
                string fname = ad.GetScriptFileName(ad.CurrentScriptCode);
                string pagedir = Path.Combine(ad.PathScripts, ad.CurrentScriptCode);

                if (!Directory.Exists(pagedir))
                    Directory.CreateDirectory(pagedir);

                // Samples are stored as .png pages and other scripts as encrypted .eif pages, so
                // only the matching type is counted.
                string extension = ad.CurrentScriptCode.StartsWith("SMP_") ? "*.png" : "*.eif";
                string[] pages = Directory.GetFiles(pagedir, extension);
                // A mismatch between files on disk and zip entries means a partial or stale
                // extraction, so existing pages are removed and the whole zip is extracted again.
                if (pages.Count() != PageCount)
                {
                    // Remove the old ones so we can add new ones
                    foreach (string pg in pages)
                        File.Delete(pg);

                    ZipFile.ExtractToDirectory(fname, pagedir);
                    System.Console.WriteLine("After Unzip");
                }
            }
            catch (Exception)
            {
                ScriptCannotBeProcessed();
            }
        }

        //*******************************************************

        private void ShowPageNumber(int pageNumber)
        {
            // Example: page 7 of 120 shows "7 / 120".
            pageCountLabel.Text = pageNumber.ToString() + " / " + PageCount;

            // Besides updating the label, this records the current page as the bookmark for its
            // section and sets the toggle button text to the section it will jump to: on a score
            // page the button reads "Libretto", otherwise "Score".
            if (CurrentScript.ScoreStartPageNum > 0)
            {
                string title;
                if (pageNumber >= CurrentScript.ScoreStartPageNum)
                {
                    title = "Libretto";
                    CurrentScript.PageNumScore = pageNumber;
                }
                else
                {
                    title = "  Score  "; // force newline in iPad ribbon bar
                    CurrentScript.PageNumLibretto = pageNumber;
                }
                TbLibrettoScore.Text = title;
            }
        }

        //*******************************************************
        //*******************************************************

        void OnPageCountClicked()
        {
            System.Console.WriteLine("\nPageCountClicked");
            // Opens the shared text popup under the id GOTO_PAGE, prefilled with the current page;
            // the answer comes back through PopupIsComplete.
            PromptForText("GOTO_PAGE", CurrentScript.PageNumber.ToString(), "Enter Page #", 1, 133, null, 'N');
        }

        //*******************************************************

        public override async void PopupIsComplete()
        {
            System.Console.WriteLine("\nPopupComplete CloseType:{0} ID:{1} Text:{2}", PopupCloseType, PopupId, PopupSelText);

            // Only a close type of OK acts on the popup. Any other close type discards the text.
            if (PopupCloseType != PopupClose.OK)
                return;

            // The popup id chooses the handler; GOTO_PAGE is the only one handled here, so other
            // ids are ignored.
            switch (PopupId)
            {
                case "GOTO_PAGE":
                    GoToSelectedPage(PopupSelText.Trim());
                    break;

            }
        }

        //*******************************************************

        private void GoToSelectedPage(string selPage)
        {
            // Parses as a float so input like "12.7" is accepted and truncated to page 12; text
            // that does not parse is ignored.
            if (selPage == "") // nothing typed
                return;

            float fSelPage;
            if (!float.TryParse(selPage, out fSelPage))
                return;

            int pnum = (int)fSelPage;
            // Example with 120 pages: "0" goes to 1 and "500" goes to 120; with PageCount 0 the
            // result is 0, which LoadPageImage raises to 1.
            if (pnum < 1)
                pnum = 1;

            if (pnum > PageCount)
                pnum = PageCount;


            CurrentScript.PageNumber = pnum;
            LoadPageImage(CurrentScript.PageNumber);
        }

        //*******************************************************

        private void OnGoToPreviousPageClicked()
        {
            // Stops at page 1; no change and no reload at the ends.
            if (CurrentScript.PageNumber > 1)
            {
                CurrentScript.PageNumber--;
                LoadPageImage(CurrentScript.PageNumber);
            }
        }

        //*******************************************************

        private void OnGoToNextPageClicked()
        {
            // Stops at PageCount, the zip entry count.
            if (CurrentScript.PageNumber < PageCount)
            {
                CurrentScript.PageNumber++;
                LoadPageImage(CurrentScript.PageNumber);
            }
        }

        //*******************************************************
        // Give a warning when expiration is in three days.
        // Do not allow the display to continue if expired.
        // if too long since exchange with server, tell them and
        // make them exchange data
        //
        private async void CheckForExpirationWarning()
        {
            // Sample scripts skip both the server check and the expiry check.
            if (CurrentScript == null || CurrentScript.IsSample == "Y") return;

            // Check for max days out of sync with server
            string data = await ad.GetServerDataFromKey("", this, true);
            // A reply containing "SERVER FAIL" is split on ':' and its second part is shown as the
            // number of days since the last sync, then the user is sent to the refresh page.
            if (data.ToUpper().Contains("SERVER FAIL"))
            {
                string[] parts = data.Split(':');

                string msg = "You have not connected to the server in " + parts[1] + " days. Please validate your " +
                    "perusal by pressing the 'Refresh Script List' button on the next page.";
                await DisplayAlert("Server Connection", msg, "OK");
                ad.LeftMenu.Selected("mnuRefresh");   // Move to Refresh Scripts Page to exchange data
            }
            // Only check once a day
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // The date in yyyy-MM-dd form is stored on the script, so the expiry alerts appear at
            // most once per calendar day.
            if (CurrentScript.DateExpirationLastChecked == today) return;

            CurrentScript.DateExpirationLastChecked = today;

            // Check for expired script
            DateTime dtExpire;
            // An unparseable expiry date is treated as long past, so such a script counts as
            // expired.
            if (!DateTime.TryParse(CurrentScript.ExpirationDate, out dtExpire))
                dtExpire = new DateTime(2000, 1, 1);

            // The int cast truncates toward zero: 2.9 days left becomes 2 (warn), and 0.5 days
            // past becomes 0 (not yet expired).
            int daysToExpire = (int)(dtExpire - DateTime.Now).TotalDays;
            if (daysToExpire < 0)
            {
                await DisplayAlert("Script Expiration", CurrentScript.ProductionName + "\n Evaluation period has ended.", "OK");
                // Clears expired scripts and the current selection before going back to the
                // scripts list.
                ad.ClearExpiredScripts();
                ad.CurrentScriptCode = "";
                ad.CurrentScriptName = "";
                ad.LeftMenu.Selected("mnuScripts");   // Move to Scripts Page
                return;
            }
            // Warn of script is about to expire
            if (daysToExpire < 3)
            {
                await DisplayAlert("Script Expiration Warning", CurrentScript.ProductionName + "\n Evaluation period ends \n" + dtExpire.ToString("MMMM dd, yyyy"), "OK");
            }
        }


        //*******************************************************

        private void LoadPageImage(int pageNumber, bool onFormLoad = false)
        {
            if (pageNumber < 1)
                pageNumber = 1;

            if (onFormLoad)
                SetImageControlSizes();

            try
            {
                // Same naming scheme as extraction: pages are named by number with .png for
                // samples and .eif otherwise, for example page 7 of an encrypted script is
                // "7.eif".
                string ext = ad.CurrentScriptCode.StartsWith("SMP_") ? "png" : "eif";
                string ipagenum = pageNumber.ToString() + "." + ext;
                string imageFileName = Path.Combine(ad.PathScripts, ad.CurrentScriptCode, ipagenum);

                // If the page file is missing the previous image stays, but the page number is
                // still shown and saved below.
                if (File.Exists(imageFileName))
                {
                    if (ext == "eif")
                    {
                        FileInfo fi = new FileInfo(imageFileName);
                        byte[] fileData = new byte[fi.Length];
                        FileStream SourceStream = new FileStream(imageFileName, FileMode.Open, FileAccess.Read);
                        SourceStream.Read(fileData, 0, fileData.Length);
                        SourceStream.Close();
                        byte[] recData = Crypto.Decrypt(fileData, ad.CurrentEncryptionKey);
                        // Decrypts into memory only; the factory returns a new MemoryStream over
                        // the same bytes on each call, so the image can be read more than once.
                        ScriptPageImg.Source = ImageSource.FromStream(() => { return new MemoryStream(recData, 0, recData.Length); });
                    }
                    else
                    {
                        ScriptPageImg.Source = ImageSource.FromFile(imageFileName);
                    }
                }

                // In landscape the page is taller than the view, so the scroll is reset to the top
                // while the horizontal offset is kept.
                if (ImageScroller.Width > ImageScroller.Height) // Landscape mode

                {
                    double offset = ImageScroller.ScrollX;
                    ImageScroller.ScrollToAsync(offset, 0, false);
                }

                // Show page number in page count box
                ShowPageNumber(pageNumber);
                // Saves the page number and section bookmarks after each page change.
                ad.PerusalInfo.PostScriptInfo(CurrentScript);
            }
            catch (Exception ex)
            {
                // Any failure reading, decrypting or scrolling is reported as an alert instead of
                // ending the page.
                DisplayAlert("Script Error", ex.Message, "OK");
            }
        }

        //*******************************************************
    }
}
