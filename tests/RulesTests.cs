/*
 * Calls the app's own classes inside the test process. It checks the Crypto page key, how
 * PerusalData merges a script list from the server into what is stored, the effects that
 * Forms.Init registers, and how settings are stored. Database tests use Phone.Open on a new
 * folder, and a second Phone.Open builds a new PerusalData to read back what the first one wrote.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using priroVan;
using Xunit;

namespace Tests
{
	public class RulesTests
	{
		/// <summary>
		/// This key has 32 characters; the 9-character key below is refused.
		/// </summary>
		const string Key = "0123456789abcdef0123456789ABCDEF";

		[Fact]
		public void PageEncryptedWithKeyDecryptsWithItAndNotWithAnother()
		{
			byte[] page = Encoding.ASCII.GetBytes("\x89PNG page bytes of a script");
			byte[] sealedPage = Crypto.Encrypt(page, Key);

			Assert.NotEqual(page, sealedPage);
			Assert.Equal(page, Crypto.Decrypt(sealedPage, Key));
			// The wrong key also has 32 characters, so the failure comes from decrypting and not
			// from the length check.
			Assert.ThrowsAny<CryptographicException>(() => Crypto.Decrypt(sealedPage, "ffffffffffffffffffffffffffffffff"));
			Assert.Equal("Perusal", Crypto.Decrypt(Crypto.Encrypt("Perusal", Key), Key));
		}

		[Fact]
		public void KeyOfAnotherLengthIsRefused()
		{
			Assert.Throws<ArgumentException>(() => Crypto.Encrypt("text", "short key"));
		}

		[Fact]
		public void ServerListKeepsPositionsOfUnchangedScriptsAndDropsUnlistedOnes()
		{
			string data = Phone.NewDataFolder();
			PerusalData pd = Phone.Open(data);
			pd.SaveScriptsToDatabase(new List<ScriptInfo>
			{
				new ScriptInfo { Code = "A1", ProductionName = "Alpha", ExpirationDate = "2099-01-01", ScoreStartPageNum = 4 },
				new ScriptInfo { Code = "B2", ProductionName = "Beta", ExpirationDate = "2099-01-01" },
			});
			ScriptInfo alpha = pd.Scripts.Find(s => s.Code == "A1");
			Assert.Equal(4, alpha.PageNumScore);
			alpha.PageNumber = 7;
			alpha.ZoomFactor = 155;
			// Page 7 and zoom 155 are stored before the next list arrives.
			pd.PostScriptInfo(alpha);

			pd.SaveScriptsToDatabase(new List<ScriptInfo>
			{
				new ScriptInfo { Code = "A1", ProductionName = "Alpha", ExpirationDate = "2099-01-01", ScoreStartPageNum = 4 },
			});

			// B2 is missing from the second list, so it is gone. A1 is sent again unchanged, so it
			// keeps page 7 and zoom 155.
			ScriptInfo kept = Assert.Single(Phone.Open(data).Scripts);
			Assert.Equal("A1", kept.Code);
			Assert.Equal(7, kept.PageNumber);
			Assert.Equal(155, kept.ZoomFactor);
		}

		[Fact]
		public void RenamedScriptGetsItsZoomReset()
		{
			string data = Phone.NewDataFolder();
			PerusalData pd = Phone.Open(data);
			pd.SaveScriptsToDatabase(new List<ScriptInfo> { new ScriptInfo { Code = "A1", ProductionName = "Alpha", ExpirationDate = "2099-01-01" } });
			ScriptInfo alpha = pd.Scripts[0];
			alpha.ZoomFactor = 215;
			pd.PostScriptInfo(alpha);

			pd.SaveScriptsToDatabase(new List<ScriptInfo> { new ScriptInfo { Code = "A1", ProductionName = "Alpha II", ExpirationDate = "2099-01-01" } });

			// The same code arrives with a new name: zoom 215 goes back to 100 and the name is
			// updated.
			Assert.Equal(100, Phone.Open(data).Scripts[0].ZoomFactor);
			Assert.Equal("Alpha II", Phone.Open(data).Scripts[0].ProductionName);
		}

		[Fact]
		public void EmptyServerListRemovesEveryScript()
		{
			string data = Phone.NewDataFolder();
			PerusalData pd = Phone.Open(data);
			pd.SaveScriptsToDatabase(new List<ScriptInfo> { new ScriptInfo { Code = "A1", ProductionName = "Alpha", ExpirationDate = "2099-01-01" } });

			pd.SaveScriptsToDatabase(new List<ScriptInfo>());

			Assert.Empty(Phone.Open(data).Scripts);
		}

		[Fact]
		public void FormsInitRegistersTheAppsEffectsUnderMyLines()
		{
			var init = new Thread(() => Xamarin.Forms.Forms.Init(new priroVan.Droid.MainActivity(), null));
			init.Start();
			init.Join();

			// Effect.Resolve takes the resolution group name, a dot and the export name, and it
			// gives a NullEffect for any name that is not registered. These checks pass only if
			// Init registered both effects.
			Assert.IsType<priroVan.Droid.Effects.ButtonEffect>(Xamarin.Forms.Effect.Resolve("MyLines.ButtonEffect"));
			Assert.IsType<priroVan.Droid.Effects.EntryEffect>(Xamarin.Forms.Effect.Resolve("MyLines.EntryEffect"));
		}

		[Fact]
		public void SettingsAreStoredObfuscatedAndReadBack()
		{
			string data = Phone.NewDataFolder();
			Phone.Open(data).SetDataBaseSetting("ActivationCode", "ABC-123");

			Assert.Equal("ABC-123", Phone.Setting(data, "ActivationCode"));
			// With the third argument set, the plain key finds nothing, and the last read shows
			// that the stored name and value both differ from the ones written.
			Assert.Equal("", Phone.Open(data).GetDataBaseSetting("ActivationCode", "", true));
			Assert.Equal("~BCD.234", Phone.Open(data).GetDataBaseSetting("~BdujwbujpoDpef", "", true));
		}
	}
}
