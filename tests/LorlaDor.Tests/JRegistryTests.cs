/*
 * Round-trips a value under a fresh per-user key: missing reads give null or the default, saved
 * values read back, and a repeated delete is harmless.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace LorlaDor.Tests
{
	public class JRegistryTests
	{
		[Fact]
		public void SavedValuesReadBackAndDeletedOnesAreGone()
		{
			string key = @"Software\LorlaDorTests\" + Guid.NewGuid();
			try {
				Assert.Null(JRegistry.GetValue(Registry.CurrentUser, key, "user"));
				Assert.Equal("none", JRegistry.GetValue(Registry.CurrentUser, key, "user", "none"));

				JRegistry.SaveValue(Registry.CurrentUser, key, "user", "anna");
				Assert.Equal("anna", JRegistry.GetValue(Registry.CurrentUser, key, "user", "none"));
				Assert.Null(JRegistry.GetValue(Registry.CurrentUser, key, "pass"));

				JRegistry.DeleteValue(Registry.CurrentUser, key, "user");
				// A second delete of a value that is already gone must not throw.
				JRegistry.DeleteValue(Registry.CurrentUser, key, "user");
				Assert.Null(JRegistry.GetValue(Registry.CurrentUser, key, "user"));
			}
			finally {
				// Removes the test key even when an assertion fails, with no error if the key was
				// never created.
				Registry.CurrentUser.DeleteSubKeyTree(key, false);
			}
		}
	}
}
