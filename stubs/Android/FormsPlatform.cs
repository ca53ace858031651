// Stand-in for Xamarin.Forms' Android platform (a renderer: plain stand-in, no drawing). Forms.Init sets up the
// device's services for Xamarin.Forms: one main thread with its SynchronizationContext, timers, a ticker with which
// animations end at once, alerts that wait for an answer, browser addresses handed to the device, and the exported
// effects. The activity loads the app; Update lays the main page out on the screen and sends Appearing and
// Disappearing as pages come on screen and leave it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Platform.Android.AndroidPlatform.Init();
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
	{
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		protected void LoadApplication(Application application)
		{
			AndroidPlatform.Load(application);
		}
	}

	/// <summary>What the platform shows and holds: the device reads and drives it.</summary>
	public static class AndroidPlatform
	{
		public static readonly Size Screen = new Size(360, 640);
		public static Application App { get; private set; }
		public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
		public static readonly List<Uri> OpenedUris = new List<Uri>();

		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread mainThread;
		static Page shownPage;

		internal static void Init()
		{
			mainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
			Device.PlatformServices = new PlatformServices();
			Device.Info = new ScreenInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(Array.Empty<Type>());
			MessagingCenter.Subscribe<Page, AlertArguments>(typeof(AndroidPlatform), Page.AlertSignalName,
				(page, alert) =>
				{
					// As on a phone, a dialog can only be built on the main thread.
					if (!IsMainThread)
					{
						throw new InvalidOperationException("an alert was shown off the main thread");
					}
					Post(() => Alerts.Add(alert));
				});
		}

		internal static void Load(Application application)
		{
			App = application;
			Application.Current = application;
			Enable(application);
			application.DescendantAdded += (sender, e) => Enable(e.Element);
			application.SendStart();
		}

		/// <summary>A native view exists for each element that comes on screen, which makes it platform enabled.</summary>
		static void Enable(Element element)
		{
			if (element is VisualElement visual)
			{
				visual.IsPlatformEnabled = true;
			}
			foreach (Element child in ((IElementController)element).LogicalChildren)
			{
				Enable(child);
			}
		}

		internal static void Post(Action action)
		{
			queue.Add(action);
		}

		internal static bool IsMainThread => Thread.CurrentThread == mainThread;

		/// <summary>Runs the main thread until nothing has been posted to it for settleMs.</summary>
		public static void RunUntilIdle(int settleMs)
		{
			do
			{
				while (queue.TryTake(out Action action, settleMs))
				{
					action();
				}
			}
			while (Update());
		}

		/// <summary>Runs the main thread for the given time.</summary>
		public static void Run(int milliseconds)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			TimeSpan left;
			while ((left = end - DateTime.UtcNow) > TimeSpan.Zero)
			{
				if (queue.TryTake(out Action action, left))
				{
					action();
				}
			}
			RunUntilIdle(20);
		}

		/// <summary>The page on screen: the side menu while it is open, else the detail's current page.</summary>
		public static Page CurrentPage
		{
			get
			{
				Page page = App?.MainPage;
				if (page is MasterDetailPage md)
				{
					page = md.IsPresented ? md.Master : md.Detail;
				}
				return page is NavigationPage nav ? nav.CurrentPage : page;
			}
		}

		/// <summary>Lays the main page out and tells a page that comes on screen or leaves it; true when it sent either.</summary>
		static bool Update()
		{
			Rectangle screen = new Rectangle(Point.Zero, Screen);
			Page main = App?.MainPage;
			if (main == null)
			{
				return false;
			}
			main.Layout(screen);
			List<Page> pages = new List<Page> { main };
			if (main is MasterDetailPage md)
			{
				pages.Add(md.Master);
				pages.Add(md.Detail);
			}
			foreach (Page page in pages.Concat(pages.OfType<NavigationPage>().Select(n => n.CurrentPage)).Distinct().Where(p => p != null))
			{
				page.Layout(screen);
				page.ForceLayout();
			}
			Page detail = (main as MasterDetailPage)?.Detail ?? main;
			if (detail == shownPage)
			{
				return false;
			}
			shownPage?.SendDisappearing();
			shownPage = detail;
			detail.SendAppearing();
			return true;
		}

		class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => AndroidPlatform.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsMainThread)
				{
					d(state);
					return;
				}
				using (ManualResetEventSlim done = new ManualResetEventSlim())
				{
					AndroidPlatform.Post(() => { d(state); done.Set(); });
					done.Wait();
				}
			}
		}

		class ScreenInfo : DeviceInfo
		{
			public override Size PixelScreenSize => Screen;
			public override Size ScaledScreenSize => Screen;
			public override double ScalingFactor => 1;
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		/// <summary>Animations end at once: the ticker finishes every animation as soon as one starts.</summary>
		class InstantTicker : Ticker
		{
			protected override void EnableTimer() => AndroidPlatform.Post(SendFinish);
			protected override void DisableTimer() { }
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !IsMainThread;
			public string RuntimePlatform => Device.Android;
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action) => Post(action);
			public Ticker CreateTicker() => new InstantTicker();
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public string GetHash(string input) => GetMD5Hash(input);
			public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
			public Color GetNamedColor(string name) => Color.Default;
			public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => OpenedUris.Add(uri);
			public void QuitApplication() { }

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 12;
					case NamedSize.Medium: return 16;
					case NamedSize.Large: return 20;
					default: return 14;
				}
			}

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(state => Post(() =>
				{
					if (!callback())
					{
						timer.Dispose();
					}
				}), null, interval, interval);
			}

			/// <summary>A native view's size: about 8 units a character of text, one line high.</summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			{
				string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
				double height = view is Button || view is Entry || view is Editor || view is Picker ? 40 : 20;
				double width = view is Label || view is Button ? text.Length * 8 + (view is Button ? 16 : 0) : 100;
				if (!double.IsInfinity(widthConstraint) && width > widthConstraint)
				{
					height *= Math.Ceiling(width / Math.Max(widthConstraint, 1));
					width = widthConstraint;
				}
				return new SizeRequest(new Size(width, height));
			}
		}
	}
}
