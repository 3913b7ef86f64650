/*
 * Tests how RegistryManager reads and writes the plug-in's key under the current user: account
 * data, the web service address, the debug flag and the debug log file. The constructor resets the
 * shared key to an empty one, so each test starts with no values. Tests that set nothing are
 * therefore checking built-in defaults.
 */
using System;
using System.IO;
using log4net;
using Microsoft.Win32;
using Xunit;

namespace IPictPlugin.Tests
{
	[Collection("Registry")]
	public class RegistryManagerTests
	{
		private readonly RegistryKeyFixture key;

		public RegistryManagerTests(RegistryKeyFixture key)
		{
			this.key = key;
			key.Reset();
		}

		[Fact]
		public void AccountDataIsKeptUnderThePluginKey()
		{
			Assert.True(RegistryManager.Instance.SaveUserEmail("user@example.com"));
			Assert.True(RegistryManager.Instance.SaveUserID("user1"));
			Assert.True(RegistryManager.Instance.SaveUserPassword("secret"));

			Assert.Equal("user@example.com", RegistryManager.Instance.GetUsersEmail());
			Assert.Equal("user1", RegistryManager.Instance.GetUserID());
			Assert.Equal("secret", RegistryManager.Instance.GetUserPassword());
			using (var plugin = Registry.CurrentUser.OpenSubKey(Constants.RegKey))
			{
				// The raw stored value differs from the plain password, while GetUserPassword
				// still returns the original. So the password is kept in an altered form and
				// restored on read.
				Assert.NotEqual<object>("secret", plugin.GetValue("UserPassword"));
			}
		}

		[Fact]
		public void AccountDataIsNotSavedWithoutThePluginKey()
		{
			// With the key deleted, each save returns false instead of recreating the key, and
			// reading gives null.
			key.Remove();

			Assert.False(RegistryManager.Instance.SaveUserEmail("user@example.com"));
			Assert.False(RegistryManager.Instance.SaveUserID("user1"));
			Assert.False(RegistryManager.Instance.SaveUserPassword("secret"));
			Assert.Null(RegistryManager.Instance.GetUsersEmail());
		}

		[Fact]
		public void ServerAddressIsFormattedWithThePort()
		{
			key.Set("PrimaryServerAddress", "http://localhost:{0}/gtg/service/find");
			key.Set("PrimaryServerPort", "9090");

			// The template's {0} is replaced by the port, so 9090 yields the localhost address on
			// port 9090.
			Assert.Equal("http://localhost:9090/gtg/service/find", RegistryManager.Instance.GetWSUri());
		}

		[Fact]
		public void ServerAddressFallsBackToTheBuiltInOne()
		{
			// The built-in address is used whenever the registry gives no usable pair: no values
			// at all, an address without a {0} placeholder, or a template without a port.
			const string builtIn = "http://geotag-service.example:8080/gtg/service/find";
			Assert.Equal(builtIn, RegistryManager.Instance.GetWSUri());

			key.Set("PrimaryServerAddress", "http://localhost:9090/gtg/service/find");
			key.Set("PrimaryServerPort", "9090");
			Assert.Equal(builtIn, RegistryManager.Instance.GetWSUri());

			// Reset drops the port set above, leaving only the template.
			key.Reset();
			key.Set("PrimaryServerAddress", "http://localhost:{0}/gtg/service/find");
			Assert.Equal(builtIn, RegistryManager.Instance.GetWSUri());
		}

		[Fact]
		public void DebugIsOnOnlyForOne()
		{
			// Only the exact string "1" turns debugging on. A missing value, "0" and "yes" all
			// leave it off.
			Assert.False(RegistryManager.Instance.IsDebug());
			key.Set("Debug", "0");
			Assert.False(RegistryManager.Instance.IsDebug());
			key.Set("Debug", "yes");
			Assert.False(RegistryManager.Instance.IsDebug());
			key.Set("Debug", "1");
			Assert.True(RegistryManager.Instance.IsDebug());
		}

		[Fact]
		public void DebugLogIsWrittenToTheDebugFile()
		{
			// A fresh GUID name keeps runs from reading or deleting each other's log files.
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
			key.Set("Debug", "1");
			key.Set("DebugFile", path);
			try
			{
				new IPictPluginImpl().Initialize(RegistryManager.Instance.GetDebugPath());
				// Shutting log4net down flushes and closes its appenders, so the file is complete
				// before it is read and free to be deleted.
				LogManager.Shutdown();

				Assert.Contains("Application started", File.ReadAllText(path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
