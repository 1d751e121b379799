using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;

namespace GP2TrackSelect
{
	/// <summary>
	/// 
	/// Object for handling language-dependent text.
	/// 
	/// </summary>
	///
	/// <remarks>
	///
	/// This object holds an array of strings that are the standard language, english.
	/// std_items : array for integer-numbered access to the strings
	///
	/// All translations are loaded as an array of string-arrays and always have English
	/// default strings if not all items are translated.
	/// 
	/// The name of a language is loaded on the 1st index of the string-array.
	/// All following strings are the items of the language.
	///
	/// Currently all language files are loaded at the beginning. The files are searched for
	/// in the startup-path of the program (not the startup-dir given by command-line!).
	///
	/// Language are files with the extension lng placed in GP2TrackBrowser's startup-path.
	/// 
	/// </remarks>

	public class OK_GP2TrackLanguage
	{
		// array holding the English standard-texts
		private String[] msa_StandardLanguageItems = new String[]{"Standard English", // Language-Name
			"English language version by Jane Doe (jane.doe@mail.example)",
			"GP2TrackBrowser",
			"Track Preview Icons",    // lng_rdb_preview
			"Details",      // lng_rdb_details
			"Directory to scan",        // lng_scandir
			"Scan subfolders",        // lng_subs
			"&Search for tracks...",  // lng_search
			"Waiting",      // lng_status_ready
			"Creating file list... (",// lng_status_searching1
			"files found)",          // lng_status_searching2
			"Scanning files... (",    // lng_status_scanning1
			"finished)",          // lng_status_scanning2
			"Track",          // lng_hdr_name
			"Country",        // lng_hdr_country
			"Filename",       // lng_hdr_filename
			"Year",         // lng_hdr_year
			"Length",         // lng_hdr_length
			"Event",        // lng_hdr_event
			"Author",       // lng_hdr_author
			"Laps",         // lng_hdr_laps
			"Slot",         // lng_hdr_slot
			"Description",        // lng_hdr_desc
			"Created",        // lng_hdr_created
			"Use as",       // lng_setitem
			"Locate &GP2.EXE...",     // lng_info_locatefile
			"Please locate your GP2.EXE's directory!",  // lng_info_locatefile_dialog
			"&Open GP2Lap cfg-file...",     // lng_open
			"Open GP2Lap cfg-file as &basis...",  // lng_open_as
			"&Save GP2Lap cfg-file as...",    // lng_save
			"&Exit",        // lng_exit
			"&?",         // lng_help
			"&Info",        // lng_info
			"Contact:",       // lng_author
			"Version: ",      // lng_version
			"The author of this software takes no responsibility for it's use." + 
			" Using this software is only allowed in EU-states!",
			"GP2TrackBrowser may be distributet freely, but remains the author's property.",
			"&Close",       // lng_close
			"Language: ",     // lng_language
			"View",         // lng_view
			"Filename (DOS)",       // lng_viewmode_dos
			"&File",        // lng_file
			"E&xtras",        // lng_extras
			"&View large Track-Image",      // lng_viewimg
			"No GP2-Trackfiles were found in this directory!",  // lng_warn_nothingfound
			"is not in your list of scanned tracks.",       // lng_warn_notscanned
			"&Track",       // lng_track
			"&Clear list",            // lng_clist
			"The file",       // lng_saved
			"was successfully saved",       // lng_saved2
			"The file",       // lng_notsaved
			"could not be saved",       // lng_notsaved2
			"The file",       // lng_changed
			"was changed, do you want to save changes?",        // lng_changed2
			"(No File)",        // lng_nofile
			"Checksum"        // lng_checksum
		};
		
		/// <summary>
		/// Each entry is an ArrayList of strings; index 0 is always the built-in English list, and
		/// item 0 of every list is the language name.
		/// </summary>
		private ArrayList mo_Languages = new ArrayList();        // language-arrays
		/// <summary>
		/// Kept parallel to mo_Languages: entry i names the file that produced language i, so both
		/// lists must only grow together.
		/// </summary>
		private ArrayList mo_LanguageFiles = new ArrayList();    // language-filenames
		private int		mn_ActiveLanguage= 0;			// active language

		/// <summary>
		/// Constructor that adds the English standard language and all other languages.
		/// </summary>
		public OK_GP2TrackLanguage()
		{
			// index 0 must contain "[implemented]"
			mo_LanguageFiles.Add("[implemented]");
			// create that very first language object
			ArrayList temp = new ArrayList();
			// Copied into an ArrayList so the standard language has the same shape as loaded ones
			// and can serve as the fill-in source for them.
			foreach (String itemstring in msa_StandardLanguageItems) temp.Add(itemstring);
			mo_Languages.Add(temp);
			// search for language-files, load them, set the prepared array with standard items
			searchLanguageFiles();
		}

		/// <summary>
		/// Search for language-files in the startup-directory.
		/// </summary>
		private void searchLanguageFiles()
		{
			// search in the startup-directory of the program
			DirectoryInfo di = new DirectoryInfo(Application.StartupPath);
			// Only files directly in the startup path are found; subfolders are not searched.
			FileInfo[] fi = di.GetFiles("*.lng");
			// for all occurences, get the filenames
			foreach (FileInfo fic in fi) loadLanguage(fic.Name);
		}

