// Replacement for Syncfusion's SfRotator (not served here): a Xamarin.Forms view that holds DataSource and shows each
// item's ItemContent, one after another.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
	public enum NavigationStripMode { Thumbnail, Dots }

	public enum NavigationStripPosition { Bottom, Top, Left, Right }

	public class SfRotatorItem
	{
		public View ItemContent { get; set; }
	}

	public class SfRotator : StackLayout
	{
		public NavigationStripMode NavigationStripMode { get; set; }
		public NavigationStripPosition NavigationStripPosition { get; set; }
		public ObservableCollection<SfRotatorItem> DataSource { get; } = new ObservableCollection<SfRotatorItem>();

		public SfRotator()
		{
			DataSource.CollectionChanged += (sender, e) =>
			{
				Children.Clear();
				foreach (SfRotatorItem item in DataSource)
				{
					Children.Add(item.ItemContent);
				}
			};
		}
	}
}
