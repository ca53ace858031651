// The ids that aapt gives the resources under Droid/Resources, as the Android build writes them.
namespace priroVan.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int entry_bkgrd = 0x7f020000;
        }
    }
}
