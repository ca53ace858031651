// Stand-in for the phone: runs the app as Android would. It launches the activity marked MainLauncher, lays the main
// page out on a 360x640 screen, prints the screen, then takes one command a line from standard input (see the
// README) and prints the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Device
{
	public static class Program
	{
		const int SettleMs = 150;
		static int urisShown;
		static TextWriter screen;

		public static int Main(string[] args)
		{
			string data = "device-data";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data")
				{
					data = args[i + 1];
				}
			}
			// The app's own folder: what Environment.SpecialFolder.Personal gives it.
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(data));

			// What the app writes to the console is its log, as logcat shows it: standard error.
			screen = Console.Out;
			Console.SetOut(Console.Error);

			Assembly app = Assembly.Load("priroVan");
			// Android starts the activity that its manifest marks as launcher; here the first type
			// in the assembly with MainLauncher set to true is taken, and an assembly with none
			// makes First throw.
			Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
			((Android.App.Activity)Activator.CreateInstance(launcher)).Launch(null);
			AndroidPlatform.RunUntilIdle(SettleMs);
			Print();

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "")
				{
					continue;
				}
				screen.WriteLine("> " + line.Trim());
				Execute(line.Trim());
				AndroidPlatform.RunUntilIdle(SettleMs);
				Print();
			}
			return 0;
		}

		static void Execute(string line)
		{
			string[] words = line.Split(' ', 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			string[] numbered = rest.Split(' ', 2);
			int n = int.TryParse(numbered[0], out int k) ? k : 0;
			string arg = numbered.Length > 1 ? numbered[1] : "";
			switch (words[0])
			{
				case "show":
					break;
				case "menu":
					((MasterDetailPage)AndroidPlatform.App.MainPage).IsPresented = true;
					break;
				case "tap":
					Tap(rest);
					break;
				case "type":
					Nth<InputView>(n, v => v.Text = arg);
					break;
				case "toggle":
					Nth<Switch>(n, s => s.IsToggled = !s.IsToggled);
					break;
				case "pick":
					Nth<Picker>(n, p => p.SelectedIndex = p.Items.IndexOf(arg));
					break;
				case "slide":
					Nth<View>(n, s => s.GetType().GetProperty("Value").SetValue(s, double.Parse(arg)), IsSlider);
					break;
				case "link":
					// Following a link raises Navigating on the first visible WebView with the
					// typed URL, and Source changes only when no handler cancels it, unlike a
					// phone, where the page itself starts the navigation.
					Nth<WebView>(1, w =>
					{
						var e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, w.Source, rest);
						((IWebViewController)w).SendNavigating(e);
						if (!e.Cancel)
						{
							w.Source = new UrlWebViewSource { Url = rest };
						}
					});
					break;
				case "answer":
					Answer(rest);
					break;
				case "network":
					Android.Net.ConnectivityManager.NetworkOn = rest == "on";
					break;
				case "wait":
					AndroidPlatform.Run(int.Parse(rest));
					break;
				default:
					screen.WriteLine("unknown command: " + line);
					break;
			}
		}

		static void Answer(string button)
		{
			AlertArguments alert = AndroidPlatform.Alerts.FirstOrDefault();
			if (alert == null || (button != alert.Accept && button != alert.Cancel))
			{
				screen.WriteLine("no alert has the button " + button);
				return;
			}
			AndroidPlatform.Alerts.Remove(alert);
			// A phone dialog is answered by touching a button; here the first pending alert is
			// resolved by matching its button text, giving true for Accept and false for Cancel.
			alert.SetResult(button == alert.Accept);
		}

		static bool IsSlider(View v) => v is Slider || v.GetType().Name == "SfRangeSlider";

		static void Nth<T>(int n, Action<T> act, Func<T, bool> filter = null) where T : Element
		{
			T target = Visible(AndroidPlatform.CurrentPage).OfType<T>().Where(filter ?? (x => true)).Skip(n - 1).FirstOrDefault();
			if (target == null || n < 1)
			{
				screen.WriteLine("no such " + typeof(T).Name + " on screen: " + n);
				return;
			}
			act(target);
		}

		/// <summary>The visible elements of a page in the order they are drawn; rows stand for their cells.</summary>
		static IEnumerable<Element> Visible(Element element)
		{
			if (element is VisualElement v && (!v.IsVisible || v.Opacity < 0.05))
			{
				yield break;
			}
			yield return element;
			IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
			if (element is ListView list)
			{
				children = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			}
			else if (element is TableView table)
			{
				children = table.Root.SelectMany(section => section);
			}
			else if (element is ViewCell cell)
			{
				yield break;
			}
			foreach (Element child in children.ToList())
			{
				foreach (Element e in Visible(child))
				{
					yield return e;
				}
			}
		}

		static string TextOf(Element e)
		{
			switch (e)
			{
				case Label l: return l.Text?.Replace("\n", " / ").Trim();
				case Button b: return b.Text?.Trim();
				case Image i: return ImageName(i.Source);
				case ViewCell c: return string.Join("  ", Visible(c.View).Select(TextOf).Where(t => !string.IsNullOrEmpty(t)));
				default: return null;
			}
		}

		/// <summary>
		/// A phone finds a tap target by screen position; here it is found by the text it shows,
		/// ignoring case and surrounding spaces. Toolbar items are tried first, then visible
		/// elements in draw order, and only the first match that can react gets the tap.
		/// </summary>
		static void Tap(string text)
		{
			if (AndroidPlatform.Alerts.Count > 0)
			{
				screen.WriteLine("an alert is open");
				return;
			}
			Page page = AndroidPlatform.CurrentPage;
			ToolbarItem tool = page.ToolbarItems.FirstOrDefault(t => Same(t.Text, text));
			if (tool != null)
			{
				((IMenuItemController)tool).Activate();
				return;
			}
			foreach (Element e in Visible(page))
			{
				if (!Same(TextOf(e), text) && !(e is Image && (TextOf(e) ?? "").EndsWith(text)) && !(e is ViewCell && Parts(e).Any(p => Same(p, text))))
				{
					continue;
				}
				if (e is Button button && button.IsEnabled)
				{
					((IButtonController)button).SendClicked();
					return;
				}
				if (e is Cell cell && cell.Parent is ListView list)
				{
					list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
					return;
				}
				if (e is Cell row && row.Parent is TableView table)
				{
					((ITableViewController)table).Model.RowSelected(row);
					return;
				}
				TapGestureRecognizer gesture = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
				if (gesture != null)
				{
					gesture.SendTapped((View)e);
					return;
				}
			}
			screen.WriteLine("nothing on screen shows " + text);
		}

		static IEnumerable<string> Parts(Element cell) => Visible(((ViewCell)cell).View).Select(TextOf).Where(t => t != null);

		static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

		static void Print()
		{
			Page page = AndroidPlatform.CurrentPage;
			string tools = string.Concat(page.ToolbarItems.Select(t => " [" + t.Text + "]"));
			screen.WriteLine("==== " + page.Title + " ====" + tools);
			int fields = 0, switches = 0, pickers = 0, sliders = 0;
			foreach (Element e in Visible(page))
			{
				string text = TextOf(e);
				switch (e)
				{
					case Label _ when !string.IsNullOrEmpty(text):
						screen.WriteLine("label: " + text);
						break;
					case Button _ when !string.IsNullOrEmpty(text):
						screen.WriteLine("button: [" + text + "]");
						break;
					case InputView input:
						string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
						screen.WriteLine($"field {++fields}: \"{input.Text}\"" + (string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})"));
						break;
					case Switch s:
						screen.WriteLine($"switch {++switches}: " + (s.IsToggled ? "on" : "off"));
						break;
					case Picker p:
						screen.WriteLine($"picker {++pickers}: " + (p.SelectedItem ?? "-") + " of " + string.Join(", ", p.Items));
						break;
					case View v when IsSlider(v):
						screen.WriteLine($"slider {++sliders}: " + v.GetType().GetProperty("Value").GetValue(v));
						break;
					case ProgressBar bar:
						screen.WriteLine($"progress: {Math.Round(bar.Progress * 100)}%");
						break;
					case ActivityIndicator spinner when spinner.IsRunning:
						screen.WriteLine("activity: running");
						break;
					case ViewCell _:
						screen.WriteLine("row: " + text);
						break;
					case Image image:
						screen.WriteLine("image: " + text + " " + ImageSize(image.Source));
						break;
					case WebView web:
						screen.WriteLine("web: " + WebText(web.Source));
						break;
				}
			}
			foreach (AlertArguments alert in AndroidPlatform.Alerts.Take(1))
			{
				string buttons = string.Concat(new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => " [" + b + "]"));
				screen.WriteLine($"alert: {alert.Title} | {alert.Message?.Replace("\n", " / ")} |" + buttons);
			}
			for (; urisShown < AndroidPlatform.OpenedUris.Count; urisShown++)
			{
				screen.WriteLine("browser: " + AndroidPlatform.OpenedUris[urisShown]);
			}
			screen.WriteLine();
		}

		/// <summary>A file's name, or the resource name that ImageSource.FromResource was given.</summary>
		static string ImageName(ImageSource source)
		{
			switch (source)
			{
				case FileImageSource file: return file.File;
				case StreamImageSource stream: return CapturedName(stream.Stream, 3) ?? "(stream)";
				default: return "(none)";
			}
		}

		static string CapturedName(object closure, int depth)
		{
			object target = (closure as Delegate)?.Target;
			if (target == null || depth == 0)
			{
				return null;
			}
			foreach (FieldInfo field in target.GetType().GetFields())
			{
				object value = field.GetValue(target);
				string name = value as string ?? CapturedName(value, depth - 1);
				if (name != null)
				{
					return name;
				}
			}
			return null;
		}

		/// <summary>The picture's width and height in pixels, read from its PNG header, or "missing".</summary>
		static string ImageSize(ImageSource source)
		{
			try
			{
				Stream stream = null;
				if (source is StreamImageSource s)
				{
					stream = s.Stream(CancellationToken.None).Result;
				}
				else if (source is FileImageSource f)
				{
					string path = Path.IsPathRooted(f.File) ? f.File : Path.Combine(AppContext.BaseDirectory, "drawable", f.File);
					stream = File.Exists(path) ? File.OpenRead(path) : null;
				}
				using (stream)
				{
					byte[] head = new byte[24];
					if (stream == null || stream.Read(head, 0, 24) < 24 || head[1] != 'P')
					{
						return "missing";
					}
					return $"{head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19]}x{head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23]}";
				}
			}
			catch (Exception)
			{
				return "missing";
			}
		}

		static string WebText(WebViewSource source)
		{
			string html = (source as HtmlWebViewSource)?.Html;
			string url = (source as UrlWebViewSource)?.Url ?? "";
			const string assets = "file:///android_asset/";
			if (url.StartsWith(assets))
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assets.Length));
				html = File.Exists(path) ? File.ReadAllText(path) : null;
			}
			if (html == null)
			{
				return url == "" ? "missing" : url + " (missing)";
			}
			return Regex.Replace(Regex.Replace(html, "<style.*?</style>|<[^>]*>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();
		}
	}
}
