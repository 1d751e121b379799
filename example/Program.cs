using System;

namespace GP2TrackSelect
{
	/// <summary>
	/// Prints the info of the track files named on the command line, in the language that the
	/// settings name, and where their maps were saved.
	/// </summary>
	class Program
	{
		static void Main(String[] sa_Args)
		{
			OK_GP2TrackRegistrySettings o_Settings = new OK_GP2TrackRegistrySettings();
			OK_GP2TrackLanguage o_Language = new OK_GP2TrackLanguage();
			o_Language.setActiveLanguage(o_Settings.getVal("language"));
			// header texts of name, country, created, author, year, event, description, laps, slot
			int[] na_Headers = new int[] { 13, 14, 23, 19, 16, 18, 22, 20, 21 };
			foreach (String s_File in sa_Args)
			{
				OK_GP2Track o_Track = new OK_GP2Track();
				if (!o_Track.loadFile(s_File)) continue;
				Console.WriteLine(o_Language.getItem(15) + ": " + o_Track.getFileName());
				String[] sa_Info = o_Track.getGP2Info();
				for (int i = 0; sa_Info != null && i < na_Headers.Length; i++)
					Console.WriteLine(o_Language.getItem(na_Headers[i]) + ": " + sa_Info[i]);
				Console.WriteLine(o_Language.getItem(17) + ": " + o_Track.getLengthInMeters() + " m");
				Console.WriteLine(o_Language.getItem(55) + ": " + o_Track.getCheckSum());
				Console.WriteLine(o_Track.getImageFileName());
			}
		}
	}
}
