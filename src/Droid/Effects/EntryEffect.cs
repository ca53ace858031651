/*
 * Android effect exported as "EntryEffect", in the "MyLines" group declared by the assembly
 * attribute, that swaps a native text field's background for the entry_bkgrd drawable resource
 * when attached.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using priroVan.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(EntryEffect), "EntryEffect")]

namespace priroVan.Droid.Effects
{
    public class EntryEffect : PlatformEffect
    {
        Android.Graphics.Color backgroundColor;

        protected override void OnAttached()
        {
            try
            {
                // A control that is not an EditText makes this cast throw. The catch logs the
                // message and leaves the control unchanged.
                EditText ctrl = (EditText)Control;
                ctrl.SetBackgroundResource(Resource.Drawable.entry_bkgrd);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Cannot set property on attached control. Error: {ex.Message}");
            }
        }

        protected override void OnDetached()
        {

        }
    }
}
