// Stand-in for the company's service, on 127.0.0.1 only. DeviceActivate and DeviceDeactivate are licence checks, so
// it refuses every one in the service's reply form; GET /media/<CompanyNum>/Scripts/<code>.zip serves that file from
// MEDIA_DIR, 404 when absent.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			string media = Path.GetFullPath(args[1]);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			Console.WriteLine($"listening on http://127.0.0.1:{port}/EP_Service.svc/ with media from {media}");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context, media);
				}
				catch (Exception ex)
				{
					Console.WriteLine("error: " + ex.Message);
				}
				context.Response.Close();
			}
		}

		static void Answer(HttpListenerContext context, string media)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			Console.WriteLine(request.HttpMethod + " " + path);
			if (request.HttpMethod == "POST" && (path == "/EP_Service.svc/DeviceActivate" || path == "/EP_Service.svc/DeviceDeactivate"))
			{
				string reply = Newtonsoft.Json.JsonConvert.SerializeObject(new { Result = "Invalid Activation Code" });
				byte[] body = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new { d = reply }));
				response.ContentType = "application/json; charset=utf-8";
				response.OutputStream.Write(body, 0, body.Length);
				return;
			}
			string[] parts = path.Split('/');
			string file = parts.Length == 5 && parts[1] == "media" && parts[3] == "Scripts" && !path.Contains("..")
				? Path.Combine(media, parts[2], "Scripts", parts[4]) : null;
			if (request.HttpMethod != "GET" || file == null || !File.Exists(file))
			{
				response.StatusCode = 404;
				return;
			}
			response.ContentType = "application/zip";
			using (FileStream source = File.OpenRead(file))
			{
				response.ContentLength64 = source.Length;
				source.CopyTo(response.OutputStream);
			}
		}
	}
}
