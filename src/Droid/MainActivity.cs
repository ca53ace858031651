/*
 * Android enters here: base activity setup runs first, then Xamarin.Forms is initialized with this
 * activity and the shared App loads.
 */
using Android.App;
using Android.OS;

namespace priroVan.Droid
{
    [Activity(Label = "priroVan", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
