/*
 * Builds the welcome page: a logo, the branded landing HTML and a button that opens the tutorial
 * through the left menu. Each time the page appears, it starts a silent server check without
 * awaiting it.
 */
using System;

using Xamarin.Forms;


namespace priroVan
{
	/// <summary>
	/// Landing page.
	/// </summary>
	public class LandingPage : RightMenuWithPopupsPage
	{
		AppData ad = AppData.Instance;


		public LandingPage ()
		{
			this.Title = "Welcome";

			BuildPageLayout ();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Silent mode ignores the empty key and reads the stored activation code instead. The
			// returned task is not awaited, so the page does not wait for the check.
			ad.GetServerDataFromKey ("", this, true);
		}



		private void BuildPageLayout ()
		{
			var al = new RelativeLayout () {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = AppData.ColorPageBackground
			};


			var img = new Image {
				Aspect = Aspect.AspectFit,
				HeightRequest = 100
			};

			img.Source = ImageSource.FromResource ("priroVan.Assets.landing_logo.png");

			var btn = new Button {
				Text = "    View Tutorial    ",
				BackgroundColor = AppData.ColorButtons,
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.Center
			};

            btn.Clicked += ViewTutorial;

            var wvLanding = new Xamarin.Forms.WebView();
			wvLanding.BackgroundColor = Color.Aqua;
			// The branded LandingPageText is inserted unescaped between this header and the
			// footer, so it can carry HTML markup.
			string header = "<!DOCTYPE html> <html> <head> <style>" +
								"#info  {" +
								"text-align:center;" +
								"font-family:Arial, Helvetica, Verdana, sans-serif;" +
								"} " +
							"</style>" +
							"</head>" +
							"<body>" +
							"<div id='info'>";
			string footer = "</div></body></html>";

			wvLanding.Source = new HtmlWebViewSource { Html = header + ad.LandingPageText + footer };
			wvLanding.HorizontalOptions = LayoutOptions.FillAndExpand;
			wvLanding.VerticalOptions = LayoutOptions.FillAndExpand;
			var imageHeight = 100;
			// Company "103" gets a taller logo, and the web view's top position follows it.
			if (ad.CompanyNum == "103") {
				imageHeight = 130;
			}

			al.Children.Add (img,
				Constraint.Constant (15),
				Constraint.Constant (20),
				Constraint.RelativeToParent ((parent) => {
					return parent.Width - 30;
				}),
				Constraint.Constant(imageHeight)
				);

			// The web view starts 10 below the logo. With a 100-high logo it starts at 130, and on
			// an 800-high page it is 600 high.
			al.Children.Add (wvLanding,
				Constraint.Constant (15),
				Constraint.Constant (20+imageHeight+10),
				Constraint.RelativeToParent ((parent) => {
					return parent.Width - 30;
				}),
				Constraint.RelativeToParent ((parent) => {
					return parent.Height - 200;
				})
			);

			// The button sits 60 above the bottom with a height of 40, spanning the full width
			// less 15 on each side.
			al.Children.Add (btn,
				Constraint.Constant (15),
				Constraint.RelativeToParent ((parent) => {
					return parent.Height - 60;
				}),
				Constraint.RelativeToParent ((parent) => {
					return parent.Width - 30;
				}),
				Constraint.Constant (40)
			);

			this.DetailArea = al;
		}

		private void ViewTutorial (object sender, EventArgs e)
		{
			ad.LeftMenu.Selected ("mnuTutorial");
		}
	}
}
