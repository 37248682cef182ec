/*
 * Builds the two 128-byte EDID blocks, either from a VIC code looked up in a table or from a
 * timing given by the caller. Both paths compute or accept a pixel clock and turn the timing into
 * an 18-byte detailed timing descriptor. The first block starts from a parsed base copy, gets its
 * colour depth byte, two copies of that descriptor, a name descriptor and an extension count. The
 * second block collects its data blocks in a list, writes them after a 4-byte header and places
 * the descriptor at the offset held in byte 2. Each block ends with a checksum from
 * ELBELIX_LOADER.ElbeLix_Compute_Addition_Checksum, computed while byte 127 is 0.
 */
using System;
using System.Collections.Generic;
using ElbeLix;

namespace MeltenexLib.Hardware.EDID
{
    /// <summary>
    /// ELBELIX_GENERATION builds the EDID blocks behind ELBELIX_LOADER: the first block and the CEA-861 block, from a VIC code or from a timing.
    /// </summary>
    public static class ELBELIX_GENERATION
    {
        /// <summary>
        /// Base of the first EDID block: header, vendor, basic display parameters and serial number descriptor.
        /// </summary>
        internal const string ElbeLix_FirstBlockBase = "00 FF FF FF FF FF FF 00 5A 12 00 20 01 01 01 01 19 17 01 04 A2 79 44 78 EF E6 98 A3 54 4A 99 26 0F 4B 4E 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 02 3A 80 18 71 38 2D 40 6E 28 55 00 BC F9 10 00 00 1E 00 00 00 00 00 00 55 00 00 00 00 00 20 00 00 00 00 00 00 00 00 FF 00 53 41 41 42 42 48 30 33 33 38 33 34 37 00 00 00 FC 00 56 54 46 2D 35 30 31 00 00 00 00 00 00 01 3D ";

        /// <summary>
        /// Base of the CEA-861 block (its first four bytes are the block header).
        /// </summary>
        internal const string ElbeLix_SecondBlockBase = "02 03 0A F1 41 81 23 0F FF 07 00 00 00 00 00 00 00 00 00 00 00 00 00 48 42 00 00 1E 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 F8 ";

        /// <summary>
        /// Image size bytes of the first base block's DTD, written into every DTD.
        /// </summary>
        private static readonly byte[] base_image_size = MeltenexHexConverter.HexStringToByteArray(ElbeLix_FirstBlockBase)[66..69];

        /// <summary>
        /// Feeds the 3-byte short audio descriptor of the second block. audioFormatCode keeps its
        /// low 4 bits, shifted into bits 6 to 3, and numChannels keeps its low 3 bits. The rate
        /// flags are packed from _192khz in bit 6 down to _32khz in bit 0, with bit 7 clear. The
        /// last field is copied as a raw byte.
        /// </summary>
        public class E_EDID_AUDIOINFO
        {
            public byte audioFormatCode;
            public byte numChannels; // Max number of channels - 1
            public bool _192khz;
            public bool _176khz;
            public bool _96khz;
            public bool _88khz;
            public bool _48khz;
            public bool _44khz;
            public bool _32khz;
            public byte maxBitRate_audioFormatCodeDependentValue;
        }

        /// <summary>
        /// Feeds the HDMI vendor-specific data block. Each spa_ field keeps its low nibble, with a
        /// and b sharing one byte and c and d the next. The three presence flags decide which
        /// latency pairs and which HDMI video byte are appended.
        /// </summary>
        public class VSDBINPUT_h14
        {
            public byte spa_a;
            public byte spa_b;
            public byte spa_c;
            public byte spa_d;
            public bool supports_AI;
            public byte Max_TMDS_Clock;
            public bool DC_48bit;
            public bool DC_36bit;
            public bool DC_30bit;
            public bool DC_Y444;
            public bool DCI_Dual;
            public bool Latency_Fields_Present;
            public bool I_Latency_Fields_Present;
            public bool HDMI_Video_present;
            public bool CNC3;
            public bool CNC2;
            public bool CNC1;
            public bool CNC0;
            public byte Video_Latency;
            public byte Audio_Latency;
            public byte Interlaced_Video_Latency;
            public byte Interlaced_Audio_Latency;
            public bool Supports_3D;
        }

