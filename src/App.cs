/*
 * Builds the app's root screen: a master-detail page with the side menu as master and a navigation
 * stack as detail. The shared AppData instance is initialized first, because the menu's
 * constructor reads product name, legal file and script list from it. The menu is stored on
 * AppData before the developer entry is added, since that call goes through the stored reference.
 * Developer mode changes both the start page and the menu contents.
 */
using Xamarin.Forms;

using Newtonsoft.Json;

namespace priroVan
{
    public class App : Xamarin.Forms.Application
    {
        public App()
        {
            // The whole page tree is built once, when the application object is constructed.
            MainPage = GetMainPage();
        }

        public static Page GetMainPage()
        {
            AppData ad = AppData.Instance;
            ad.Initialize();

            MasterDetailPage masterDetailPage = new MasterDetailPage();
            // The swipe that opens the menu is off on iOS and on everywhere else, so there the
            // menu opens only through its toolbar icon.
            if (Device.OS == TargetPlatform.iOS)
            {
                masterDetailPage.IsGestureEnabled = false;
            }
            else
            {
                masterDetailPage.IsGestureEnabled = true;
            }

            masterDetailPage.Master = new MenuPage(masterDetailPage);
            masterDetailPage.MasterBehavior = MasterBehavior.Popover;
            // Must be set before the AddDeveloperPage call below, which reaches the menu through
            // ad.LeftMenu.
            ad.LeftMenu = (MenuPage)masterDetailPage.Master;


            NavigationPage nav = null;
            // Developer mode starts on the legal page instead of the landing page.
            if (ad.DeveloperMode)
            {
                nav = new NavigationPage(new LegalPage());
            }
            else
            {
                nav = new NavigationPage(new LandingPage());
            }

            nav.BarBackgroundColor = AppData.ColorNavTint;
            nav.BarTextColor = AppData.ColorNavBarText;
            // MenuPage.Selected later replaces this detail with a new NavigationPage using the
            // same bar colors.
            masterDetailPage.Detail = nav;

            if (ad.DeveloperMode)
            {
                ad.LeftMenu.AddDeveloperPage();
            }

            return masterDetailPage;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }
        protected override void OnResume()
        {
            // Handle when your app resumes

        }
    }
}
