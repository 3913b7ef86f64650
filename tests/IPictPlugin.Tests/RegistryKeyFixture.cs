using System;
using Microsoft.Win32;
using Xunit;

namespace IPictPlugin.Tests
{
	/// <summary>
	/// A single fixture instance is shared by every test class in the "Registry" collection.
	/// </summary>
	[CollectionDefinition("Registry")]
	public class RegistryCollection : ICollectionFixture<RegistryKeyFixture>
	{
	}

	// Creates the plug-in's key (Reset, called by each test class) for the tests of the "Registry" collection and removes it after.
	public class RegistryKeyFixture : IDisposable
	{
		public void Reset()
		{
			Remove();
			Registry.CurrentUser.CreateSubKey(Constants.RegKey).Close();
		}

		public void Set(string name, string value)
		{
			using (var key = Registry.CurrentUser.OpenSubKey(Constants.RegKey, true))
			{
				key.SetValue(name, value);
			}
		}

		public void Remove()
		{
			// With false, a missing key is not an error, so Remove can run twice.
			Registry.CurrentUser.DeleteSubKeyTree(Constants.RegKey, false);
		}

		public void Dispose()
		{
			Remove();
		}
	}
}