        /// <summary>
        /// Feeds the fixed 8-byte second vendor-specific data block. Max_TMDS_Character_Rate is
        /// copied unchanged, and the flags fill two packed bytes.
        /// </summary>
        public class VSDBINPUT_h2
        {
            public byte Max_TMDS_Character_Rate;
            public bool SCDC_Present;
            public bool RR_Capable;
            public bool LTE_340Mcsc_scramble;
            public bool Independent_view;
            public bool Dual_View;
            public bool OSD_3D_Disparity;
            public bool DC_48bit_420;
            public bool DC_36bit_420;
            public bool DC_30bit_420;
        }

        ///<summary>
        /// Gets the VIC timing values: horizontal active, vertical active, horizontal blanking, vertical blanking, refresh rate and interlaced (1) or progressive (0).
        ///</summary>
        public static void ElbeLix_GetVICInfo(int vic, out int[] vicValues)
        {
            // The table is rebuilt on every call. Each entry holds colon-separated fields in the
            // order the summary lists.
            var vic_table = new System.Collections.Generic.Dictionary<int, string>
            {
                { 1, "640:480:160:45:60:0" },
                { 2, "720:480:138:45:60:0" },
                { 3, "720:480:138:45:60:0" },
                { 4, "1280:720:370:30:60:0" },
                { 5, "1920:1080:280:22:60:1" },
                { 6, "1440:480:276:22:60:1" },
                { 7, "1440:480:276:22:60:1" },
                { 8, "1440:240:276:22:60:0" },
                { 9, "1440:240:276:22:60:0" },
                { 10, "2880:480:552:22:60:1" },
                { 11, "2880:480:552:22:60:1" },
                { 12, "2880:240:552:22:60:0" },
                { 13, "2880:240:552:22:60:0" },
                { 14, "1440:480:276:45:60:0" },
                { 15, "1440:480:276:45:60:0" },
                { 16, "1920:1080:280:45:60:0" },
                { 17, "720:576:144:49:50:0" },
                { 18, "720:576:144:49:50:0" },
                { 19, "1280:720:700:30:50:0" },
                { 20, "1920:1080:720:22:50:1" },
                { 21, "1440:576:288:24:50:1" },
                { 22, "1440:576:288:24:50:1" },
                { 23, "1440:288:288:24:50:0" },
                { 24, "1440:288:288:24:50:0" },
                { 25, "2880:576:576:24:50:1" },
                { 26, "2880:576:576:24:50:1" },
                { 27, "2880:288:576:24:50:0" },
                { 28, "2880:288:576:24:50:0" },
                { 29, "1440:576:288:49:50:0" },
                { 30, "1440:576:288:49:50:0" },
                { 31, "1920:1080:720:45:50:0" },
                { 32, "1920:1080:830:45:24:0" },
                { 33, "1920:1080:720:45:25:0" },
                { 34, "1920:1080:280:45:30:0" },
                { 35, "2880:480:552:45:60:0" },
                { 36, "2880:480:552:45:60:0" },
                { 37, "2880:576:576:49:50:0" },
                { 38, "2880:576:576:49:50:0" },
                { 39, "1920:1080:384:85:50:1" },
                { 40, "1920:1080:720:22:100:1" },
                { 41, "1280:720:700:30:100:0" },
                { 42, "720:576:144:49:100:0" },
                { 43, "720:576:144:49:100:0" },
                { 44, "1440:576:288:24:100:1" },
                { 45, "1440:576:288:24:100:1" },
                { 46, "1920:1080:280:22:120:1" },
                { 47, "1280:720:370:30:120:0" },
                { 48, "720:480:138:45:120:p" },
                { 49, "720:480:138:45:120:p" },
                { 50, "1440:480:276:22:120:1" },
                { 51, "1440:480:276:22:120:1" },
                { 52, "720:576:144:49:200:0" },
                { 53, "720:576:144:49:200:0" },
                { 54, "1440:576:288:24:200:1" },
                { 55, "1440:576:288:24:200:1" },
                { 56, "720:480:138:45:240:0" },
                { 57, "720:480:138:45:240:0" },
                { 58, "1440:480:276:22:240:1" },
                { 59, "1440:480:276:22:240:1" },
                { 60, "1280:720:2020:30:24:0" },
                { 61, "1280:720:2680:30:25:0" },
                { 62, "1280:720:2020:30:30:0" },
                { 63, "1920:1080:280:45:120:0" },
                { 64, "1920:1080:720:45:100:0" },
                { 65, "1280:720:2020:30:24:0" },
                { 66, "1280:720:2680:30:25:0" },
                { 67, "1280:720:2020:30:30:0" },
                { 68, "1280:720:700:30:50:0" },
                { 69, "1280:720:370:30:60:0" },
                { 70, "1280:720:700:30:100:0" },
                { 71, "1280:720:370:30:120:0" },
                { 72, "1920:1080:830:45:24:0" },
                { 73, "1920:1080:720:45:25:0" },
                { 74, "1920:1080:280:45:30:0" },
                { 75, "1920:1080:720:45:50:0" },
                { 76, "1920:1080:280:45:60:0" },
                { 77, "1920:1080:720:45:100:0" },
                { 78, "1920:1080:280:45:120:0" },
                { 79, "1680:720:1620:30:24:0" },
                { 80, "1680:720:1488:30:25:0" },
                { 81, "1680:720:960:30:30:0" },
                { 82, "1680:720:520:30:50:0" },
                { 83, "1680:720:520:30:60:0" },
                { 84, "1680:720:320:105:100:0" },
                { 85, "1680:720:320:105:120:0" },
                { 86, "2560:1080:1190:20:24:0" },
                { 87, "2560:1080:640:45:25:0" },
                { 88, "2560:1080:960:45:30:0" },
                { 89, "2560:1080:740:45:50:0:" },
                { 90, "2560:1080:440:20:60:0" },
                { 91, "2560:1080:410:170:100:0" },
                { 92, "2560:1080:740:170:120:0" },
                { 93, "3840:2160:1660:90:24:0" },
                { 94, "3840:2160:1440:90:25:0" },
                { 95, "3840:2160:560:90:30:0" },
                { 96, "3840:2160:1440:90:50:0" },
                { 97, "3840:2160:560:90:60:0" },
                { 98, "4096:2160:1404:90:24:0" },
                { 99, "4096:2160:1184:90:25:0" },
                { 100, "4096:2160:304:90:30:0" },
                { 101, "4096:2160:1184:90:50:0" },
                { 102, "4096:2160:304:90:60:0" },
                { 103, "3840:2160:1660:90:24:0" },
                { 104, "3840:2160:1440:90:25:0" },
                { 105, "3840:2160:560:90:30:0" },
                { 106, "3840:2160:1440:90:50:0" },
                { 107, "3840:2160:560:90:60:0" },
            };

            // A code that is not in the table throws KeyNotFoundException. Fields after the sixth
            // are ignored, and a field that does not parse as an integer becomes 0 through
            // TryParse. For example, VIC 16 yields {1920, 1080, 280, 45, 60, 0}.
            string[] fields = vic_table[vic].Split(':');
            int horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, refreshRate, interlaced;
            int.TryParse(fields[0], out horizontalCount);
            int.TryParse(fields[1], out verticalCount);
            int.TryParse(fields[2], out horizontalBlanking);
            int.TryParse(fields[3], out verticalBlanking);
            int.TryParse(fields[4], out refreshRate);
            int.TryParse(fields[5], out interlaced);

            vicValues = new int[] { horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, refreshRate, interlaced };
        }

