/*
 * Checks that a language file placed in the program's folder is listed by OK_GP2TrackLanguage, can
 * be made active by name and supplies its lines as items, and that the file is removed again
 * afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GP2TrackSelect
{
	public class OK_GP2TrackLanguageTests
	{
		[Fact]
		public void languageFilesBesideTheProgramAreLoadedAndChosen()
		{
			String s_File = Path.Combine(Application.StartupPath, "test.lng");
			File.WriteAllLines(s_File, new[] { "Testish", "by a test", "Browser", "Icons" });
			try
			{
				OK_GP2TrackLanguage o_Language;
				using (OK_GP2TrackTests.closeMessageBoxes())
					o_Language = new OK_GP2TrackLanguage();
				// Index 0 is already taken by another language, so the written one must come later
				// in the list.
				int n_ID = o_Language.getLanguages().IndexOf("Testish");
				Assert.True(n_ID > 0);

				o_Language.setActiveLanguage("Testish");

				Assert.Equal(n_ID, o_Language.getActiveLanguageID());
				Assert.Equal("Icons", o_Language.getItem(3));
				// The file has only four lines, yet item 55 is still expected to have a text.
				Assert.Equal("Checksum", o_Language.getItem(55));
				Assert.Equal("Testish", o_Language.getLanguageName(n_ID));
				Assert.Equal("test.lng", o_Language.getLanguageFileName(n_ID));
				// An unknown name and the IDs -1 and Count are expected to leave the active
				// language as it was.
				o_Language.setActiveLanguage("Klingon");
				o_Language.setActiveLanguageID(-1);
				o_Language.setActiveLanguageID(o_Language.getLanguages().Count);
				Assert.Equal(n_ID, o_Language.getActiveLanguageID());
				o_Language.setActiveLanguageID(0);
				Assert.Equal("Details", o_Language.getItem(4));
			}
			finally
			{
				File.Delete(s_File);
			}
		}
	}
}
