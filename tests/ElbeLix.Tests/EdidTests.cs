/*
 * Checks the EDID blocks that ELBELIX_LOADER builds, byte by byte, against the EDID and CTA-861
 * layouts. DecodeDTD turns an 18-byte detailed timing descriptor back into numbers, so timings
 * compare as whole arrays. AssertChecksum checks the size and checksum that every block must keep.
 * The tests cover first blocks built from a VIC, from explicit timing with and without a computed
 * clock, and from an interlaced VIC, as well as the CTA extension block and the VIC table lookup.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace ElbeLix.Tests
{
    public class EdidTests
    {
        /// <summary>
        /// Decodes an 18-byte Detailed Timing Descriptor: pixel clock (10 kHz), h active, h blanking, v active, v blanking, h porch, h sync, v porch, v sync, flags.
        /// </summary>
        private static int[] DecodeDTD(byte[] block, int index)
        {
            byte[] d = block.Skip(index).Take(18).ToArray();
            // Each value joins a low byte with high bits from a shared byte. For 1920 = 0x780,
            // d[2] holds 0x80 and the high nibble of d[4] holds 7. Horizontal porch and sync take
            // 8 bits plus 2 bits of d[11]; vertical ones take a nibble of d[10] plus 2 bits of
            // d[11]. The clock is little-endian in 10 kHz units, so 14850 means 148.50 MHz.
            return new[] { d[0] | d[1] << 8, d[2] | (d[4] >> 4) << 8, d[3] | (d[4] & 15) << 8, d[5] | (d[7] >> 4) << 8, d[6] | (d[7] & 15) << 8,
                d[8] | (d[11] >> 6) << 8, d[9] | (d[11] >> 4 & 3) << 8, d[10] >> 4 | (d[11] >> 2 & 3) << 4, d[10] & 15 | (d[11] & 3) << 4, d[17] };
        }

        private static void AssertChecksum(byte[] block)
        {
            Assert.Equal(128, block.Length);
            // The last byte balances the rest, so all 128 bytes sum to a multiple of 256.
            Assert.Equal(0, block.Sum(value => value) % 256);
        }

        [Fact]
        public void FullEDIDFromVIC_BuildsBothBlocksOfVic16()
        {
            var ainfo = new ELBELIX_LOADER.E_EDID_AUDIOINFO { audioFormatCode = 1, numChannels = 7, _192khz = false, _176khz = false, _96khz = false, _88khz = false, maxBitRate_audioFormatCodeDependentValue = 7 };
            var h14 = new ELBELIX_LOADER.VSDBINPUT_h14 { spa_a = 1, spa_b = 2, spa_c = 3, spa_d = 4, supports_AI = true, DC_36bit = true, DC_Y444 = true, DCI_Dual = true, Max_TMDS_Clock = 60,
                Latency_Fields_Present = true, I_Latency_Fields_Present = true, HDMI_Video_present = true, CNC0 = true, Video_Latency = 10, Audio_Latency = 20, Interlaced_Video_Latency = 30, Interlaced_Audio_Latency = 40, Supports_3D = true };
            var h2 = new ELBELIX_LOADER.VSDBINPUT_h2 { Max_TMDS_Character_Rate = 120, SCDC_Present = true, LTE_340Mcsc_scramble = true, Dual_View = true, DC_36bit_420 = true };

            ELBELIX_LOADER.ElbeLix_EDID_CreateFullEDIDFromVIC(16, 8, ainfo, h14, h2, out byte[] edid1, out byte[] edid2);

            AssertChecksum(edid1);
            AssertChecksum(edid2);
            Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 }, edid1.Take(8));
            // This is the digital input byte: 0xA2 means digital, 8 bits per colour (the argument
            // 8) and HDMI-a; depths 10, 12 and 16 give 0xB2, 0xC2 and 0xE2.
            Assert.Equal(0xA2, edid1[20]);
            Assert.Equal(1, edid1[126]);
            // The values are 148.50 MHz, 1920 active plus 280 blank, 1080 plus 45, porch and sync
            // 88/44 and 4/5. Flags 0x1E mean digital separate sync with both polarities positive.
            int[] vic16 = { 14850, 1920, 280, 1080, 45, 88, 44, 4, 5, 0x1E };
            Assert.Equal(vic16, DecodeDTD(edid1, 54));
            Assert.Equal(vic16, DecodeDTD(edid1, 72));

            Assert.Equal(new byte[] { 0x02, 0x03 }, edid2.Take(2));
            // 0xF1 sets underscan, basic audio, YCbCr 4:4:4 and 4:2:2, and counts one native DTD.
            Assert.Equal(0xF1, edid2[3]);
            // VIC 16 with the native flag 0x80 becomes 0x90.
            Assert.Equal(new byte[] { 0x41, 0x90 }, edid2.Skip(4).Take(2));
            // Format code 1 is shifted left by 3 with numChannels 7 below it. Rates give 0x07
            // because the four high rates are false.
            Assert.Equal(new byte[] { 0x23, 1 << 3 | 7, 0x07, 7 }, edid2.Skip(6).Take(4));
            Assert.Equal(new byte[] { 0x6E, 0x03, 0x0C, 0x00, 0x12, 0x34, 0xA9, 60, 0xE1, 10, 20, 30, 40, 0x80, 0x00 }, edid2.Skip(10).Take(15));
            // 0x8A is SCDC 0x80 + scrambling 0x08 + dual view 0x02; the last 0x02 is 36-bit 4:2:0.
            Assert.Equal(new byte[] { 0x67, 0xD8, 0x5D, 0xC4, 0x01, 120, 0x8A, 0x02 }, edid2.Skip(25).Take(8));
            // The data blocks take 2 + 4 + 15 + 8 = 29 bytes from offset 4, so the DTDs start at
            // 33.
            Assert.Equal(33, edid2[2]);
            Assert.Equal(vic16, DecodeDTD(edid2, 33));
            Assert.All(edid2.Skip(51).Take(76), value => Assert.Equal(0, value));
        }

        [Fact]
        public void CreateFirstBlock_FromTiming_CalculatesClockAndWritesNameAndColorDepth()
        {
            ELBELIX_LOADER.ElbeLix_EDID_CreateFirstBlock(1280, 720, 370, 30, 110, 5, 40, 5, 1, 2, 50, 10, false, out byte[] named, "Studio");
            AssertChecksum(named);
            Assert.Equal(0xB2, named[20]);
            // Arguments run active, blank, porch and sync, horizontal then vertical. Clock: 1650 ×
            // 750 × 50 Hz = 61,875,000 Hz, which is 6187.5 in 10 kHz units, written as 6187.
            Assert.Equal(new[] { 6187, 1280, 370, 720, 30, 110, 40, 5, 5, 0x1E }, DecodeDTD(named, 54));
            // The arguments 1 and 2 land in the border bytes.
            Assert.Equal(new byte[] { 1, 2 }, named.Skip(54 + 15).Take(2));
            Assert.Equal(new byte[] { 0, 0, 0, 0xFC, 0 }, named.Skip(108).Take(5));
            // The 13 text bytes end with a line feed and are padded with spaces; a longer name
            // below is cut to 13 characters with no line feed.
            Assert.Equal("Studio\n      ", Encoding.ASCII.GetString(named, 113, 13));
            Assert.Equal(0xFF, named[93]);

            ELBELIX_LOADER.ElbeLix_EDID_CreateFirstBlock(1280, 720, 370, 30, 110, 5, 40, 5, 0, 0, 50, 16, false, out byte[] long_named, "A monitor name too long");
            Assert.Equal(0xE2, long_named[20]);
            Assert.Equal("A monitor nam", Encoding.ASCII.GetString(long_named, 113, 13));
        }

        [Fact]
        public void InterlacedVic_HoldsTheLinesOfAField()
        {
            ELBELIX_LOADER.ElbeLix_EDID_CreateFirstBlock(5, 12, out byte[] edid1);
            AssertChecksum(edid1);
            Assert.Equal(0xC2, edid1[20]);
            // VIC 5 is interlaced, so the DTD holds 540 lines and 22 blank lines per field, and
            // 0x80 in the flags marks interlace.
            Assert.Equal(new[] { 7425, 1920, 280, 540, 22, 88, 44, 4, 5, 0x9E }, DecodeDTD(edid1, 54));
        }

        [Fact]
        public void CreateFirstBlock_noPCCalculation_WritesTheGivenClock()
        {
            ELBELIX_LOADER.ElbeLix_EDID_CreateFirstBlock_noPCCalculation(1280, 800, 160, 23, 48, 3, 32, 6, 0, 0, 7100, 8, false, out byte[] edid1);
            AssertChecksum(edid1);
            // The given clock is written unchanged.
            Assert.Equal(new[] { 7100, 1280, 160, 800, 23, 48, 32, 3, 6, 0x1E }, DecodeDTD(edid1, 54));
            Assert.Equal(new[] { 7100, 1280, 160, 800, 23, 48, 32, 3, 6, 0x1E }, DecodeDTD(edid1, 72));
        }

        [Fact]
        public void CreateSecondBlock_VideoBlockRules()
        {
            var ainfo = new ELBELIX_LOADER.E_EDID_AUDIOINFO();
            ELBELIX_LOADER.ElbeLix_EDID_CreateSecondBlock(1280, 800, 160, 23, 48, 3, 32, 6, 0, 0, 60, 8, false, 0, ainfo, new ELBELIX_LOADER.VSDBINPUT_h14(), new ELBELIX_LOADER.VSDBINPUT_h2(), out byte[] no_vic);
            AssertChecksum(no_vic);
            // With VIC 0, the audio tag 0x23 sits at offset 4.
            Assert.Equal(new byte[] { 0x23, 4 << 3 | 2, 0x7F, 25, 0x68, 0x03, 0x0C, 0x00, 0, 0, 0, 0, 0 }, no_vic.Skip(4).Take(13));
            Assert.Equal(25, no_vic[2]);
            // Clock: 1440 × 823 × 60 Hz = 71,107,200 Hz, written as 7110.
            Assert.Equal(new[] { 7110, 1280, 160, 800, 23, 48, 32, 3, 6, 0x1E }, DecodeDTD(no_vic, 25));

            ELBELIX_LOADER.ElbeLix_EDID_CreateSecondBlock(93, 8, ainfo, new ELBELIX_LOADER.VSDBINPUT_h14(), new ELBELIX_LOADER.VSDBINPUT_h2(), out byte[] vic93);
            // VIC 93 has no 0x80 flag, unlike VIC 16.
            Assert.Equal(new byte[] { 0x41, 93 }, vic93.Skip(4).Take(2));
        }

        [Fact]
        public void GetVICInfo_ReadsTheVicTable()
        {
            ELBELIX_LOADER.ElbeLix_EDID_GetVICInfo(16, out int[] vic16);
            // The values are width, height, horizontal and vertical blank, refresh rate, then a 0.
            Assert.Equal(new[] { 1920, 1080, 280, 45, 60, 0 }, vic16);
            ELBELIX_LOADER.ElbeLix_EDID_GetVICInfo(99, out int[] vic99);
            Assert.Equal(new[] { 4096, 2160, 1184, 90, 25, 0 }, vic99);
            ELBELIX_LOADER.ElbeLix_EDID_GetVICInfo(48, out int[] vic48);
            Assert.Equal(new[] { 720, 480, 138, 45, 120, 0 }, vic48);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => ELBELIX_LOADER.ElbeLix_EDID_GetVICInfo(108, out _));
        }
    }
}