		/// <summary>
		/// Loads language-files and creates new objects that are added to language-array.
		/// </summary>
		private void loadLanguage(String s_LngFile)
		{
			// StartupPath may or may not end in a directory separator (a drive root does), so one is
			// appended only when missing.
			String s_Path = Application.StartupPath;
			if (s_Path.Substring(s_Path.Length-1, 1) != Path.DirectorySeparatorChar.ToString()) s_Path += Path.DirectorySeparatorChar;
			ArrayList Textlines = new ArrayList();
			// try to read file
			try
			{
				String s_Textline;
				// Encoding.Default is the system ANSI code page, so a language file must be saved
				// in that code page for its accented characters to show correctly.
				StreamReader fi_CfgFile = new StreamReader(s_Path+s_LngFile, Encoding.Default);
				while ((s_Textline = fi_CfgFile.ReadLine())!=null) Textlines.Add(s_Textline);
				// Only reached when reading succeeds; an exception while reading skips this Close
				// and leaves the reader open.
				fi_CfgFile.Close();
				// now fill in the English standard texts if items were missing in the language-file
				ArrayList ar_Std = (ArrayList)mo_Languages[0];
				while (Textlines.Count<ar_Std.Count) Textlines.Add((String)ar_Std[Textlines.Count]);
				// now add the language as another array
				mo_Languages.Add(Textlines);
				// Added only after the text list, and only when no exception occurred, so a failed
				// file leaves both lists the same length.
				mo_LanguageFiles.Add(s_LngFile);
			}
			catch (Exception ex)
			{
				// A bad file is reported and skipped; loading of the other files continues.
				MessageBox.Show("Error reading language file '" + s_Path + s_LngFile + "'" + ex);
			}
		}

		/// <summary>
		/// Sets the active language through an ID.
		/// </summary>
		public void setActiveLanguageID(int n_LanguageID)
		{
			// A negative ID or one past the loaded languages is ignored and the current language
			// stays active.
			if (mo_Languages.Count > n_LanguageID && n_LanguageID >= 0) mn_ActiveLanguage = n_LanguageID;
		}

		/// <summary>
		/// Sets the active language through the name of the language, which is
		/// item 0 in the language-array.
		/// </summary>
		public void setActiveLanguage(String s_LanguageName)
		{
			// No break: if several languages share a name, the last one wins; an unknown name
			// leaves the active language unchanged.
			for (int i=0; i<mo_Languages.Count; i++)
			{
				ArrayList ar_Temp = (ArrayList)mo_Languages[i];
				// String == compares by value in C#, not by reference.
				if ((String)ar_Temp[0]==s_LanguageName)
					mn_ActiveLanguage = i;
			}
		}

		/// <summary>
		/// Returns the translated text with the given number.
		/// </summary>
		/// <remarks>
		/// This is the key function for all other program modules that want to have language-support.
		/// </remarks>
		/// <param name="n_ItemID">item-number for accessing the strings</param>
		/// <returns>translated string corresponding to numerical identifier</returns>
		public String getItem(int n_ItemID)
		{
			ArrayList ar_Temp = (ArrayList)mo_Languages[mn_ActiveLanguage];
			// A language file with extra lines is kept whole, so a translation can never be
			// shorter than English, but an ID past the English count throws.
			return (String)ar_Temp[n_ItemID];
		}

		/// <summary>
		/// Returns the name of the language in item 0 of the text-array for the given language-array number.
		/// </summary>
		/// <param name="n_LanguageID">number of the language-array</param>
		/// <returns>Full name of the language (written in the prepared array)</returns>
		public String getLanguageName(int n_LanguageID)
		{
			ArrayList ar_Temp = (ArrayList)mo_Languages[n_LanguageID];
			return (String)ar_Temp[0];
		}

		/// <summary>
		/// Returns the number of the current active language-array.
		/// </summary>
		/// <returns>Number of language-array</returns>
		public int getActiveLanguageID() { return mn_ActiveLanguage; }

		/// <summary>
		/// Returns all available languages as array of text-arrays.
		/// </summary>
		/// <returns>All possible language-names (written in the prepared arrays)</returns>
		public ArrayList getLanguages()
		{
			ArrayList ar_Temp = new ArrayList();

			for (int i=0; i<mo_Languages.Count; i++)
			{
				ArrayList ar_Temp2 = (ArrayList)mo_Languages[i];
				// The result lists the names in language-ID order, so a list position can be
				// passed back to setActiveLanguageID.
				ar_Temp.Add((String)ar_Temp2[0]);
			}
			return ar_Temp;
		}

		/// <summary>
		/// Returns the filename for the language-array.
		/// </summary>
		/// <param name="n_LanguageID">number of the language-array</param>
		/// <returns>filename</returns>
		public String getLanguageFileName(int n_LanguageID)
		{
			// Index 0 returns the "[implemented]" marker rather than a real file name.
			return (String)mo_LanguageFiles[n_LanguageID];
		}
	}
}
