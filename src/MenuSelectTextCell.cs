/*
 * Shows one list row with an icon and a title for a bound SelectableItem. The title comes from a
 * "Title" binding and is also copied when the binding context changes; the icon is set only when
 * the item supplies one.
 */
using Xamarin.Forms;


namespace priroVan
{
    class MenuSelectTextCell : Xamarin.Forms.ViewCell
    {
        private Label name;
        private StackLayout layout;
        private Image icon;

        public MenuSelectTextCell()
        {
            name = new Label() { YAlign = TextAlignment.End, TextColor = AppData.ColorMenuText, Font = Font.OfSize("Helvetica", 14) };
            icon = new Image
            {
                WidthRequest = 20,
                Source = "",
            };


            // The binding keeps the label in step with later Title changes, beyond the copy made
            // in OnBindingContextChanged.
            name.SetBinding(Label.TextProperty, "Title");
            layout = new StackLayout()
            {
                BackgroundColor = AppData.ColorMenuBackground,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            layout.Children.Add(icon);
            layout.Children.Add(name);
            this.View = layout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type makes this cast throw an InvalidCastException.
            var data = (SelectableItem)this.BindingContext;

            if (data != null)
            {
                // With no RowImg the icon keeps its current source, which starts empty.
                if (data.RowImg != null)
                {
                    icon.WidthRequest = 20;
                    icon.Source = data.RowImg;
                }

                name.Text = data.Title;

            }

        }
    }
}
