/*
 * Static helpers for the Xamarin.Forms Android app: asset paths, image bounds, alert popups, file
 * copying, date, time and key=value string handling, and styling of buttons and entries. None of
 * them keeps state between calls. The styling helpers change nothing on platforms other than
 * Android, and the popup helpers return before the alert is dismissed.
 */
using Xamarin.Forms;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.IO;

namespace priroVan
{
	public static class Utils
	{
		public static string GetCompanyResource(string filename)
		{
			string ret = "";
			ret = System.IO.Path.Combine("file:///android_asset/", filename);
			return ret;
		}

		/// <summary>
		/// InJustDecodeBounds makes DecodeFile read only the image header and fill OutWidth and
		/// OutHeight without allocating pixels.
		/// </summary>
		public static Size GetImageSize(string fileName)
		{
			Android.Graphics.BitmapFactory.Options options = 
				new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
			Android.Graphics.BitmapFactory.DecodeFile(fileName, options);
			return new Size((double)options.OutWidth, (double)options.OutHeight);
		}

		/// <summary>
		/// async void means callers cannot await it, so code after the call runs while the alert is
		/// still showing.
		/// </summary>
		public static async void DisplayPopup(string title, string message, string cancel)
		{
			await Application.Current.MainPage.DisplayAlert(title, message, cancel);
		}	

		/// <summary>
		/// Logs on Android, then shows an alert titled with the error code. Its body is the
		/// optional progress line followed by the exception message. Without a main page it only
		/// logs.
		/// </summary>
		public static async void DisplayException(System.Exception e, string ErrorCode, string OptionalCode = "")
		{
			if (Device.OS == TargetPlatform.Android)
			{
				if (e == null)
				{
					System.Console.WriteLine("Exception: " + ErrorCode);
				}
				else
				{
					System.Console.WriteLine("Exception: " + ErrorCode + "  --> " +  e.Message);
				}
			}
			Page p = Application.Current.MainPage;
			if (p != null)
			{
				string op = "";
				if (OptionalCode != "")
				{
					op += "Progress: " + OptionalCode + "\n";
				}
				if (e != null)
				{
					op += e.Message;
				}
				await p.DisplayAlert("Exception: " + ErrorCode, op, "OK");
			}
			else
			{
				System.Console.WriteLine ("Exception: " + ErrorCode + " : " + (e != null ? e.Message : ""));
			}
		}

		/// <summary>
		/// Copies in 1 KB chunks until Read returns 0; File.Create overwrites an existing target.
		/// </summary>
		public static void CopyFile(string srcName, string targName)
		{

			using (Stream sourceStream = File.OpenRead(srcName))
			{
				using (Stream destinationStream = File.Create(targName))
				{
					byte[] buffer = new byte[1024];
					int bytesRead;

					while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						destinationStream.Write(buffer, 0, bytesRead);
					}
				}
			}
		}

		/// <summary>
		/// The empty label fills and expands across the free width, pushing vw to the right edge of
		/// the row.
		/// </summary>
		public static StackLayout GetRightJustifiedView(View vw)
		{
			StackLayout dh = new StackLayout 
			{ Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Spacing = 0};
			Label dl = new Label 
			{ 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				Text = ""};
			dh.Children.Add (dl);
			dh.Children.Add (vw);
			return dh;
		}

		/// <summary>
		/// Returns an empty string when TryParse fails; parsing and formatting use the current
		/// culture.
		/// </summary>
		public static string FormatDate(string dateTime, string format)
		{
			string ret = "";
			DateTime dt;
			if (DateTime.TryParse(dateTime, out dt))
			{
				ret = dt.ToString(format);
			}
			return ret;
		}

		/// <summary>
		/// Current time converted to the America/New_York zone. The 24-hour year-first format makes
		/// stamps sort in time order as strings. FindSystemTimeZoneById throws if the device lacks
		/// that id.
		/// </summary>
		public static string TimeStamp()
		{
			DateTime dtParsed = System.TimeZoneInfo.ConvertTime(DateTime.Now, System.TimeZoneInfo.FindSystemTimeZoneById("America/New_York"));
			string sTime = dtParsed.ToString("yyyy-MM-dd HH:mm:ss");
			return sTime;
		}

		public static bool IsPortrait(Page p)
		{
			return p.Width < p.Height;
		}

		/// <summary>
		/// Case-insensitive prefix match on "key=" that keeps the last match, so
		/// ["Mode=a","mode=b"] with key "MODE" gives "b"; a null list or no match gives defVal.
		/// </summary>
		public static string GetValForKey(List<string> items, string key, string defVal = "")
		{
			string ret = defVal;
			if (items != null)
			{
				foreach (string s in items)
				{
					if (s.StartsWith(key + "=",StringComparison.CurrentCultureIgnoreCase))
					{
						int len = key.Length + 1;
						ret = s.Substring(len);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Sets background, size 14 and upper-case text, applies the blue text color unless options
		/// is "TC", then attaches the effect resolved by name.
		/// </summary>
		public static void FormatButton(Button btn, Color bg, string options = "")
		{
			if (btn == null)
			{
				return;
			}

			if (Device.OS != TargetPlatform.Android)
			{
				return;               
			}

			btn.BackgroundColor = bg;
			btn.FontSize = 14;
			// The null-conditional keeps a null Text null instead of throwing.
			btn.Text = btn.Text?.ToUpper();
			if (options != "TC")
			{
				btn.TextColor = Color.FromRgb(52, 152, 218);
			}

			Effect buttonEffect = Effect.Resolve("MyLines.ButtonEffect");
			if (buttonEffect != null)
			{
				btn.Effects.Add(buttonEffect);
			}
		}

		/// <summary>
		/// Options are compared exactly, so only one applies: "U" anchors the entry to the top
		/// instead of the bottom, and "S", "S1", "S2" and "S3" set font sizes 14, 12, 13 and 15.
		/// </summary>
		public static void FormatEntry(Entry ent, string options = "")
		{
			if (ent == null)
			{
				return;
			}

			if (Device.OS != TargetPlatform.Android)
			{
				return;               
			}
			ent.BackgroundColor = Color.White;
			ent.VerticalOptions = LayoutOptions.End;
			if (options == "U")
			{
				ent.VerticalOptions = LayoutOptions.Start;
			}
			if (options == "S")
			{
				ent.FontSize = 14;
			}
			if (options == "S1")
			{
				ent.FontSize = 12;
			}
			if (options == "S2")
			{
				ent.FontSize = 13;
			}
			if (options == "S3")
			{
				ent.FontSize = 15;
			}
			Effect entryEffect = Effect.Resolve("MyLines.EntryEffect");
			if (entryEffect != null)
			{
				ent.Effects.Add(entryEffect);
			}
		}
	}
}
