using System;
using System.IO;
using System.Text;

namespace GP2TrackSelect
{
	/// <summary>
	/// Writes track files laid out as OK_GP2Track reads them: a ring of four straights of 200 units
	/// (the bytes C8 00) and four right-hand curves of 30 units at 3 degrees a unit, the pit lane
	/// leaving at the second straight (command 0x86) and running 100 units straight.
	/// </summary>
	static class TrackFile
	{
		public const String ms_Header = "#GP2INFO|Name|Test Ring|Country|Testland|Created|2026-12-18|Author|Jane Doe|Year|1999|Event|F1|Desc|A ring|Laps|50|Slot|3|x|x|LengthMeters|4|";
		// 920 units of 4.8768 m
		public const int mn_Length = 4487;

		public static String write(String s_Dir, String s_Name, String s_Header, int n_CheckSum, ushort n_Version = 0, bool b_CommandC5 = false)
		{
			MemoryStream o_Stream = new MemoryStream();
			BinaryWriter o_Writer = new BinaryWriter(o_Stream);
			o_Writer.Write(Encoding.ASCII.GetBytes(s_Header));
			o_Stream.Position = 4128;
			o_Writer.Write((ushort)(270 * 182));   // start rotation: heading to the right
			o_Writer.Write((short)0);
			o_Writer.Write((short)-16384);          // top
			o_Writer.Write((short)0);
			o_Writer.Write((short)-16384);          // left
			o_Writer.Write(new byte[4]);
			o_Writer.Write(n_Version);
			o_Writer.Write(new byte[12]);
			for (int i = 0; i < 4; i++)
			{
				if (i == 0) o_Writer.Write((ushort)0x8300);
				if (i == 1) o_Writer.Write((ushort)0x8600);
				if (i == 2 && b_CommandC5) o_Writer.writeWords(new ushort[] { 0xC500, 0, 0, 0, 0, 0, 0 });
				o_Writer.writeWords(new ushort[] { 200, 0, 0, 0, 0 });
				o_Writer.writeWords(new ushort[] { 30, 3 * 182, 0, 0, 0 });
			}
			int n_TrackEnd = (int)o_Stream.Position;
			o_Writer.Write((ushort)0);
			int n_PitLane = (int)o_Stream.Position;
			o_Writer.writeWords(new ushort[] { 100, 0, 0, 0, 0, 0xFFFF });
			o_Writer.Write(n_CheckSum);
			o_Stream.Position = 4112;
			o_Writer.Write(0);
			o_Writer.Write(n_TrackEnd - 4128);
			o_Writer.Write(n_PitLane - 4128);
			String s_File = Path.Combine(s_Dir, s_Name);
			File.WriteAllBytes(s_File, o_Stream.ToArray());
			return s_File;
		}

		static void writeWords(this BinaryWriter o_Writer, ushort[] na_Words)
		{
			foreach (ushort n_Word in na_Words) o_Writer.Write(n_Word);
		}
	}
}
