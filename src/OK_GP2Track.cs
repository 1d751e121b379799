/*
 * Reads a binary track file, builds metadata for it and renders a 600x600 PNG map of the track and
 * its pit lane. The map is cached in the application's startup folder. preLoadFile runs first: it
 * reads the `#GP2INFO|...` header and the trailing checksum, derives an SHA1-based image name, and
 * tries to load an existing PNG with that name. Only when no cached image loads does loadFile
 * parse the sector lists, draw the track through OK_DrawLine, and save the PNG. The next
 * preLoadFile computes the same name and finds it. Both methods share the info array, checksum,
 * length and image fields through the instance.
 */
using System;
using System.Text;

using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace GP2TrackSelect
{
    /// <summary>
    /// Holds the state of one track file across preLoadFile and loadFile. Callers read the results
    /// afterwards through the get methods.
    /// </summary>
    public class OK_GP2Track
    {
        /// <summary>
        /// Signed 32-bit value read little-endian from the last four bytes of the file. It picks
        /// the built-in info when the header is absent and is part of the cache hash.
        /// </summary>
        private int mn_CheckSum;
        /// <summary>
        /// Full path of the PNG either loaded from cache or saved by loadFile. It stays null until
        /// one of those succeeds.
        /// </summary>
        private string ms_ImageFile;
        /// <summary>
        /// Drawing canvas; start coordinates are scaled to its width and height, so changing the
        /// size rescales the map. preLoadFile replaces it with the cached bitmap on a hit.
        /// </summary>
        private Bitmap mo_TrackImage = new Bitmap(600, 600);
        /// <summary>
        /// Slots 0 to 8 hold Name, Country, Created, Author, Year, Event, Desc, Laps and Slot, in
        /// that order. The checksum table replaces the array with a nine-element one.
        /// </summary>
        private string[] msa_GP2Info = new string[10] ;
        /// <summary>
        /// Set when either the text header or a known checksum supplied the info. getGP2Info
        /// returns null while it is false.
        /// </summary>
        private bool mb_HasGP2Info = false;
        private string ms_FileName = "";
        /// <summary>
        /// Filled from the header's LengthMeters field, from the checksum table, or computed from
        /// sector distances in loadFile.
        /// </summary>
        private int mn_TrackLength = 0;

        public OK_GP2Track()
        {

        }

        /// <summary>
        /// Returns true on a cache hit or after drawing and saving the image. It returns false,
        /// after showing a message box, when parsing or saving throws.
        /// </summary>
        public bool loadFile(string filename)
        {
            // preLoadFile has already filled the info array and checksum by this point, so the
            // drawing and hashing below reuse them.
            if (preLoadFile(filename))
            {
                return true;
            }
            else
            {

            // Multiplies every distance in the drawing loops; at 1 each distance unit becomes one
            // drawing step.
            ms_FileName = filename;
            int scale = 1;
            FileStream fileStream = null;

            try
            {
                // Code page 28591 is the single-byte ISO-8859-1 encoding, so each PeekChar looks
                // at exactly one byte and the loop can copy the file byte by byte.
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader binReader = new BinaryReader(fileStream, Encoding.GetEncoding(28591));

                // read file into byte array
                byte[] buffer = new byte[10000000];
                // Ends as the count of bytes copied; everything after it in the buffer stays zero.
                int pos = 0;
                binReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                while (binReader.PeekChar() > -1)
                {
                    buffer[pos] = binReader.ReadByte();
                    pos++;                    
                }

                // Three Int32 values stored at fixed positions, each shifted by 4128 to give an
                // absolute buffer index. For example, a stored 1000 becomes index 5128. offset1
                // starts the header and main sector list, offset2 bounds that list, and offset3
                // starts the pit list.
                int offset1 = System.BitConverter.ToInt32(buffer, 4112) + 4128;
                int offset2 = System.BitConverter.ToInt32(buffer, 4116) + 4128;
                int offset3 = System.BitConverter.ToInt32(buffer, 4120) + 4128;

                // The start rotation, vertical and horizontal positions are read at offset1,
                // offset1+4 and offset1+8. The rotation is an unsigned 16-bit value and the
                // positions are signed 16-bit values.
                uint topRotation = System.BitConverter.ToUInt16(buffer, offset1);
                int top = System.BitConverter.ToInt16(buffer, offset1 + 4);
                int left = System.BitConverter.ToInt16(buffer, offset1 + 8);

                // The unsigned 16-bit word at offset1+14 selects the length used for command 197
                // below.
                int trackVersion = System.BitConverter.ToUInt16(buffer, offset1 + 14);

                // Length in 16-bit words of each command, indexed by the command word's high byte.
                // Skipping a command moves the pointer by (length-1)*2+2, that is length*2 bytes.
                int[] commandLengths = new int[]
                {
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    2, 2, 2, 1, 1, 3, 1, 1, 2, 2, 6, 6, 2, 2, 3, 3,
                    2, 2, 2, 2, 2, 2, 1, 1, 2, 2, 3, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 3, 3, 1, 2, 4, 3, 5, 3, 2, 3,
                    2, 2, 2, 2, 3, 3, 2, 2, 14, 2, 3, 5, 8, 3, 3, 3,
                    2, 2, 3, 3, 4, 0, 2, 3, 8, 9, 5, 5, 3, 4, 2, 2,
                    3, 1, 2, 2, 1, 2, 1, 1, 1, 2, 2, 1, 2, 1, 4, 4,
                    2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1
                };

                // Only these five version values give command 197 a length of 7, that is 14 bytes;
                // every other version gives it 8, that is 16 bytes.
                switch (trackVersion)
                {
                    case 0xD80:
                    case 0xD8A:
                    case 0x1D80:
                    case 0x1D8A:
                    case 0x9D80:
                        commandLengths[197] = 7;
                        break;


                    default:
                        commandLengths[197] = 8;
                        break;
                }

                                
                // The sector list begins 28 bytes after offset1.
                int i1 = offset1 + 28;
                int z;
                // Starts at -1 so the first pass makes it 0; it ends as the index of the last
                // sector, which is why the loops below run to i <= sc.
                int sc = -1; // sector counter
                // Stays -1 when no 0x86 command appears, which later disables the pit-lane
                // drawing.
                int pitSector = -1;
                int[] dists = new int[1000];
                int[] crvs = new int[1000];
                double[] degs = new double[1000];

                // Set by the first command and never cleared. Words before it advance two bytes
                // each, and every sector from then on is read as a full data block.
                bool mark = false;


                // Words are little-endian, so buffer[i1+1] is the high byte. The list ends at a
                // 0xFFFF word, at a 0x0000 word, or once the pointer reaches offset2.
                while ((buffer[i1 + 1] != 0xFF || buffer[i1] != 0xFF) && (buffer[i1 + 1] != 0x0 || buffer[i1] != 0x0) && i1 < offset2)
                {
                    sc++;
                    // A high byte above 127 marks a command word. All commands in front of a
                    // sector are skipped before its data is read.
                    while (buffer[i1 + 1] > 127)
                    {
                        mark = true;

                        z = buffer[i1 + 1];
                        // If several 0x86 commands appear, the last one sets the pit sector.
                        if (z == 0x86)
                        {
                            pitSector = sc;
                        }
                        i1 = i1 + (commandLengths[z] - 1) * 2 + 2;   // offset pointer to sector data block
                    }
                    if (mark)
                    {
                        // The data block is read as a signed 16-bit distance and a signed 16-bit
                        // curve; the pointer then jumps 10 bytes to the next word after the block.
                        dists[sc] = System.BitConverter.ToInt16(buffer, i1); // read  distance
                        crvs[sc] = System.BitConverter.ToInt16(buffer, i1 + 2); // read curve
                        i1 = i1 + 10;            // offset to last word of sector that has the degree of slope
                        // The curve is divided by 182.0 to get the per-step turn passed to
                        // turnRight. For example, a curve of 364 gives 2.0 and -91 gives -0.5.
                        degs[sc] = crvs[sc] / 182.0;
                    }
                    else
                    {
                        // A sector counted before any command leaves its distance at 0, so it adds
                        // nothing to the length or drawing.
                        i1 = i1 + 2;
                    }

                }

                // The pit list ends only at a 0xFFFF word. Unlike the main list, every iteration
                // reads a data block, whether or not commands preceded it.
                i1 = offset3;
                int pitSc = -1;
                int[] pitDists = new int[1000];
                int[] pitCrvs = new int[1000];
                double[] pitDegs = new double[1000];

                while (buffer[i1 + 1] != 0xFF || buffer[i1] != 0xFF)
                {

                    pitSc++;
                    while (buffer[i1 + 1] > 127)
                    {
                        z = buffer[i1 + 1];
                        i1 = i1 + (commandLengths[z] - 1) * 2 + 2;   // offset pointer to sector data block
                    }
                    pitDists[pitSc] = System.BitConverter.ToInt16(buffer, i1); // read  distance
                    pitCrvs[pitSc] = System.BitConverter.ToInt16(buffer, i1 + 2); // read curve
                    i1 = i1 + 10;            // offset to last word of sector that has the degree of slope
                    pitDegs[pitSc] = pitCrvs[pitSc] / 182.0;

                }

                double trackLength = 0;
                // Sums every main-list distance times 4.8768. For example, distances 100 and 50
                // give 150*4.8768 = 731.52. Convert.ToInt32 rounds that to 732, and the result
                // replaces any length taken from the header.
                for (int i = 0; i <= sc; i++)
                {
                    trackLength = trackLength + dists[i] * 4.8768;
                }
                mn_TrackLength = Convert.ToInt32(trackLength);

                // The parsed values live in local arrays from here on, so the reader and stream
                // can close before drawing; the finally block closes the stream again harmlessly.
                binReader.Close();
                fileStream.Close();

                Graphics g = Graphics.FromImage(mo_TrackImage);

                g.Clear(Color.White);

                // Each position is divided by 32767 and mapped onto the canvas as value*half+half.
                // For example, left = 16384 on a 600-pixel width gives about 450. The angle uses
                // integer division: topRotation 16380 gives -90 + 270 = 180.
                OK_DrawLine line = new OK_DrawLine(g, (left / 32767.0) * (mo_TrackImage.Width / 2.0) + (mo_TrackImage.Width / 2.0), (top / 32767.0) * (mo_TrackImage.Height / 2.0) + (mo_TrackImage.Height / 2.0), -topRotation / 182 + 270);
                // The main track is drawn 6 pixels wide in red.
                line.dropPen();
                line.PenWidth = 6;
                line.PenColor = Color.Red;

                double pitX = 0;
                double pitY = 0;
                double pitAngle = 0;


                // Each sector is drawn one distance unit per iteration, so a sector with distance
                // 0 draws nothing.
                for (int i = 0; i <= sc; i++)
                {
                    // The pen position and heading at the start of the pit sector are saved, so
                    // the pit lane can branch off from that exact point.
                    if (i == pitSector)
                    {
                        pitAngle = line.getAngle();
                        pitX = line.getX();
                        pitY = line.getY();
                    }
                    // Turning sectors turn a little, then draw a short overlapping stroke for
                    // every unit of distance. The strokes total three units back and four forward,
                    // so the pen ends one unit further along after each step.
                    if (degs[i] > 0)
                    {

                        // For example, distance 20 with degs 2.0 gives 20 steps of 2.0 each, 40 in
                        // total.
                        for (int j = 1; j <= dists[i] * scale; j++)
                        {

                            line.turnRight(degs[i] / scale);

                            line.backward(2);
                            line.forward(4);
                            line.backward(1);

                        }
                    }
                    if (degs[i] < 0)
                    {

                        for (int j = 1; j <= dists[i] * scale; j++)
                        {

                            line.turnRight(degs[i] / scale);

                            line.backward(2);
                            line.forward(4);
                            line.backward(1);

                        }

                    }
                    // Straight sectors are drawn in one stroke that overshoots two units at each
                    // end, with the same net advance of dists[i] units.
                    if (degs[i] == 0)
                    {
                        line.backward(2);
                        line.forward(dists[i] * scale + 4);
                        line.backward(2);
                    }

                }

                // The pit lane is drawn only when a 0x86 command was found, starting from the
                // saved point in yellow at width 3.
                if (pitSector >= 0)
                {
                    line.setPoint(pitX, pitY, pitAngle);
                    line.PenColor = Color.Yellow;
                    line.PenWidth = 3;
                    // This mirrors the main loop with shorter overlaps. Curves go one back, three
                    // forward and one back per unit; straights overshoot one unit at each end.
                    for (int i = 0; i <= pitSc; i++)
                    {

                        if (pitDegs[i] > 0)
                        {

                            for (int j = 1; j <= pitDists[i] * scale; j++)
                            {
                                line.turnRight(pitDegs[i] / scale);
                                line.backward(1);
                                line.forward(3);
                                line.backward(1);
                            }
                        }
                        if (pitDegs[i] < 0)
                        {

                            for (int j = 1; j <= pitDists[i] * scale; j++)
                            {
                                line.turnRight(pitDegs[i] / scale);
                                line.backward(1);
                                line.forward(3);
                                line.backward(1);
                            }

                        }
                        if (pitDegs[i] == 0)
                        {
                            line.backward(1);
                            line.forward(pitDists[i] * scale + 2);
                            line.backward(1);
                        }

                    }
                }
                // The pen returns to the computed start point and heading to place the direction
                // arrow over the drawn track.
                line.setPoint((left / 32767.0) * (mo_TrackImage.Width / 2.0) + (mo_TrackImage.Width / 2.0), (top / 32767.0) * (mo_TrackImage.Height / 2.0) + (mo_TrackImage.Height / 2.0), -topRotation / 182 + 270);
                line.PenColor = Color.Black;
                line.PenWidth = 2;
                line.drawArrow(16);
                // The caption combines name, country, year and length at the bottom-left; a null
                // info entry appears as empty text. The file path goes in small type at the
                // top-left.
                using (Font font = new Font("Arial", 10, FontStyle.Bold))
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(0, 48, 0)))
                    g.DrawString(msa_GP2Info[0] + ", " + msa_GP2Info[1] + " - " + msa_GP2Info[4] + " (" + mn_TrackLength.ToString() + "m)", font, brush, 20, 580);
                using (Font font = new Font("Arial", 7, FontStyle.Regular))
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(128, 128, 160)))
                    g.DrawString(ms_FileName, font, brush, 5, 5);
                g.Dispose();

                // This must list exactly the same parts in the same order as preLoadFile, or the
                // cache lookup there will never find this file. The checksum is written as
                // lowercase hexadecimal, and negative values use their two's-complement digits,
                // for example -1 gives ffffffff.
                string[] hashParts = new String[] { filename.ToLower(), msa_GP2Info[0], msa_GP2Info[1], msa_GP2Info[2], msa_GP2Info[3], msa_GP2Info[4], msa_GP2Info[5], msa_GP2Info[6], msa_GP2Info[7], msa_GP2Info[8], Convert.ToString(mn_CheckSum, 16) };


                string savename = generateSHA1(String.Concat(hashParts)) + ".png";
                // A separator is added only when the startup path does not already end with one,
                // to avoid a doubled separator.
                if (Application.StartupPath.Substring(Application.StartupPath.Length - 1, 1) != Path.DirectorySeparatorChar.ToString())
                    savename = Application.StartupPath + Path.DirectorySeparatorChar + savename;
                else
                    savename = Application.StartupPath + savename;


                // Saving under the hashed name is what lets the next preLoadFile for the same file
                // and info load the image instead of redrawing.
                this.mo_TrackImage.Save(savename, System.Drawing.Imaging.ImageFormat.Png);
                ms_ImageFile = savename;
                return true;
            }
            catch (Exception exc)
            {

                // Any failure in reading, parsing, drawing or saving is reported here with the
                // path and the exception text in upper case.
                System.Windows.Forms.MessageBox.Show("Error reading file \'" + filename + "\':\n\n" + exc.ToString().ToUpper());
                return false;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }
        }

        /// <summary>
        /// Reads the header and checksum and fills the info fields. It returns true only when a
        /// cached PNG for this file loads, and false on a cache miss or any exception. The info it
        /// sets stays in place even when it returns false, and loadFile relies on it.
        /// </summary>
        public bool preLoadFile(string filename)
        {
            ms_FileName = filename;
            FileStream fileStream = null;
            try
            {

                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read); 
                BinaryReader binReader = new BinaryReader(fileStream, Encoding.GetEncoding(28591));


                // buffer first 4096 bytes
                byte[] buffer = new byte[4096];
                int j = 0;
                binReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                // Copies at most the first 4096 bytes. For a shorter file the rest of the buffer
                // stays zero and decodes as NUL characters.
                while (binReader.PeekChar() > -1 && j < 4096)
                {
                    buffer[j] = binReader.ReadByte();
                    j++;
                }

                // buffer checksum
                binReader.BaseStream.Seek(-4, SeekOrigin.End);
                // The reader is moved to four bytes before the end, so the checksum is read
                // regardless of file length.
                mn_CheckSum = binReader.ReadInt32();

                // trackname/info
                string trackInfo = System.Text.Encoding.Default.GetString(buffer, 0, 4096);

                                        
                // Splitting on '|' puts tag/value pairs at fixed positions. Each value is taken
                // only when its tag matches, and parts 19 and 20 are skipped. A header with fewer
                // than 22 parts makes the indexing throw, which the outer catch turns into false.
                string[] trackInfos = trackInfo.Split('|');

                // Without this exact first part the file is treated as having no text header, and
                // the checksum table below is tried.
                if (trackInfos[0] == "#GP2INFO")
                {
                    mb_HasGP2Info = true;
                    if (trackInfos[1] == "Name")
                        this.msa_GP2Info[0] = trackInfos[2];
                    if (trackInfos[3] == "Country")
                        this.msa_GP2Info[1] = trackInfos[4];
                    if (trackInfos[5] == "Created")
                        this.msa_GP2Info[2] = trackInfos[6];
                    if (trackInfos[7] == "Author")
                        this.msa_GP2Info[3] = trackInfos[8];
                    if (trackInfos[9] == "Year")
                        this.msa_GP2Info[4] = trackInfos[10];
                    if (trackInfos[11] == "Event")
                        this.msa_GP2Info[5] = trackInfos[12];
                    if (trackInfos[13] == "Desc")
                        this.msa_GP2Info[6] = trackInfos[14];
                    if (trackInfos[15] == "Laps")
                        this.msa_GP2Info[7] = trackInfos[16];
                    if (trackInfos[17] == "Slot")
                        this.msa_GP2Info[8] = trackInfos[18];

                    // Convert.ToInt32 throws on a non-numeric value here, which also ends in a
                    // false return.
                    if (trackInfos[21] == "LengthMeters")
                        this.mn_TrackLength = Convert.ToInt32(trackInfos[22]);



                }


                // Files with no header, or a header the fields above could not fill, fall back to
                // a table keyed by the checksum. An unknown checksum leaves the info flag false.
                if (!mb_HasGP2Info)
                {

                    switch (mn_CheckSum)
                    {
                        case -256010655: // T1 Circuit Aida
                            // Each entry supplies all nine fields in the same order as the header
                            // parsing and sets a fixed length.
                            this.msa_GP2Info = new string[]
                            {
				                "T1 Circuit Aida",
                                "Paficic",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "83",
                                "2",
                            };
                            mn_TrackLength = 3701;
                            mb_HasGP2Info = true;
                            break;
                        case -2009288743: // Silverstone
                            this.msa_GP2Info = new string[]
                            {
				                "Silverstone",
                                "England",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "60",
                                "8",
                            };
                            mn_TrackLength = 5057;
                            mb_HasGP2Info = true;
                            break;
                        case 455534040: // Estoril
                            this.msa_GP2Info = new string[]
                            {
				                "Estoril",
                                "Portugal",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "71",
                                "13",
                            };
                            mn_TrackLength = 5335;
                            mb_HasGP2Info = true;
                            break;
                        case -646472721: // Gilles Villeneuve
                            this.msa_GP2Info = new string[]
                            {
				                "Gilles Villeneuve",
                                "Canada",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "69",
                                "6",
                            };
                            mn_TrackLength = 4438;
                            mb_HasGP2Info = true;
                            break;
                        case 1120633385: // Suzuka
                            this.msa_GP2Info = new string[]
                            {
				                "Suzuka",
                                "Japan",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "56",
                                "15",
                            };
                            mn_TrackLength = 5862;
                            mb_HasGP2Info = true;
                            break;
                        case -1144678051: // Jerez
                            this.msa_GP2Info = new string[]
                            {
				                "Jerez",
                                "Europe",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "69",
                                "14",
                            };
                            mn_TrackLength = 4428;
                            mb_HasGP2Info = true;
                            break;
                        case -75180896: // Interlagos
                            this.msa_GP2Info = new string[]
                            {
				                "Interlagos",
                                "Brazil",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "71",
                                "1",
                            };
                            mn_TrackLength = 4335;
                            mb_HasGP2Info = true;
                            break;
                        case 626201385: // Monte-Carlo
                            this.msa_GP2Info = new string[]
                            {
				                "Monte-Carlo",
                                "Monaco",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "78",
                                "4",
                            };
                            mn_TrackLength = 3326;
                            mb_HasGP2Info = true;
                            break;
                        case 599942537: // Barcelona
                            this.msa_GP2Info = new string[]
                            {
				                "Barcelona",
                                "Spain",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "65",
                                "5",
                            };
                            mn_TrackLength = 4750;
                            mb_HasGP2Info = true;
                            break;
                        case -2024013722: // Imola
                            this.msa_GP2Info = new string[]
                            {
				                "Imola",
                                "San Marino",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "58",
                                "3",
                            };
                            mn_TrackLength = 5043;
                            mb_HasGP2Info = true;
                            break;
                        case -493956455: // Hungaroring
                            this.msa_GP2Info = new string[]
                            {
				                "Hungaroring",
                                "Hungary",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "77",
                                "10",
                            };
                            mn_TrackLength = 3975;
                            mb_HasGP2Info = true;
                            break;
                        case 1842264395: // Hockenheim
                            this.msa_GP2Info = new string[]
                            {
				                "Hockenheim",
                                "Germany",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "45",
                                "9",
                            };
                            mn_TrackLength = 6818;
                            mb_HasGP2Info = true;
                            break;
                        case 1823085721: // Magny-Cours
                            this.msa_GP2Info = new string[]
                            {
				                "Magny-Cours",
                                "France",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "72",
                                "7",
                            };
                            mn_TrackLength = 4248;
                            mb_HasGP2Info = true;
                            break;
                        case -1091636129: // Spa-Francochamps
                            this.msa_GP2Info = new string[]
                            {
				                "Spa-Francochamps",
                                "Belgium",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "44",
                                "11",
                            };
                            mn_TrackLength = 6920;
                            mb_HasGP2Info = true;
                            break;
                        case 1161729443: // Monza
                            this.msa_GP2Info = new string[]
                            {
				                "Monza",
                                "Italy",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "53",
                                "12",
                            };
                            mn_TrackLength = 5799;
                            mb_HasGP2Info = true;
                            break;
                        case -1625341944: // Adelaide
                            this.msa_GP2Info = new string[]
                            {
				                "Adelaide",
                                "Australia",
				                "Original Microprose Track",
				                "Microprose",
				                "1994",
				                "F1",
				                "Original Microprose Track",
                                "81",
                                "16",
                            };
                            mn_TrackLength = 3784;
                            mb_HasGP2Info = true;
                            break;
                    }
                }

                
                

                // The hash is built from the same parts, in the same order, as the save name in
                // loadFile. An unmatched file gets null fields here, which String.Concat treats as
                // empty.
                string[] hashParts = new String[] { filename.ToLower(), msa_GP2Info[0], msa_GP2Info[1], msa_GP2Info[2], msa_GP2Info[3], msa_GP2Info[4], msa_GP2Info[5], msa_GP2Info[6], msa_GP2Info[7], msa_GP2Info[8], Convert.ToString(mn_CheckSum, 16) };

                string savename = generateSHA1(String.Concat(hashParts)) + ".png";

                if (Application.StartupPath.Substring(Application.StartupPath.Length - 1, 1) != Path.DirectorySeparatorChar.ToString())
                    savename = Application.StartupPath + Path.DirectorySeparatorChar + savename;
                else
                    savename = Application.StartupPath + savename;



                // A missing or unreadable PNG makes the Bitmap constructor throw. That case is
                // reported as false so loadFile will draw and save the image.
                try
                {
                    // On a hit the loaded bitmap replaces the blank canvas, and getTrackImage
                    // returns it.
                    mo_TrackImage = new Bitmap(savename);
                    ms_ImageFile = savename;
                    
                    return true;
                }
                catch
                {
                    return false;
                }


            }
            catch
            {
                // Errors opening or reading the file also return false, without a message;
                // loadFile then tries the file again and reports any error itself.
                return false;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }

        }

        /// <summary>
        /// Returns the live array rather than a copy, so changes by the caller affect this
        /// instance.
        /// </summary>
        public string[] getGP2Info(){
            if (mb_HasGP2Info)
                return this.msa_GP2Info;
            else
                return null;
        }

        /// <summary>
        /// Returns the blank 600x600 canvas until preLoadFile hits the cache or loadFile draws.
        /// </summary>
        public Bitmap getTrackImage()
        {
            return this.mo_TrackImage;
        }

        public string getFileName()
        {
            return this.ms_FileName;
        }

        /// <summary>
        /// The value is zero until preLoadFile has read the file.
        /// </summary>
        public int getCheckSum()
        {
            return this.mn_CheckSum;
        }

        /// <summary>
        /// The value reflects the last source that set it; after a full loadFile, that is the
        /// computed sum.
        /// </summary>
        public int getLengthInMeters()
        {
            return this.mn_TrackLength;
        }

        /// <summary>
        /// The value is null until a cached image loads or loadFile saves one.
        /// </summary>
        public string getImageFileName()
        {
            return this.ms_ImageFile;
        }

        /// <summary>
        /// Returns the SHA1 of the input as 40 lowercase hexadecimal characters, used as a file
        /// name that is stable for identical input.
        /// </summary>
        private string generateSHA1(string s_input)
        {

            // Encoding.Default depends on the machine's code page, so non-ASCII paths or info text
            // may hash differently on another system.
            byte[] buffer = System.Text.Encoding.Default.GetBytes(s_input);
            byte[] cryptoByte;
            System.Security.Cryptography.SHA1 sha;
            sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();

            cryptoByte = sha.ComputeHash(buffer);
            // BitConverter joins bytes with dashes, for example "A1-0F". Removing the dashes and
            // lowering the case gives "a10f".
            string returnString = BitConverter.ToString(cryptoByte).Replace("-", "").ToLower();
            return returnString;


        }
    }
}
