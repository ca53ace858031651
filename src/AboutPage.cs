/*
 * Shows an About screen: a web view fills the page with the company's AboutUs.html resource, and a
 * label below it shows the app version and build number. Links that lead out to the web open in
 * the device browser instead of inside the page.
 */
using System;
using Xamarin.Forms;

namespace priroVan
{
    public class AboutPage : RightMenuWithPopupsPage
    {
        private AppData ad = AppData.Instance;

        public AboutPage()
        {
            string path = "";
            Title = "About";

            // Put Controls In A StackLayout
            StackLayout card = new StackLayout { Padding = 5 };

            path = Utils.GetCompanyResource("AboutUs.html");

            Label lbl = new Label();
            lbl.Text = "Version: " + ad.AppVersion + " (" + ad.AppBuildNo + ")";

            WebView wb = new WebView();

            // The resource path from Utils.GetCompanyResource is loaded as a URL, so it must be in
            // a form the web view accepts.
            wb.Source = new UrlWebViewSource
            {
                Url = path
            };

            wb.HorizontalOptions = LayoutOptions.FillAndExpand;
            wb.VerticalOptions = LayoutOptions.FillAndExpand;

            // The web view is added before the label, so the version label stays at the bottom
            // under the expanding web view.
            card.Children.Add(wb);
            card.Children.Add(lbl);

            // Build The Page
            Content = card;

            // Only URLs that begin with "http" (which includes https) are handed to the device
            // browser and cancelled here. Any other scheme keeps loading inside the web view.
            wb.Navigating += (s, e) => {

                // Are We Navigating Out To The Web?
                if (e.Url.StartsWith("http"))
                {
                    // If the URL cannot be parsed or opened, the error is ignored, and the
                    // navigation is still cancelled below.
                    try
                    {
                        var uri = new Uri(e.Url);

                        // Push A Browser Instance
                        Device.OpenUri(uri);
                    }
                    catch (Exception)
                    {
                    }

                    // No Further Processing
                    e.Cancel = true;

                }
            };

        }

    }
}
