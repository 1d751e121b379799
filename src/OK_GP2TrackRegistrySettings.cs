using System;
using Microsoft.Win32;

namespace GP2TrackSelect
{
	/// <summary>
	/// Class to handle registry accesses
	/// </summary>
	public class OK_GP2TrackRegistrySettings
	{
		// Keys
		private String[] msa_RegKeys = new String[]{"dir", 
			"gp2.exe", 
			"language",
			"viewmode",
			"scan_subfolders",
			"clear_list"
		};
		// Values
		private String[] msa_RegVals = new String[]{"c:\\", 
			"", 
			"", 
			"preview",
			"yes",
			"yes"
		};
		// The path under HKEY_CURRENT_USER in the registry
		private String ms_RegDir = @"Software\GP2TrackBrowser";

		/// <summary>
		/// Constructor checking if Registry-entries can be read at first startup, and if not, write'em.
		/// </summary>
		public OK_GP2TrackRegistrySettings()
		{
			// A missing key or value makes loading fail, so the defaults (together with any values
			// read before the failure) are written back.
			if (!(loadRegSettings())) saveRegSettings();
		}

		/// <summary>
		/// Returns the value of the key
		/// </summary>
		public String getVal(String s_key)
		{
			for (int i=0; i<msa_RegKeys.Length; i++)
				if (msa_RegKeys[i]==s_key)
					return msa_RegVals[i];
			// Unknown keys return null; keys are matched case-sensitively.
			return null;
		}

		/// <summary>
		/// Loads the registry-values (see registry-dir, ms_RegDir)
		/// </summary>
		/// <returns>true if loading was successful</returns>
		private bool loadRegSettings()
		{
			try
			{
				RegistryKey rk = Registry.CurrentUser;
				// OpenSubKey returns null when the key is absent; the resulting
				// NullReferenceException is caught and reported as a failed load.
				rk = rk.OpenSubKey(ms_RegDir);
				// now get all possible keys
				for (int i=0; i<msa_RegKeys.Length; i++)
					msa_RegVals[i] = rk.GetValue(msa_RegKeys[i]).ToString();
				rk.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Saves the registry-settings for all values.
		/// </summary>
		/// <returns>true if saving was successful</returns>
		private bool saveRegSettings()
		{
			try
			{
				RegistryKey rk = Registry.CurrentUser;
				// CreateSubKey opens the key if it already exists, so this is harmless on later
				// saves.
				rk.CreateSubKey(ms_RegDir).Close();
				// Reopened with write access because the key from Registry.CurrentUser alone
				// cannot be used for SetValue on the subkey.
				rk = rk.OpenSubKey(ms_RegDir, true);
				for (int i=0; i<msa_RegKeys.Length; i++) rk.SetValue(msa_RegKeys[i], msa_RegVals[i]);
				rk.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sets a new value to the given String (because registry changed), and then saves the registry.
		/// </summary>
		/// <returns>true is saving succeeded</returns>
		public bool updateKey(String s_key, String s_val)
		{
			bool retval = false;
			for (int i=0; i<msa_RegKeys.Length; i++)
				if (msa_RegKeys[i]==s_key)
				{
					msa_RegVals[i] = s_val;
					// An unknown key changes nothing and returns false without writing to the
					// registry.
					retval = true;
				}
			if (retval)
				return saveRegSettings();
			else
				return false;
		}
	}
}
