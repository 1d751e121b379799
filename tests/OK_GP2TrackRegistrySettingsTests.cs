/*
 * Runs the settings class against a wiped registry key to check that defaults are written on first
 * start, that an update reaches later instances, and that unknown names are refused.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace GP2TrackSelect
{
	public class OK_GP2TrackRegistrySettingsTests
	{
		[Fact]
		public void settingsAreWrittenOnFirstStartAndKeptAfterUpdate()
		{
			// Passing false keeps the call from throwing when the key does not exist yet.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\GP2TrackBrowser", false);

			OK_GP2TrackRegistrySettings o_Settings = new OK_GP2TrackRegistrySettings();

			Assert.Equal("c:\\", o_Settings.getVal("dir"));
			Assert.Equal("preview", Registry.CurrentUser.OpenSubKey(@"Software\GP2TrackBrowser").GetValue("viewmode"));
			Assert.True(o_Settings.updateKey("language", "Testish"));
			Assert.Equal("Testish", new OK_GP2TrackRegistrySettings().getVal("language"));
			Assert.Null(o_Settings.getVal("unknown"));
			Assert.False(o_Settings.updateKey("unknown", "x"));
		}
	}
}
