/*
 * Process-wide singleton that posts JSON requests to a configurable service base URL and downloads
 * files with progress. Init stores device and app details. SetupNewServiceCall clears the
 * parameter and result maps and seeds them with those details, and AddParam adds more. PostData or
 * GetDownloadFile then sends the parameters to the base URL plus the service name. PostData
 * unwraps the reply's "d" member into the results that GetResultValue reads; the download writes
 * the body to a file named from the ScriptCode parameter. One parameter map and one result map are
 * shared by all calls on the instance.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Net;
using System.Collections.Generic;
using System.Net.Http;
using System;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;


namespace priroVan
{
	public class WebAccess
	{
		/// <summary>
		/// Created once when the type loads; the public constructor still allows other instances
		/// with separate state.
		/// </summary>
		static readonly WebAccess _instance = new WebAccess();
		public static WebAccess Instance {get { return _instance;} }

		private string _deviceAppId;
		private string _deviceOS; 
		private string _appVersion;
		private string _deviceOsVersion;
		private string _deviceName; 
		private string _baseServiceURL; 
		private string _serviceName;
		/// <summary>
		/// Kept so that ChangeBaseURL with a blank value can restore the URL given to Init.
		/// </summary>
		private string _originalBaseServiceURL;
		private ActivityIndicator _actIndicator;
		private ContentPage _basePage;
		private Dictionary<string, string> serviceParams;
		private Dictionary<string, object> serviceResults;

		/// <summary>
		/// True only when Android reports an active network that is connected; it does not test
		/// whether the service is reachable.
		/// </summary>
		public static bool InternetIsAvailable()
		{
			return InternetIsAvailableAndroid();
		}

		private static bool InternetIsAvailableAndroid()
		{
			Android.Content.Context c = Android.App.Application.Context;
			Android.Net.ConnectivityManager connectivityManager = 
				(Android.Net.ConnectivityManager)c.GetSystemService(Android.Content.Context.ConnectivityService);

			Android.Net.NetworkInfo activeNetworkInf = connectivityManager.ActiveNetworkInfo;

			bool isOnline = activeNetworkInf != null && activeNetworkInf.IsConnected == true;

			return isOnline;
		}


		public string CurrentBaseURL()
		{
			return _baseServiceURL;
		}

		/// <summary>
		/// A blank or whitespace url restores the Init URL; a null url throws on Trim.
		/// </summary>
		public void ChangeBaseURL(string url)
		{
			if (url.Trim() == "")
			{
				_baseServiceURL = _originalBaseServiceURL;
			}
			else
			{
				_baseServiceURL = url;
			}
		}




		/// <summary>
		/// Reads the whole file into memory and returns it as Base64; a missing file gives an empty
		/// string.
		/// </summary>
		public static string GetFileAsEncodedString (string fileName)
		{
			string encodedData = "";
			if (File.Exists (fileName)) {

				// convert file to byte array, and then to base64
				using (FileStream f = new FileStream(fileName, FileMode.Open)) {
					byte[] bytes = new byte[f.Length];
					int rr = f.Read (bytes, 0, (int)f.Length);
					encodedData = Convert.ToBase64String (bytes);
				}
			}
			return encodedData;
		}

		/// <summary>
		/// Creates the parent directory if needed, then decodes and overwrites the file; invalid
		/// Base64 throws FormatException before the file is created.
		/// </summary>
		public static void SaveEncodedStringToFile(string encodedData, string fileName)
		{
			string dir = Path.GetDirectoryName(fileName);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			byte[] imageBytes = Convert.FromBase64String(encodedData);
			using (Stream imageFile = File.Create(fileName))
			{
				imageFile.Write(imageBytes, 0, imageBytes.Length);
			}
		}

		public WebAccess()
		{
			serviceParams = new Dictionary<string, string>();
			serviceResults = new Dictionary<string, object>();
		}

		/// <summary>
		/// Must run before SetupNewServiceCall, whose seeded parameters come from these fields; it
		/// also clears any indicator and page.
		/// </summary>
		public void Init(string deviceOS, 
			string deviceOSVersion, 
			string deviceName,
			string appVersion, 
			string deviceAppId,
			string baseServiceURL)
		{
			this._deviceAppId = deviceAppId;
			_deviceOS = deviceOS; 
			_appVersion = appVersion;
			_deviceOsVersion = deviceOSVersion; 
			_deviceName = deviceName; 
			_baseServiceURL = baseServiceURL; 
			this._originalBaseServiceURL = this._baseServiceURL;
			_actIndicator = null;
			_basePage = null;
		}

		/// <summary>
		/// Results of the previous call are discarded here. basePage is where PostData and download
		/// errors are shown.
		/// </summary>
		public void SetupNewServiceCall(string service, ContentPage basePage)
		{
			_serviceName = service;
			_basePage = basePage;
			serviceParams.Clear();
			serviceResults.Clear();
			AddParam("DeviceOS", _deviceOS);
			AddParam("DeviceOSVersion", _deviceOsVersion);
			AddParam("DeviceName", _deviceName);
			AddParam("AppVersion", _appVersion);
			AddParam("DeviceAppId", _deviceAppId);
			AddParam("CompanyNum", AppData.Instance.CompanyNum);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a repeated name, including any of the six
		/// seeded names.
		/// </summary>
		public void AddParam(string paramName, string paramValue)
		{
			serviceParams.Add(paramName, paramValue);
		}

		public void SetActivityIndicator(ActivityIndicator ai)
		{
			_actIndicator = ai;
		}

		/// <summary>
		/// Does nothing when no indicator was set.
		/// </summary>
		private void ActivateActivityIndicator(bool setOn)
		{
			if (_actIndicator != null)
			{
				_actIndicator.IsEnabled = setOn;
				_actIndicator.IsRunning = setOn;
			}
		}

		/// <summary>
		/// Returns an empty string both for a missing key and for a null value; other values go
		/// through ToString, so a nested JSON object comes back as JSON text.
		/// </summary>
		public string GetResultValue(string key)
		{
			string ret = "";
			if (serviceResults.ContainsKey(key))
			{
				if (serviceResults[key] == null)
				{
					ret = "";
				}
				else
				{
					ret = serviceResults[key].ToString();
				}
			}
			return ret;
		}


		/// <summary>
		/// Runs the blocking WebRequest on a thread-pool thread. The task result is false on a
		/// non-OK status or any SystemException, and then an alert is shown on the base page. A
		/// reply like {"d":"{\"Status\":\"OK\"}"} replaces serviceResults, so
		/// GetResultValue("Status") returns "OK".
		/// </summary>
		public Task<bool> PostData()
		{
			string sMsg = "";
			bool res = true;
			return Task.Run<bool>(() =>
				{
					string url;
					string jsonParams = JsonConvert.SerializeObject (serviceParams);
					string requestString;
					url = _baseServiceURL + _serviceName;
					System.Console.WriteLine ("URL:" + url);
					WebRequest request = WebRequest.Create (url);
					request.ContentType = "application/json; charset=utf-8";				
					request.Method = "POST";
					byte[] byteArray = Encoding.UTF8.GetBytes (jsonParams);
					// ContentLength is the UTF-8 byte count rather than the string length, so
					// non-ASCII parameters are sized correctly.
					request.ContentLength = byteArray.Length;
					try
					{
						using (Stream dataStream = request.GetRequestStream())
						{
							dataStream.Write (byteArray, 0, byteArray.Length);
						}
						System.Console.WriteLine("Got here 1*");

						using (HttpWebResponse response = request.GetResponse () as HttpWebResponse)
						{
							System.Console.WriteLine ("Got here 2*");
							//Handle the web response
							if (response.StatusCode == HttpStatusCode.OK)
							{
								System.Console.WriteLine ("Got here 3*");
								using (StreamReader sr = new StreamReader (response.GetResponseStream ()))
								{
									requestString = sr.ReadToEnd ();
								}
								System.Console.WriteLine("Got here 4*");
								System.Console.WriteLine ("Got here 5*");
								Dictionary<string, object> dict = 
									JsonConvert.DeserializeObject<Dictionary<string, object>> (requestString);
								// Without "d" the results stay empty as SetupNewServiceCall left
								// them, yet the task still returns true.
								if (dict.ContainsKey ("d"))
								{
									string sres = dict ["d"].ToString ();
									serviceResults = JsonConvert.DeserializeObject<Dictionary<string, object>> (sres);
									System.Console.WriteLine ("res:" + serviceResults.ToString ());
								}
							}
							else
							{
								sMsg = string.Format ("Error: {0} - {1}", response.StatusCode, response.StatusDescription);
								res = false;
							}
						}
					}
					catch (System.SystemException ex)
					{
						// GetResponse raises WebException, a SystemException, for most non-success
						// HTTP codes, so they usually land here rather than in the status check.
						sMsg = "Exception: " + ex.Message;
						res = false;
					}
					if (sMsg != "")
					{
						// Marshalled to the main thread because this lambda runs on a pool thread;
						// _basePage must have been set by SetupNewServiceCall.
						Device.BeginInvokeOnMainThread(() => _basePage.DisplayAlert ("Error", sMsg, "OK"));
					}

					return res;
				});
		}

		/// <summary>
		/// Resets the bar and label, then awaits the streaming download. Progress&lt;T&gt; raises
		/// ProgressChanged on the context captured when it is built, so when this is called from
		/// the UI thread the handler may update controls. Download exceptions become an alert on
		/// the base page and a false result.
		/// </summary>
		public async Task<bool> GetDownloadFile(ProgressBar progressBar, Label progressLabel)
		{
			string sMsg = "";
			bool res = true;
			try
			{
				string url;
				url = _baseServiceURL + _serviceName;
				progressBar.Progress = 0.0;
				progressLabel.Text = "0%";

				var progress = new Progress<DownloadProgress>();
				progress.ProgressChanged += (s, args) =>
				{
					// The below will update the progress track label
					progressBar.Progress = args.PercentComplete;
					// PercentComplete is treated as a 0–1 fraction, so 0.375 shows "37%".
					progressLabel.Text = string.Format("{0}%", (int) (args.PercentComplete*100.0f));
				};
				return await (GetDownloadFileTask(url, progress));
			}
			catch (Exception ex)
			{
				sMsg = "Exception: " + ex.Message;
				res = false;
			}
			if (sMsg != "")
			{
				await _basePage.DisplayAlert ("Error Downloading", sMsg, "OK");
			}
			return res;
		}

		/// <summary>
		/// Posts the parameters as JSON and streams the reply into
		/// PathScripts/&lt;ScriptCode&gt;.epf in 4 KB reads, reporting cumulative bytes after each
		/// write. It throws on a non-success status or when ScriptCode was never added.
		/// </summary>
		public async Task<bool> GetDownloadFileTask(String webServiceUrl, IProgress<DownloadProgress> downloadProgress)
		{
			bool res = true;
			int receivedBytes = 0;
			int totalBytes = 0;
			// Process-wide setting that limits concurrent connections for each service point
			// created afterwards.
			System.Net.ServicePointManager.DefaultConnectionLimit = 10;
			using (HttpClient httpClient = new HttpClient())
			{
				string jsonParams = JsonConvert.SerializeObject (serviceParams);
				StringContent c1 = new StringContent (jsonParams);  
				c1.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
				HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Post, webServiceUrl);           
				request.Content = c1;
				request.Version = System.Net.HttpVersion.Version10;
				try
				{
					// ResponseHeadersRead completes once headers arrive, so the body is read in
					// pieces instead of being buffered whole.
					using (HttpResponseMessage httpResponse = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
					{
						if (!httpResponse.IsSuccessStatusCode)
						{
							throw new Exception(string.Format("GetDownloadFileTask failed with HTTP status code {0}", httpResponse.StatusCode));
						}

						// A missing Content-Length gives -1, which is passed on to
						// DownloadProgress as the total.
						totalBytes = httpResponse.Content.Headers.ContentLength.HasValue ? (int)httpResponse.Content.Headers.ContentLength.Value : -1;
						var mediaFileName = serviceParams["ScriptCode"]+ ".epf";
						string destFileName = AppData.Instance.PathScripts + "/" + mediaFileName;
						System.Console.WriteLine("destFileName : " + destFileName);
						// FileMode.Create truncates an existing file of that name, and a failure
						// midway leaves a partial file.
						using var fileStream = new FileStream(destFileName, FileMode.Create, FileAccess.Write);
						using (Stream responseStream = await httpResponse.Content.ReadAsStreamAsync())
						{
							var buffer = new byte[4096];
							var isMoreToRead = true;

							do
							{
								var read = await responseStream.ReadAsync(buffer, 0, buffer.Length);
								if (read == 0)
								{
									isMoreToRead = false;
								}
								else
								{
									fileStream.Write(buffer, 0, read);
									// Flush(true) pushes each chunk through to the storage device,
									// not just the operating system buffer.
									fileStream.Flush(true);
									receivedBytes += read;
									if (downloadProgress != null)
									{
										var args = new DownloadProgress(mediaFileName, receivedBytes, totalBytes);
										downloadProgress.Report(args);
									}
									System.Console.WriteLine("receivedbytes : " + receivedBytes.ToString());

								}
							}
							while (isMoreToRead);
							fileStream.Close();
						}

					}
				}
				catch (Exception error)
				{
					// Rethrown as a plain Exception carrying the same message, or a fixed message
					// when it is empty; the original exception type is not kept.
					if (error.Message != "")
					{
						throw new Exception(error.Message);
					}
					else
					{
						throw new Exception("Could not download file.");
					}

				}
				return res;
			}
		}
	}
}
