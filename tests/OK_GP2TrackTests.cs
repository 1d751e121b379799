/*
 * Builds small track files with TrackFile in a temporary folder and checks what
 * OK_GP2Track.loadFile makes of them: the drawn and saved map, the length, the info from header or
 * checksum, and failure on missing or broken files. A timer closes open forms during each test so
 * an error report cannot block the run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace GP2TrackSelect
{
	public class OK_GP2TrackTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder, which
		/// Dispose deletes with its contents.
		/// </summary>
		private String ms_Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		// a file that fails to load is reported in a message box, which must not stop the run
		private Timer mo_Closer = closeMessageBoxes();

		public void Dispose()
		{
			mo_Closer.Dispose();
			Directory.Delete(ms_Dir, true);
		}

		[Fact]
		public void loadFileDrawsAndSavesTheMap()
		{
			String s_File = TrackFile.write(ms_Dir, "ring.dat", TrackFile.ms_Header, 42);
			OK_GP2Track o_Track = new OK_GP2Track();

			Assert.True(o_Track.loadFile(s_File));

			Assert.Equal(Application.StartupPath, Path.GetDirectoryName(o_Track.getImageFileName()));
			Assert.True(File.Exists(o_Track.getImageFileName()));
			// Four straights of 200 and four curves of 30 give 920 units, and 920 × 4.8768 =
			// 4486.66, which the expected 4487 matches after rounding.
			Assert.Equal(TrackFile.mn_Length, o_Track.getLengthInMeters());
			Bitmap o_Image = o_Track.getTrackImage();
			Assert.Equal(new Size(600, 600), o_Image.Size);
			int[] na_Pixels = Enumerable.Range(0, 600 * 600).Select(n => o_Image.GetPixel(n % 600, n / 600).ToArgb()).ToArray();
			Assert.Contains(Color.Red.ToArgb(), na_Pixels);
			Assert.Contains(Color.Yellow.ToArgb(), na_Pixels);
		}

		[Fact]
		public void loadFileTakesTheSavedMapOfTheSameFile()
		{
			String s_File = TrackFile.write(ms_Dir, "ring.dat", TrackFile.ms_Header, 42);
			OK_GP2Track o_First = new OK_GP2Track();
			Assert.True(o_First.loadFile(s_File));
			// a map that loadFile would never draw: if it is returned, it was read from the file
			new Bitmap(10, 10).Save(o_First.getImageFileName(), System.Drawing.Imaging.ImageFormat.Png);

			// The second load must reuse the image name of the first and return the saved 10-pixel
			// map instead of drawing again.
			OK_GP2Track o_Second = new OK_GP2Track();
			Assert.True(o_Second.loadFile(s_File));

			Assert.Equal(o_First.getImageFileName(), o_Second.getImageFileName());
			Assert.Equal(10, o_Second.getTrackImage().Width);
		}

		[Fact]
		public void loadFileReadsTheInfoFromHeaderOrChecksum()
		{
			OK_GP2Track o_Header = new OK_GP2Track();
			Assert.True(o_Header.loadFile(TrackFile.write(ms_Dir, "header.dat", TrackFile.ms_Header, 42)));
			Assert.Equal(new[] { "Test Ring", "Testland", "2026-12-18", "Jane Doe", "1999", "F1", "A ring", "50", "3" }, o_Header.getGP2Info().Take(9));
			Assert.Equal(42, o_Header.getCheckSum());

			OK_GP2Track o_Monza = new OK_GP2Track();
			// This file has no header, so the checksum alone is expected to select built-in info
			// for the track.
			Assert.True(o_Monza.loadFile(TrackFile.write(ms_Dir, "monza.dat", "", 1161729443)));
			Assert.Equal(new[] { "Monza", "Italy", "Original Microprose Track", "Microprose", "1994", "F1", "Original Microprose Track", "53", "12" }, o_Monza.getGP2Info());

			OK_GP2Track o_Unknown = new OK_GP2Track();
			Assert.True(o_Unknown.loadFile(TrackFile.write(ms_Dir, "unknown.dat", "", 42)));
			// A file with no header and an unknown checksum gives no info, yet its length is still
			// taken from the track data.
			Assert.Null(o_Unknown.getGP2Info());
			Assert.Equal(TrackFile.mn_Length, o_Unknown.getLengthInMeters());
		}

		[Fact]
		public void loadFileReadsCommandC5OfVersion9D80AsSevenWords()
		{
			OK_GP2Track o_Track = new OK_GP2Track();

			// The expected length holds only if all seven words of command C5 are skipped, since
			// leftover words would be read as sections and change the length.
			Assert.True(o_Track.loadFile(TrackFile.write(ms_Dir, "9d80.dat", "", 42, 0x9D80, true)));

			Assert.Equal(TrackFile.mn_Length, o_Track.getLengthInMeters());
		}

		[Fact]
		public void loadFileOfAMissingOrBrokenFileFails()
		{
			OK_GP2Track o_Track = new OK_GP2Track();

			Assert.False(o_Track.loadFile(Path.Combine(ms_Dir, "missing.dat")));

			String s_File = Path.Combine(ms_Dir, "broken.dat");
			File.WriteAllText(s_File, "not a track");
			Assert.False(new OK_GP2Track().loadFile(s_File));
			// the failed load has closed the file again
			File.Open(s_File, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
		}

		/// <summary>
		/// Errors are shown in modal message boxes; the timer returned closes them while it runs.
		/// </summary>
		internal static Timer closeMessageBoxes()
		{
			Timer o_Closer = new Timer { Interval = 300 };
			// The open forms are copied to an array first because closing a form changes the
			// collection.
			o_Closer.Tick += (o_Sender, o_Args) => { foreach (Form o_Form in Application.OpenForms.Cast<Form>().ToArray()) o_Form.Close(); };
			o_Closer.Start();
			return o_Closer;
		}
	}
}
