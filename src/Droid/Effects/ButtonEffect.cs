/*
 * Android effect, registered under the group "MyLines" as "ButtonEffect", that restyles a native
 * button when attached and then reacts to property changes on the Forms element. OnAttached stores
 * the highlight color and makes the existing background transparent. OnElementPropertyChanged
 * later compares against that stored color to toggle the background on focus changes. Any
 * exception in either method is written to the console instead of propagating.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using priroVan.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Android.Widget.Button;
using Color = Android.Graphics.Color;

[assembly: ResolutionGroupName("MyLines")]
[assembly: ExportEffect(typeof(ButtonEffect), "ButtonEffect")]

namespace priroVan.Droid.Effects
{
    public class ButtonEffect : PlatformEffect
    {
        Color backgroundColor;

        protected override void OnAttached()
        {
            try
            {
                backgroundColor = Color.LightGreen;
                Control.Background.SetAlpha(0);

                // The cast throws if the control is not an Android Button. The catch then logs it,
                // but the background has already been made transparent.
                Button btn = (Button)Control;
                btn.Gravity = GravityFlags.Center;
                btn.SetPadding(1, 1, 1, 1);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Cannot set property on attached control. Error: {ex.Message}");
            }
        }

        protected override void OnDetached()
        {

        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            try
            {
                System.Console.WriteLine("Args:" + args.PropertyName);
                // Toggles on each IsFocused change. A ColorDrawable background equal to the stored
                // color turns black. Anything else turns light green, including a
                // non-ColorDrawable background, where the null-conditional yields null.
                if (args.PropertyName == "IsFocused")
                {
                    // set new background color  
                    if ((Control.Background as ColorDrawable)?.Color == backgroundColor)
                        Control.SetBackgroundColor(Color.Black);
                    else
                        Control.SetBackgroundColor(backgroundColor);
                }
                if (args.PropertyName == "Text")
                {
                    Button btn = (Button)Control;
                    // Uppercases the native button text on each Text change, so "ok" becomes "OK".
                    btn.Text = btn.Text.ToUpper();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Cannot set property on attached control. Error: {ex.Message}");
            }
        }
    }
}
