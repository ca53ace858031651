/*
 * Shows the company's legal HTML in a WebView, followed by a label and two buttons that open the
 * privacy and terms URLs in the device browser. Links in the HTML that start with "http" are also
 * opened externally, and the WebView cancels its own navigation to them; other URLs load inside
 * the view.
 */
namespace priroVan
{
    using System;
    using Xamarin.Forms;

    public class LegalPage : RightMenuWithPopupsPage
    {
        AppData ad = AppData.Instance;

        public LegalPage()
        {
            this.Title = "Legal";

            string fileName = "";

            StackLayout stackLayout = new StackLayout { Padding = 5, BackgroundColor = Color.White };

            WebView webView = new WebView();
            // The page source is the company-specific resource path that Utils returns for this
            // file name.
            fileName = Utils.GetCompanyResource("LegalPage.html");
            webView.Source = new UrlWebViewSource { Url = fileName };

            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            webView.VerticalOptions = LayoutOptions.FillAndExpand;

            Label lblPrivacyTerms = new Label
            {
                Text = ad.CompanyBrandOptions.LegalPrivacyTermsText,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            Button btnPrivacyPolicy = new Button { Text = ad.CompanyBrandOptions.ButtonPrivacyLabel, HorizontalOptions = LayoutOptions.CenterAndExpand };
            // The single-letter codes choose the URL in HtmlButtonPressed: "T" means terms, and
            // anything else means privacy.
            btnPrivacyPolicy.Command = new Command(() =>
            {
                HtmlButtonPressed("P");
            });

            Button btnTermsOfUse = new Button { Text = ad.CompanyBrandOptions.ButtonTermsLabel, HorizontalOptions = LayoutOptions.CenterAndExpand };
            btnTermsOfUse.Command = new Command(() =>
            {
                HtmlButtonPressed("T");
            });

            Utils.FormatButton(btnPrivacyPolicy, Color.White);
            Utils.FormatButton(btnTermsOfUse, Color.White);

            StackLayout stackButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 0
            };
            stackButtons.Children.Add(btnPrivacyPolicy);
            stackButtons.Children.Add(btnTermsOfUse);

            stackLayout.Children.Add(webView);
            stackLayout.Children.Add(lblPrivacyTerms);
            stackLayout.Children.Add(stackButtons);

            Content = stackLayout;

            // StartsWith("http") matches both http and https. A URL that fails to parse is
            // ignored, but navigation is still cancelled, so the WebView stays on the legal page.
            webView.Navigating += (object s, WebNavigatingEventArgs e) => {
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        var uri = new Uri(e.Url);
                        Device.OpenUri(uri);
                    }
                    catch (Exception)
                    {
                    }
                    e.Cancel = true;
                }
            };
        }

        /// <summary>
        /// Logs the page width and the requested type, then opens the chosen brand URL in the
        /// device browser; "T" picks the terms URL, and any other value picks the privacy URL.
        /// </summary>
        void HtmlButtonPressed(string htmlType)
        {
            System.Console.WriteLine("Screen Width: {0}", CurrentPageWidth);
            System.Console.WriteLine("Show HTML for {0}", htmlType);
            string url = (htmlType == "T") ? ad.CompanyBrandOptions.ButtonTermsUrl : ad.CompanyBrandOptions.ButtonPrivacyUrl;
            var uri = new Uri(url);
            Device.OpenUri(uri);
        }

    }
}
