/*
 * Shows a tutorial as a swipeable Syncfusion rotator of embedded images with a thumbnail strip at
 * the bottom. It builds one rotator item for each page number from 1 to AppData's PagesInTutorial.
 */
using Xamarin.Forms;
using Syncfusion.SfRotator.XForms;

namespace priroVan
{
    public class TutorialPage : RightMenuWithPopupsPage
    {

        SfRotator tutorRotator;

        private AppData Ad = AppData.Instance;

        public TutorialPage()
        {
            Title = "Tutorial";

            BuildPageLayout();
        }

        private void BuildPageLayout()
        {
            // Put Rotator Into A StackLayout
            StackLayout card = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            tutorRotator = new SfRotator { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            // showing navigation strip and its position
            tutorRotator.NavigationStripMode = NavigationStripMode.Thumbnail;
            tutorRotator.NavigationStripPosition = NavigationStripPosition.Bottom;

            // The range is inclusive of both ends: with PagesInTutorial 3, it loads
            // tutorial_1.png, tutorial_2.png and tutorial_3.png. A value of zero or less adds no
            // items.
            for (int i = 1; i <= Ad.PagesInTutorial; i++)
            {

                // Images come from embedded resources and are scaled with AspectFit, so the whole
                // picture stays visible inside the rotator.
                var img = new Image { Source = ImageSource.FromResource("tutorial_" + i.ToString() + ".png"), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit };

                SfRotatorItem rItem = new SfRotatorItem();

                rItem.ItemContent = img;

                tutorRotator.DataSource.Add(rItem);

            }

            card.Children.Add(tutorRotator);

            // Set Page Detail Area
            DetailArea = card;

        }

        protected override void OnSizeAllocated(double width, double height)
        {

            base.OnSizeAllocated(width, height);

            // The rotator's height is set to the full page height on every size allocation, so it
            // follows rotations and other size changes.
            tutorRotator.HeightRequest = height;

        }

    }

}
