using System.ComponentModel;

namespace priroVan
{
    /// <summary>
    /// One row of a right menu or popup list. The cells bind Title and Selected, so both tell
    /// their bindings when they change and a ticked row shows its checkmark at once.
    /// </summary>
    public class SelectableItem : INotifyPropertyChanged
    {
        string title;
        bool selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public int SelPos { get; set; }
        public string RowImg { get; set; }

        public string Title
        {
            get { return title; }
            set { title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected))); }
        }
    }
}
