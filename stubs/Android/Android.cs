// Stand-in for the Android device APIs that src/ calls (a device: plain stand-in, no drawing). Context reads the
// package name and versions from the app's AndroidManifest.xml; the network follows the device's switch.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.OS
{
	public class Bundle { }

	public static class Build
	{
		// Recent Android gives "unknown" to apps, so the app keeps its own id.
		public static string Serial = "unknown";
		public static string Manufacturer = "Stand-in";
		public static string Model = "Phone";

		public static class VERSION
		{
			public static string Release = "10";
		}
	}
}

namespace Android.Content.PM
{
	public class PackageInfo
	{
		public string VersionName;
		public int VersionCode;
	}

	public class PackageManager
	{
		/// <summary>
		/// Both arguments are ignored and the app's own manifest is read on each call, so any
		/// package name gets this app's versions, where Android throws NameNotFoundException for an
		/// unknown package.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
			XNamespace android = "http://schemas.android.com/apk/res/android";
			return new PackageInfo
			{
				VersionName = (string)manifest.Attribute(android + "versionName"),
				VersionCode = (int)manifest.Attribute(android + "versionCode")
			};
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public const string ConnectivityService = "connectivity";

		public string PackageName => (string)XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Attribute("package");

		public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

		public object GetSystemService(string name)
		{
			// Only the connectivity service exists here; any other name gives null, where Android
			// returns the matching system service.
			return name == ConnectivityService ? new Net.ConnectivityManager() : null;
		}
	}
}

namespace Android.App
{
	public static class Application
	{
		public static Content.Context Context { get; set; } = new Content.Context();
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Activity : Content.Context
	{
		protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

		/// <summary>What Android does on launch: the device calls it for the MainLauncher activity.</summary>
		public void Launch(OS.Bundle bundle)
		{
			OnCreate(bundle);
		}
	}
}

namespace Android.Net
{
	public class NetworkInfo
	{
		public bool IsConnected { get; set; }
	}

	public class ConnectivityManager
	{
		/// <summary>The device's network switch.</summary>
		public static bool NetworkOn = true;

		public NetworkInfo ActiveNetworkInfo => NetworkOn ? new NetworkInfo { IsConnected = true } : null;
	}
}

namespace Android.Graphics
{
	public readonly record struct Color(int Argb)
	{
		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color LightGreen => new Color(unchecked((int)0xFF90EE90));
	}

	public class Bitmap { }

	public static class BitmapFactory
	{
		public class Options
		{
			public bool InJustDecodeBounds;
			public int OutWidth;
			public int OutHeight;
		}

		/// <summary>Reads a PNG file's width and height from its header; an unreadable file gives -1 by -1.</summary>
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			opts.OutWidth = opts.OutHeight = -1;
			try
			{
				byte[] head = new byte[24];
				using (FileStream f = File.OpenRead(pathName))
				{
					// Only PNG is read; JPEG and other formats that Android decodes leave -1 by -1
					// here.
					if (f.Read(head, 0, 24) == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
					{
						opts.OutWidth = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16));
						opts.OutHeight = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20));
					}
				}
			}
			catch (IOException)
			{
			}
			return (opts.InJustDecodeBounds || opts.OutWidth < 0) ? null : new Bitmap();
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
		public int Alpha { get; private set; } = 255;
		public void SetAlpha(int alpha) { Alpha = alpha; }
	}

	public class ColorDrawable : Drawable
	{
		public Color Color { get; set; }
	}
}

namespace Android.Views
{
	[Flags]
	public enum GravityFlags { Center = 17 }

	public class View
	{
		public Graphics.Drawables.Drawable Background { get; set; }
		public int BackgroundResource { get; private set; }

		public void SetBackgroundColor(Graphics.Color color) { Background = new Graphics.Drawables.ColorDrawable { Color = color }; }
		/// <summary>
		/// Only the id is kept and Background is left as it was, where Android loads the resource
		/// as the view's background.
		/// </summary>
		public void SetBackgroundResource(int resid) { BackgroundResource = resid; }
		public void SetPadding(int left, int top, int right, int bottom) { }
	}

	public class ViewGroup : View { }
}

namespace Android.Widget
{
	public class TextView : Views.View
	{
		public string Text { get; set; }
		public Views.GravityFlags Gravity { get; set; }
	}

	public class Button : TextView { }

	public class EditText : TextView { }
}
