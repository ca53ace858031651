/*
 * Builds a page whose detail area holds a single "Test Create Images" button. It also builds a
 * separate popup layout of status labels and a progress bar, positioned with RelativeLayout
 * constraints.
 */
using System;
using Xamarin.Forms;
using Appracatappra.ActionComponents.ActionDownloadManager;

namespace priroVan
{
    public class WelcomePage: RightMenuWithPopupsPage
    {
        private Button testDownloadButton;
        private Button testCreateImageButton;
        private Label actionLabel;
        private Label nameLabel;
        private ProgressBar progressBar;
        private Label progressLabel;
        private RelativeLayout UserPopup;

        private AppData ad = AppData.Instance;

        public WelcomePage()
        {
            Title = "Welcome Page";

            BuildPageLayout();
            BuildUserPopup();
        }

        private void BuildPageLayout()
        {
            // Put Controls In A StackLayout
            StackLayout card = new StackLayout { Padding = 10, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            // The button fills the width and sits at the top of the padded stack.
            testCreateImageButton = new Button()
            {
                Text = "Test Create Images",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            card.Children.Add(testCreateImageButton);

            // Set Page Detail Area
            DetailArea = card;

        }

        private void BuildUserPopup()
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
            // Each child starts 15 units from the left, with a width of parent.Width - 30 and a
            // height of 30, which leaves equal 15-unit margins on both sides.
            UserPopup.Children.Add(actionLabel, Constraint.Constant(15), Constraint.Constant(10), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            nameLabel = new Label()
            {
                Text = "<FileName>",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The name label sits at y 30, just under the "Downloading..." label at y 10.
            UserPopup.Children.Add(nameLabel, Constraint.Constant(15), Constraint.Constant(30), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            progressLabel = new Label()
            {
                Text = "0%",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // The progress label is placed at y 80, above the progress bar at y 120.
            UserPopup.Children.Add(progressLabel, Constraint.Constant(15), Constraint.Constant(80), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

            progressBar = new ProgressBar()
            {
                Progress = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The bar starts at 0 progress, and its width also tracks the parent width minus 30.
            UserPopup.Children.Add(progressBar, Constraint.Constant(15), Constraint.Constant(120), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - 30;
            }), Constraint.Constant(30));

        }


    }
}
