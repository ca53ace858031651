/*
 * Shows one selectable row in a popup list: the title on the left and a small checkmark on the
 * right. The checkmark is visible only while the bound SelectableItem's Selected is true, set
 * through a binding and again directly whenever the binding context changes.
 */
using System;
using Xamarin.Forms;


namespace priroVan
{
    class PopupSelectTextCell : Xamarin.Forms.ViewCell
    {
        private Label name;
        private Image CheckmarkImage;
        private StackLayout layout;

        public PopupSelectTextCell()
        {

            name = new Label() {
                YAlign = TextAlignment.End,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = AppData.ColorMenuText,
                Font = Font.OfSize("Helvetica", 14) };

            // The binding keeps the label in step with later Title changes on the item.
            name.SetBinding(Label.TextProperty, "Title");
            CheckmarkImage = new Image
            {
                WidthRequest = 12,
                HeightRequest = 12,
                Source = ImageSource.FromResource("priroVan.Assets.check.png"),
                HorizontalOptions=LayoutOptions.EndAndExpand,
            };
            // Ties checkmark visibility to the item's Selected, so the mark appears or disappears
            // as that value changes.
            CheckmarkImage.SetBinding(Image.IsVisibleProperty, new Binding { Path = "Selected",Mode = BindingMode.TwoWay });
            layout = new StackLayout()
            {
                BackgroundColor = AppData.ColorMenuBackground,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            layout.Children.Add(name);
            layout.Children.Add(CheckmarkImage);
            this.View = layout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type makes this cast throw an InvalidCastException.
            var data = (SelectableItem)this.BindingContext;
            Console.WriteLine("Tam-OnBindingContextChanged");

            // A null context leaves the row's current text and checkmark unchanged.
            if (data == null)
            {
                return;
            }
            name.Text = data.Title;
            // Sets visibility straight from the new item so the mark matches it at once.
            CheckmarkImage.IsVisible = data.Selected;
        }



    }

}