        /// <summary>
        /// Gets the byte 20 code (video input definition) of a color depth.
        /// </summary>
        internal static byte ElbeLix_GetColorDepthCode(int colorDepth)
        {
            string depth_code;
            // Any depth not listed, including 0 or odd values such as 7, falls to the default
            // code.
            switch (colorDepth)
            {
                case 6: depth_code = "92"; break;
                case 8: depth_code = "A2"; break;
                case 10: depth_code = "B2"; break;
                case 12: depth_code = "C2"; break;
                case 14: depth_code = "D2"; break;
                default: depth_code = "E2"; break;
            }
            return Convert.ToByte(depth_code, 16);
        }

        ///<summary>
        /// Calculates the pixel clock in 10 kHz units (refreshRate is the field rate when interlaced).
        ///</summary>
        private static long ElbeLix_CalculatePixelClock(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, double refreshRate, bool interlaced)
        {
            // Vertical blanking is doubled and one line is added, then the result is halved. For
            // VIC 5 this gives 60 × 2200 × (44 + 1 + 1080) / 2 / 10000 = 7425, which is 74.25 MHz.
            if (interlaced)
                return (long)(refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking * 2 + 1 + verticalCount) / 2 / 10000);
            // For VIC 16 this gives 60 × 2200 × 1125 / 10000 = 14850. The long cast drops any
            // fraction.
            return (long)(refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking + verticalCount) / 10000);
        }

        ///<summary>
        /// Creates an 18 bytes Detailed Timing Descriptor (EDID 1.4 layout); an interlaced one holds the active lines of a field.
        ///</summary>
        private static byte[] ElbeLix_CreateDTD(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, long pixelClock, bool interlaced)
        {
            // An interlaced timing stores half the active lines, so 1080 becomes 540. The blanking
            // is written unchanged.
            int field_lines = interlaced ? verticalCount / 2 : verticalCount;
            byte[] dtd = new byte[18];
            // The clock is stored low byte first in two bytes, so a clock above 65535 keeps only
            // its low 16 bits.
            dtd[0] = (byte)pixelClock;
            dtd[1] = (byte)(pixelClock >> 8);
            dtd[2] = (byte)horizontalCount;
            dtd[3] = (byte)horizontalBlanking;
            // Bytes 2 and 3 hold the low 8 bits, and byte 4 holds bits 8 to 11 of each value. For
            // example, 1920 (0x780) and 280 (0x118) give 0x80, 0x18 and 0x71.
            dtd[4] = (byte)(((horizontalCount >> 8) & 0x0F) << 4 | ((horizontalBlanking >> 8) & 0x0F));
            dtd[5] = (byte)field_lines;
            dtd[6] = (byte)verticalBlanking;
            dtd[7] = (byte)(((field_lines >> 8) & 0x0F) << 4 | ((verticalBlanking >> 8) & 0x0F));
            dtd[8] = (byte)horizontalPorch;
            dtd[9] = (byte)horizontalSync;
            // Vertical porch and sync keep their low nibbles here. Byte 11 adds bits 8 and 9 of
            // the horizontal porch and sync and bits 4 and 5 of the vertical ones. With 88, 44, 4
            // and 5, the bytes are 0x58, 0x2C, 0x45 and 0x00.
            dtd[10] = (byte)((verticalPorch & 0x0F) << 4 | (verticalSync & 0x0F));
            dtd[11] = (byte)(((horizontalPorch >> 8) & 3) << 6 | ((horizontalSync >> 8) & 3) << 4 | ((verticalPorch >> 4) & 3) << 2 | ((verticalSync >> 4) & 3));
            // Bytes 12 to 14 are the three image size bytes taken from the first base block, so
            // every descriptor carries the same size.
            base_image_size.CopyTo(dtd, 12);
            dtd[15] = (byte)border_RightOrLeft;
            dtd[16] = (byte)border_TopOrBottom;
            // The two flag values differ only in bit 7, which is set for interlaced timings.
            dtd[17] = (byte)(interlaced ? 0x9E : 0x1E);
            return dtd;
        }

        ///<summary>
        /// Packs flags into a byte, the first one into bit 7.
        ///</summary>
        private static byte ElbeLix_PackBits(params bool[] bits)
        {
            // Flag i sets the bit 0x80 >> i, so (true, false, true) gives 0xA0. Flags after the
            // eighth shift to 0 and have no effect.
            int packed = 0;
            for (int bit_index = 0; bit_index < bits.Length; bit_index++)
                if (bits[bit_index])
                    packed |= 0x80 >> bit_index;
            return (byte)packed;
        }

        ///<summary>
        /// Creates an EDID first block with the timing of a VIC code and create_timings_from_VIC's porch, sync and border values.
        ///</summary>
        public static void ElbeLix_CreateFirstBlock(int referenceVIC, int colorDepth, out byte[] firstBlock)
        {
            int[] vic_values;
            ElbeLix_GetVICInfo(referenceVIC, out vic_values);
            // The porch, sync and border values are the same fixed numbers for every VIC. The
            // sixth table value equal to 1 selects an interlaced timing.
            ElbeLix_CreateFirstBlock(vic_values[0], vic_values[1], vic_values[2], vic_values[3], 88, 4, 44, 5, 0, 0, vic_values[4], colorDepth, vic_values[5] == 1, out firstBlock, "VTF-501");
        }

        ///<summary>
        /// Creates an EDID first block with a timing, calculating its pixel clock.
        ///</summary>
        public static void ElbeLix_CreateFirstBlock(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, double refreshRate, int colorDepth, bool interlaced, out byte[] firstBlock, string monitorName)
        {
            // The pixel clock is computed once from the timing and refresh rate, then everything
            // else is left to the overload that takes a clock.
            long pixel_clock = ElbeLix_CalculatePixelClock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, refreshRate, interlaced);
            ElbeLix_CreateFirstBlock_noPCCalculation(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, pixel_clock, colorDepth, interlaced, out firstBlock, monitorName);
        }

        ///<summary>
        /// Creates an EDID first block with a timing and its pixel clock in 10 kHz units.
        ///</summary>
        public static void ElbeLix_CreateFirstBlock_noPCCalculation(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, long pixelClock, int colorDepth, bool interlaced, out byte[] firstBlock, string monitorName)
        {
            // Each call parses a fresh copy of the base string, so writing into firstBlock never
            // changes the constant.
            firstBlock = MeltenexHexConverter.HexStringToByteArray(ElbeLix_FirstBlockBase);
            firstBlock[20] = ElbeLix_GetColorDepthCode(colorDepth);

            byte[] dtd = ElbeLix_CreateDTD(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, pixelClock, interlaced);
            // The same descriptor fills both of the first two 18-byte descriptor slots, at bytes
            // 54 and 72.
            dtd.CopyTo(firstBlock, 54);
            dtd.CopyTo(firstBlock, 72);

            // The name is cut to 13 characters, which is the room the descriptor has for it, and
            // encoded as ASCII.
            byte[] name_bytes = System.Text.Encoding.ASCII.GetBytes(monitorName.Length > 13 ? monitorName.Substring(0, 13) : monitorName);
            new byte[] { 0x00, 0x00, 0x00, 0xFC, 0x00 }.CopyTo(firstBlock, 108);
            // A shorter name ends with 0x0A, and the rest is padded with 0x20. A 7-character name
            // fills bytes 113 to 119, puts 0x0A at 120 and spaces in 121 to 125. A 13-character
            // name gets no 0x0A.
            for (int name_index = 0; name_index < 13; name_index++)
                firstBlock[113 + name_index] = name_index < name_bytes.Length ? name_bytes[name_index] : (byte)(name_index == name_bytes.Length ? 0x0A : 0x20);

            // Byte 126 announces one extension block, the one built by ElbeLix_CreateSecondBlock.
            // Byte 127 is cleared so the base string's own final byte does not enter the checksum.
            firstBlock[126] = 1;
            firstBlock[127] = 0;
            firstBlock[127] = (byte)ELBELIX_LOADER.ElbeLix_Compute_Addition_Checksum(firstBlock);
        }

        ///<summary>
        /// Creates an EDID CEA-861 block with the timing of a VIC code and create_timings_from_VIC's porch, sync and border values.
        ///</summary>
        public static void ElbeLix_CreateSecondBlock(int referenceVIC, int colorDepth, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] secondBlock)
        {
            int[] vic_values;
            ElbeLix_GetVICInfo(referenceVIC, out vic_values);
            // The VIC code is passed on as vicNumber, so the second block also gets a video data
            // block listing it.
            ElbeLix_CreateSecondBlock(vic_values[0], vic_values[1], vic_values[2], vic_values[3], 88, 4, 44, 5, 0, 0, vic_values[4], colorDepth, vic_values[5] == 1, referenceVIC, ainfo, h14, h2, out secondBlock);
        }

        ///<summary>
        /// Creates an EDID CEA-861 block: video (when vicNumber is not 0), audio, HDMI and HDMI Forum data blocks, then the timing's DTD.
        ///</summary>
        public static void ElbeLix_CreateSecondBlock(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, double refreshRate, int colorDepth, bool interlaced, int vicNumber, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] secondBlock)
        {
            // The data blocks are appended in a fixed order: video, audio, HDMI, then the second
            // vendor-specific block.
            var data_blocks = new List<byte>();
            if (vicNumber != 0)
                data_blocks.AddRange(new byte[] { 0x41, (byte)(vicNumber < 65 && vicNumber > 0 ? vicNumber + 128 : vicNumber) });

            // 0x23 heads a block with 3 payload bytes, which form the descriptor filled from
            // ainfo.
            data_blocks.AddRange(new byte[] { 0x23, (byte)((ainfo.audioFormatCode & 0x0F) << 3 | (ainfo.numChannels & 0x07)),
                ElbeLix_PackBits(false, ainfo._192khz, ainfo._176khz, ainfo._96khz, ainfo._88khz, ainfo._48khz, ainfo._44khz, ainfo._32khz),
                ainfo.maxBitRate_audioFormatCodeDependentValue });

            // The list starts with three identifier bytes and then holds the packed fields. This
            // makes 8 bytes before any optional ones.
            var hdmi_vsdb = new List<byte> { 0x03, 0x0C, 0x00, (byte)((h14.spa_a & 0x0F) << 4 | (h14.spa_b & 0x0F)), (byte)((h14.spa_c & 0x0F) << 4 | (h14.spa_d & 0x0F)),
                ElbeLix_PackBits(h14.supports_AI, h14.DC_48bit, h14.DC_36bit, h14.DC_30bit, h14.DC_Y444, false, false, h14.DCI_Dual),
                h14.Max_TMDS_Clock,
                ElbeLix_PackBits(h14.Latency_Fields_Present, h14.I_Latency_Fields_Present, h14.HDMI_Video_present, false, h14.CNC3, h14.CNC2, h14.CNC1, h14.CNC0) };
            // Each present flag appends two bytes, so the block grows to 10, 12 or 14 bytes.
            if (h14.Latency_Fields_Present)
                hdmi_vsdb.AddRange(new byte[] { h14.Video_Latency, h14.Audio_Latency });
            if (h14.I_Latency_Fields_Present)
                hdmi_vsdb.AddRange(new byte[] { h14.Interlaced_Video_Latency, h14.Interlaced_Audio_Latency });
            if (h14.HDMI_Video_present)
                hdmi_vsdb.AddRange(new byte[] { ElbeLix_PackBits(h14.Supports_3D), 0x00 }); /// no HDMI VICs, no 3D entries
            // The header byte ORs the block's byte count into 0x60. For example, 8 bytes give
            // 0x68.
            data_blocks.Add((byte)(0x60 | hdmi_vsdb.Count));
            data_blocks.AddRange(hdmi_vsdb);

            // 0x67 heads a block with 7 payload bytes: three identifier bytes, 0x01, the character
            // rate and the two packed flag bytes.
            data_blocks.AddRange(new byte[] { 0x67, 0xD8, 0x5D, 0xC4, 0x01, h2.Max_TMDS_Character_Rate,
                ElbeLix_PackBits(h2.SCDC_Present, h2.RR_Capable, false, false, h2.LTE_340Mcsc_scramble, h2.Independent_view, h2.Dual_View, h2.OSD_3D_Disparity),
                ElbeLix_PackBits(false, false, false, false, false, h2.DC_48bit_420, h2.DC_36bit_420, h2.DC_30bit_420) });

            // The block starts as 128 zero bytes, and only the 4-byte header is taken from the
            // base. Whatever the data blocks and the descriptor do not cover stays 0.
            secondBlock = new byte[128];
            Array.Copy(MeltenexHexConverter.HexStringToByteArray(ElbeLix_SecondBlockBase), secondBlock, 4);
            // Byte 2 is the offset where the descriptor starts, 4 plus the data block bytes. With
            // a VIC and no optional HDMI fields, the data blocks take 2 + 4 + 9 + 8 = 23 bytes, so
            // the offset is 27.
            secondBlock[2] = (byte)(4 + data_blocks.Count);
            data_blocks.CopyTo(secondBlock, 4);

            long pixel_clock = ElbeLix_CalculatePixelClock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, refreshRate, interlaced);
            // The pixel clock is always computed here from the refresh rate; this method takes no
            // clock argument. The descriptor is written at the offset just stored in byte 2.
            ElbeLix_CreateDTD(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, pixel_clock, interlaced).CopyTo(secondBlock, secondBlock[2]);
            // The largest data block set ends the descriptor well before byte 127, so that byte is
            // still 0 when the checksum is computed.
            secondBlock[127] = (byte)ELBELIX_LOADER.ElbeLix_Compute_Addition_Checksum(secondBlock);
        }

        ///<summary>
        /// Creates both EDID blocks of a VIC code.
        ///</summary>
        public static void ElbeLix_CreateFullEDIDFromVIC(int vic_code, int colorDepth, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] edid1, out byte[] edid2)
        {
            // Both blocks use the same VIC and colour depth, so the descriptors in the two blocks
            // describe one timing.
            ElbeLix_CreateFirstBlock(vic_code, colorDepth, out edid1);
            ElbeLix_CreateSecondBlock(vic_code, colorDepth, ainfo, h14, h2, out edid2);
        }
    }
}
