/*
 * Drives a board through ELBELIX_LOADER in one fixed sequence. It initializes the board, reads its
 * versions, sends a VIC-based EDID, raises hot plug, and switches the voltage provider on and off.
 * It then restores the default EDID, sends a second EDID built from a VESA CVT timing, and
 * uninitializes the board. Each call's result is printed as it runs.
 */
using System;
using System.Globalization;
using ElbeLix;
using Meltenex.VESACVT;

namespace ElbeLix.Example
{
    /// <summary>
    /// Drives a VTF-501: `Example [VIC] [volts] [width] [height] [refresh]` (defaults: 16 3.3 1280 800 60).
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Each missing argument falls back to its default. Text that does not parse throws a
            // FormatException, so the board is never initialized.
            int vic = args.Length > 0 ? int.Parse(args[0]) : 16;
            // The floats are parsed with the invariant culture, so "3.3" reads as three point
            // three whatever the machine's locale is. The integers use the current culture.
            float volts = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 3.3f;
            int width = args.Length > 2 ? int.Parse(args[2]) : 1280;
            int height = args.Length > 3 ? int.Parse(args[3]) : 800;
            float refresh = args.Length > 4 ? float.Parse(args[4], CultureInfo.InvariantCulture) : 60;

            // Initialization runs first because every later call talks to the board it opened, and
            // the port it found is printed next to its result.
            Console.WriteLine("ElbeLix_Initialize501: " + ELBELIX_LOADER.ElbeLix_Initialize501(out string com_port) + ", port " + com_port);
            Console.WriteLine("ElbeLix_GetBoardVersion: " + ELBELIX_LOADER.ElbeLix_GetBoardVersion(out string board_version) + ", " + board_version);
            Console.WriteLine("ElbeLix_GetSoftwareVersion: " + ELBELIX_LOADER.ElbeLix_GetSoftwareVersion(out string software_version) + ", " + software_version);

            // The audio and both HDMI inputs are passed as new, unset objects, so all their fields
            // are zero or false. The two blocks come back in the out arrays and are sent on the
            // next line.
            ELBELIX_LOADER.ElbeLix_EDID_CreateFullEDIDFromVIC(vic, 8, new ELBELIX_LOADER.E_EDID_AUDIOINFO(), new ELBELIX_LOADER.VSDBINPUT_h14(), new ELBELIX_LOADER.VSDBINPUT_h2(), out byte[] edid1, out byte[] edid2);
            Console.WriteLine("ElbeLix_EDID_CreateFullEDIDFromVIC(" + vic + ") then ElbeLix_SendCreatedEDID: " + ELBELIX_LOADER.ElbeLix_SendCreatedEDID(edid1, edid2));
            // Hot plug is sent only after the new EDID, so the source reads the blocks just
            // written.
            Console.WriteLine("ElbeLix_SendHotPlug: " + ELBELIX_LOADER.ElbeLix_SendHotPlug());
            Console.WriteLine("ElbeLix_SetVoltageProvider(" + volts.ToString(CultureInfo.InvariantCulture) + "): " + ELBELIX_LOADER.ElbeLix_SetVoltageProvider(volts));
            // The provider is switched on and then straight off again, so the voltage is only
            // applied for the time between the two calls.
            Console.WriteLine("ElbeLix_VoltageProviderOn: " + ELBELIX_LOADER.ElbeLix_VoltageProviderOn());
            Console.WriteLine("ElbeLix_VoltageProviderOff: " + ELBELIX_LOADER.ElbeLix_VoltageProviderOff());
            Console.WriteLine("ElbeLix_LoadDefaultEDID: " + ELBELIX_LOADER.ElbeLix_LoadDefaultEDID());

            VESACVT.TIMINGRESULT timing = VESACVT.calculateTiming(width, height, refresh, false);
            // The CVT result gives totals, while the EDID calls want blanking, which is total
            // minus active; for example, a total of 1440 with 1280 active gives 160.
            int h_blanking = timing.hTotal - timing.hRes, v_blanking = timing.vTotal - timing.vRes;
            // The printed label gives pixelClock in MHz, so multiplying by 100 and rounding gives
            // the 10 kHz units the builder expects; for example, 83.5 becomes 8350.
            ELBELIX_LOADER.ElbeLix_EDID_CreateFirstBlock_noPCCalculation(timing.hRes, timing.vRes, h_blanking, v_blanking, (int)timing.hFrontPorch, (int)timing.vFrontPorch, (int)timing.hSyncWidth, (int)timing.vSyncWidth, 0, 0, (long)Math.Round(timing.pixelClock * 100), 8, false, out byte[] cvt_edid1);
            // The second block receives 0 where a VIC number goes, along with the CVT's
            // real_v_rate as its refresh rate.
            ELBELIX_LOADER.ElbeLix_EDID_CreateSecondBlock(timing.hRes, timing.vRes, h_blanking, v_blanking, (int)timing.hFrontPorch, (int)timing.vFrontPorch, (int)timing.hSyncWidth, (int)timing.vSyncWidth, 0, 0, timing.real_v_rate, 8, false, 0, new ELBELIX_LOADER.E_EDID_AUDIOINFO(), new ELBELIX_LOADER.VSDBINPUT_h14(), new ELBELIX_LOADER.VSDBINPUT_h2(), out byte[] cvt_edid2);
            Console.WriteLine("CVT " + width + "x" + height + "@" + refresh + " (" + timing.pixelClock + " MHz) then ElbeLix_SendCreatedEDID: " + ELBELIX_LOADER.ElbeLix_SendCreatedEDID(cvt_edid1, cvt_edid2));

            // Uninitialization comes last, after every board call.
            Console.WriteLine("ElbeLix_Uninitialize501: " + ELBELIX_LOADER.ElbeLix_Uninitialize501());
        }
    }
}
