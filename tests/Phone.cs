using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using priroVan;

namespace Tests
{
	/// <summary>Runs the device stand-in (and the service stand-in) as programs, as a person would use them.</summary>
	public static class Phone
	{
		static string Built(string project) =>
			Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", project, "bin")), project + ".dll");

		/// <summary>What a person does to enter developer mode: register with the word testpage.</summary>
		public static readonly string[] DeveloperMode = { "menu", "tap Register Device", "type 1 testpage", "tap Register", "answer OK" };

		public static string NewDataFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "priroVan-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Runs the app on the device with these commands; returns the screens it printed, the first one first.</summary>
		public static List<string> Run(string data, params string[] commands)
		{
			var run = Start("device", "--data", data);
			run.StandardInput.Write(string.Join("\n", commands) + "\n");
			run.StandardInput.Close();
			string output = run.StandardOutput.ReadToEnd();
			string log = run.StandardError.ReadToEnd();
			run.WaitForExit();
			if (run.ExitCode != 0)
			{
				throw new Exception("the device ended with " + run.ExitCode + ":\n" + output + log);
			}
			return output.Split("\n> ").ToList();
		}

		static Process Start(string project, params string[] args)
		{
			var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			info.ArgumentList.Add(Built(project));
			foreach (string a in args)
			{
				info.ArgumentList.Add(a);
			}
			return Process.Start(info);
		}

		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>Starts the service stand-in; its address is what Change Service URL takes.</summary>
		public static string StartService(string media, out Process server)
		{
			int port = FreePort();
			server = Start("server", port.ToString(), media);
			server.StandardOutput.ReadLine();
			return $"http://127.0.0.1:{port}/EP_Service.svc/";
		}

		/// <summary>
		/// Writes what a registered device holds, through the app's own PerusalData calls: the activation, the key, the
		/// last server check, the service address and the authorized scripts.
		/// </summary>
		public static void Register(string data, string serviceUrl, string encryptionKey, DateTime lastSuccess, params ScriptInfo[] scripts)
		{
			lock (typeof(Phone))
			{
				PerusalData pd = Open(data);
				pd.SetDataBaseSetting("ActivationCode", "ABC-123");
				pd.SetDataBaseSetting("EncryptionKey", encryptionKey);
				pd.SetDataBaseSetting("DaysToCheckServer", "5");
				pd.SetDataBaseSetting("LastServerCheckSuccess", lastSuccess.ToString("yyyy-MM-dd"));
				pd.SetDataBaseSetting("AlternateServiceUrl", serviceUrl);
				pd.SaveScriptsToDatabase(scripts.ToList());
			}
		}

		/// <summary>A setting as the app reads it from the device's data.</summary>
		public static string Setting(string data, string key)
		{
			lock (typeof(Phone))
			{
				return Open(data).GetDataBaseSetting(key);
			}
		}

		/// <summary>The app's database in this data folder, as AppData.Initialize opens it.</summary>
		public static PerusalData Open(string data)
		{
			AppData ad = AppData.Instance;
			ad.DeveloperBuildOptions = new ImageBuildOptions();
			ad.PathSqlite = data;
			ad.PathScripts = Path.Combine(data, "Scripts");
			Directory.CreateDirectory(ad.PathScripts);
			ad.PerusalInfo = new PerusalData();
			return ad.PerusalInfo;
		}
	}
}
