// Replacement for Appracatappra's ActionDownloadManager (not served here): fetches each queued URL over HTTP into its
// folder under the URL's file name, reporting progress (0..1), an error or the end of the queue; SuspendDownload
// stops the transfer without completion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Appracatappra.ActionComponents.ActionDownloadManager
{
	public class ActionDownloadManager
	{
		readonly Queue<KeyValuePair<string, string>> queue = new Queue<KeyValuePair<string, string>>();
		readonly CancellationTokenSource suspend = new CancellationTokenSource();
		readonly ManualResetEventSlim idle = new ManualResetEventSlim(true);

		public event Action<float> FileDownloadProgressPercent;
		public event Action AllDownloadsCompleted;
		public event Action<string> DownloadError;

		public void QueueFile(string url, string folder)
		{
			lock (queue)
			{
				queue.Enqueue(new KeyValuePair<string, string>(url, folder));
			}
		}

		/// <summary>Downloads the queue in order on the calling thread.</summary>
		public void StartDownloading()
		{
			idle.Reset();
			CancellationToken token = suspend.Token;
			try
			{
				using (HttpClient client = new HttpClient())
				{
					while (true)
					{
						KeyValuePair<string, string> item;
						lock (queue)
						{
							if (queue.Count == 0)
							{
								break;
							}
							item = queue.Dequeue();
						}
						Download(client, item.Key, item.Value, token);
					}
				}
			}
			catch (Exception ex)
			{
				if (!token.IsCancellationRequested)
				{
					DownloadError?.Invoke(ex.Message);
				}
				return;
			}
			finally
			{
				idle.Set();
			}
			AllDownloadsCompleted?.Invoke();
		}

		void Download(HttpClient client, string url, string folder, CancellationToken token)
		{
			string target = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
			using (HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token).Result)
			{
				response.EnsureSuccessStatusCode();
				long total = response.Content.Headers.ContentLength ?? -1;
				long received = 0;
				using (Stream source = response.Content.ReadAsStreamAsync(token).Result)
				using (FileStream file = File.Create(target))
				{
					byte[] buffer = new byte[8192];
					int read;
					while ((read = source.ReadAsync(buffer, 0, buffer.Length, token).Result) > 0)
					{
						file.Write(buffer, 0, read);
						received += read;
						if (total > 0)
						{
							FileDownloadProgressPercent?.Invoke((float)received / total);
						}
					}
				}
			}
		}

		/// <summary>Stops the transfer under way and waits until its file is closed; the queue is dropped.</summary>
		public void SuspendDownload()
		{
			lock (queue)
			{
				queue.Clear();
			}
			suspend.Cancel();
			idle.Wait(TimeSpan.FromSeconds(10));
		}
	}
}
