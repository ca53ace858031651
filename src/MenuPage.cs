/*
 * Builds the side menu as a table of tappable rows and turns a tap into a new detail page. Each
 * MenuCell carries a menu id and its host MenuPage; OnTapped passes the id to MenuPage.Selected.
 * Selected first asks a RightMenuWithPopupsPage whether it may be left, sends a script-view
 * request to the script list when no usable script exists, then builds the page for the id and
 * shows it as the master-detail's detail inside a fresh navigation bar. The menu holds AppData and
 * the master-detail page from its constructor, and lets callers add or remove the demo row and
 * relabel the refresh row from the script count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;



namespace priroVan
{
    /// <summary>
    /// One menu row: an optional icon followed by a bold label in a horizontal stack, with a fixed
    /// height of 55.
    /// </summary>
    public class MenuCell : ViewCell
    {
        Label label;
        Image rowImg;
        /// <summary>
        /// Passed unchanged to Host.Selected on tap, where it picks the page to open.
        /// </summary>
        string _menuId;
        string _imageName;
        public string Text
        {
            get
            {
                return (label.Text);
            }
            set
            {
                label.Text = value;
            }
        }
        public string MenuID
        {
            get
            {
                return (_menuId);
            }
            set
            {
                _menuId = value;
            }
        }
        /// <summary>
        /// Write-only; the value is an embedded resource name such as
        /// "priroVan.Assets.mnuAbout.png".
        /// </summary>
        public string RowImg
        {
            set
            {
                _imageName = value;
                // The source is replaced on every assignment, so setting a new name swaps the
                // icon. The image goes in at index 0 so it sits before the label, and only while
                // it has no parent, so a second assignment does not add it twice.
                rowImg.Source = ImageSource.FromResource(_imageName);
                // An object initializer sets the image after the constructor has built the row.
                if (_imageName != "" && _imageName != null && rowImg.Parent == null)
                {
                    ((StackLayout)View).Children.Insert(0, rowImg);
                }

            }
        } 
        /// <summary>
        /// Starts null; a cell without a host ignores taps.
        /// </summary>
        public MenuPage Host { get; set; }
        public MenuCell()
        {
            Host = null;
            label = new Label
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                TextColor = AppData.ColorMenuText,
            };
            label.FontFamily = "Bold helvetica";

            rowImg = new Image
            {
                WidthRequest = 24
            };
            var layout = new StackLayout
            {
                BackgroundColor = AppData.ColorMenuBackground,
                Padding = new Thickness(6, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            if (_imageName != "" && _imageName != null)
            {
                layout.Children.Add(rowImg);
            }
            layout.Children.Add(label);

            View = layout;
            Height = 55;
        }
        /// <summary>
        /// The base handler runs first, then the menu id goes to the host menu.
        /// </summary>
        protected override void OnTapped()
        {
            base.OnTapped();
            if (Host != null)
            {
                Host.Selected(_menuId);
            }
        }



    }

    /// <summary>
    /// Side menu page with the application's navigation entries.
    /// </summary>
    public class MenuPage : ContentPage
    {
        private MasterDetailPage MasterDetail;
        private AppData ad;

        private TableView MainTableView;
        /// <summary>
        /// The last page Selected put into the detail; null at start, so the start page chosen by
        /// App is never asked whether it can be left.
        /// </summary>
        private ContentPage CurrentContent = null;

        /// <summary>
        /// The only section of the table; the developer row is added to or removed from it after
        /// construction.
        /// </summary>
        private TableSection MenuItems;
        /// <summary>
        /// Non-null exactly while the demo row is in the section, which keeps adding and removing
        /// it paired.
        /// </summary>
        private MenuCell MenuDeveloperOptions;
        /// <summary>
        /// Kept so SetRefreshScriptCaption can relabel this row later.
        /// </summary>
        private MenuCell MenuRefreshScripts;


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Adds the demo entry once, and only while the section holds fewer than seven cells.
        /// </summary>
        public void AddDeveloperPage()
        {
            if (MenuDeveloperOptions == null && MenuItems.Count < 7)
            {
                MenuDeveloperOptions = new MenuCell
                {
                    Text = "Demo Right Menu",
                    Host = this,
                    MenuID = "mnuDemoRightMenu",
                    RowImg = "priroVan.Assets.mnuAbout.png"
                };
                // Appended at the end, below About and the optional Legal row. With Legal present
                // the section holds six cells, so six is under seven and the row is added; after
                // that the null check blocks a second add.
                MenuItems.Add(MenuDeveloperOptions);
            }

        }
        public void RemoveDeveloperPage()
        {
            // Removing twice is a no-op, and clearing the field lets AddDeveloperPage add the row
            // again.
            if (MenuDeveloperOptions != null)
            {
                MenuItems.Remove(MenuDeveloperOptions);
                MenuDeveloperOptions = null;
            }


        }
        public void SetRefreshScriptCaption()
        {
            // With zero scripts the row reads "Register Device", with one or more it reads
            // "Refresh Script List"; both open the same page.
            int n = ad.PerusalInfo.Scripts.Count;
            string caption = (n == 0) ? "Register Device" : "Refresh Script List";
            MenuRefreshScripts.Text = caption;

        }


        public MenuPage(MasterDetailPage masterDetailPage)
        {
            ad = AppData.Instance;
            MasterDetail = masterDetailPage;
            Title = "e-scripts";

            Icon = "slideout.png";

            Label captionLabel = new Label
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                TextColor = AppData.ColorMenuText,
                Text = "e-scripts",
                FontSize = 28
            };
            // A non-empty product name replaces the default "e-scripts" heading.
            if (ad.ProductName != "")
            {
                captionLabel.Text = ad.ProductName;
            }

            Label tmLabel = new Label
            {
                TextColor = AppData.ColorMenuText,
                Text = "™",
                FontSize = 18
            };

            var headerLayout = new StackLayout
            {
                BackgroundColor = AppData.ColorMenuBackground,
                Padding = new Thickness(6, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children = { captionLabel, tmLabel }
            };

            // Rows appear in the order they are added: View Script, Available Scripts, refresh,
            // Tutorial, About, then Legal if configured.
            MenuItems = new TableSection();
            MenuCell item0 = new MenuCell
            {
                Text = "View Script",
                Host = this,
                MenuID = "mnuViewPdf",
                RowImg = "priroVan.Assets.mnuAbout.png"
            };
            MenuItems.Add(item0);

            MenuCell item1 = new MenuCell
            {
                Text = "Available Scripts",
                Host = this,
                MenuID = "mnuScripts",
                RowImg = "priroVan.Assets.mnuDownloadScript.png"
            };
            MenuItems.Add(item1);

            MenuRefreshScripts = new MenuCell
            {
                Text = "mnuRefresh",
                Host = this, 
                MenuID = "mnuRefresh",
                RowImg = "priroVan.Assets.mnuWebSetup.png"
            };
            MenuItems.Add(MenuRefreshScripts);

            MenuCell item3 = new MenuCell
            {
                Text = "Tutorial",
                Host = this,
                MenuID = "mnuTutorial",
                RowImg = "priroVan.Assets.mnuAbout.png"
            };
            MenuItems.Add(item3);

            MenuCell item4 = new MenuCell
            {
                Text = "About",
                Host = this,
                MenuID = "mnuAbout",
                RowImg = "priroVan.Assets.mnuAbout.png"
            };
            MenuItems.Add(item4);

            // The Legal row exists only when a legal HTML file is configured.
            if (ad.LegalTabHtmlFile != "")
            {
                MenuCell item5 = new MenuCell
                {
                    Text = "Legal",
                    Host = this,
                    MenuID = "mnuLegal"
                };
                item5.RowImg = "priroVan.Assets.mnuAbout.png";
                MenuItems.Add(item5);
            }
            TableRoot tableRoot = new TableRoot("Table Root");
            tableRoot.Add(MenuItems);

            MainTableView = new TableView()
            {
                Root = tableRoot,
                Intent = TableIntent.Menu,
                BackgroundColor = AppData.ColorMenuBackground
            };

            // The outer stack uses the nav tint as background; top padding is 20 on every
            // platform.
            var fullLayout = new StackLayout
            {
                BackgroundColor = AppData.ColorNavTint,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, Device.OnPlatform(20, 20, 20), 20, 20),
                Children =
                {
                    headerLayout,
                    MainTableView
                }
            };

            Content = fullLayout;

            // Runs last because it needs MenuRefreshScripts to exist; it replaces the placeholder
            // text "mnuRefresh".
            SetRefreshScriptCaption();
        }
        public void Selected(string item)
        {
            Console.WriteLine(item);
            ContentPage NewPage = null;

            // If the current page refuses to be left, the tap is ignored and the menu stays open.
            if ((CurrentContent is RightMenuWithPopupsPage))
            {
                RightMenuWithPopupsPage rmpp = (RightMenuWithPopupsPage)CurrentContent;
                bool ok = rmpp.OkToLeavePage();
                if (!ok)
                {
                    return;
                }
            }

            // Viewing needs a chosen script whose file exists; otherwise the request becomes the
            // script list. Names containing "SMP_" skip the file check. Example: CurrentScriptCode
            // "" gives item "mnuScripts", so AvailableScriptsPage opens.
            if (item == "mnuViewPdf")
            {
                if (ad.CurrentScriptCode == "")
                {
                    item = "mnuScripts";
                }
                else
                {
                    string fileName = ad.GetScriptFileName(ad.CurrentScriptCode);
                    if (!fileName.Contains("SMP_") && !System.IO.File.Exists(fileName))
                    {
                        item = "mnuScripts";
                    }
                }
            }

            // An id with no case leaves NewPage null, so neither the detail nor the menu state
            // changes.
            switch (item)
            {
                case "mnuScripts":
                    NewPage = new AvailableScriptsPage();
                    break;

                case "mnuRefresh":
                    NewPage = new AuthorizeScriptsPage();
                    break;

                case "mnuAbout":
                    NewPage = new AboutPage();
                    break;
                case "mnuTutorial":
                    NewPage = new TutorialPage();
                    break;
                case "mnuViewPdf":
                    NewPage = new ViewImagesPage();
                    break;
                case "mnuDemoRightMenu":
                    NewPage = new DemoRightMenuPage();
                    break;
                case "mnuWelcome":
                    NewPage = new WelcomePage();
                    break;
                case "mnuLegal":
                    NewPage = new LegalPage();
                    break;
            }

            // Every selection builds a new page and navigation stack, dropping the previous detail
            // and its history; IsPresented false closes the menu.
            if (NewPage != null)
            {
                CurrentContent = NewPage;

                Xamarin.Forms.NavigationPage NavPage = new Xamarin.Forms.NavigationPage(NewPage);

                NavPage.BarBackgroundColor = AppData.ColorNavTint;
                NavPage.BarTextColor = AppData.ColorNavBarText;

                MasterDetail.Detail = NavPage;
                MasterDetail.IsPresented = false;

            }
        }

    }
}
