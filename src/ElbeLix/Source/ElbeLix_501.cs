using System;
using System.Linq;
using System.Reflection;


namespace ElbeLix
{
    #region ELBELIX_LOADER class

    /// <summary>
    /// ELBELIX_LOADER used to program, reset and track display specification parameters (EDID)
    /// </summary>
    public class ELBELIX_LOADER
    {
        /// <summary>
        /// Only ElbeLix_OK has an explicit value, so the codes run 0..5 in declaration order.
        /// Inserting a member before the end renumbers every later code for callers that store or
        /// compare the number.
        /// </summary>
        public enum ElbeLix_ReturnCode : uint
        {
            ElbeLix_OK = 0,
            ElbeLix_GenericError,
            ElbeLix_UnknownError,
            ElbeLix_NotInitialized,
            ElbeLix_DeviceNotFound,
            ElbeLix_InvalidParameters,
        }

        /// <summary>
        /// Used with Obsolete(..., true), so any call to the members below is a compile error. They
        /// stay reachable only through reflection.
        /// </summary>
        private const string ObsoleteMessage = "This method is obsolete. Please see the API documentation";

        /// <summary>
        /// Shared by every method that scans ports; each scan overwrites it with the last name
        /// read.
        /// </summary>
        private static string com_finder = null;
        /// <summary>
        /// Every public command below checks this flag and returns ElbeLix_NotInitialized until
        /// ElbeLix_Initialize501 has opened the port. All state here is static, so one open board
        /// serves the whole process.
        /// </summary>
        private static bool systemInitialized = false;

        private static System.IO.Ports.SerialPort vtf_501_serial_port;


        #region Obsolete API

        /// <summary>
        /// Finds the VTF-501 among the system serial ports and opens it.
        /// </summary>
        /// <returns>the port name, or "Error" when no board is found</returns>
        [Obsolete(ObsoleteMessage, true)]
        public static string initialize()
        {
            vtf_501_serial_port = new System.IO.Ports.SerialPort();
            var searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort");

            foreach (System.Management.ManagementObject port in searcher.Get())
            {
                com_finder = (string)port["Name"];
                if (com_finder.Contains("Meltenex VTF-501"))
                {
                    // Same extraction as in ElbeLix_Initialize501: a name ending in "(COM5)"
                    // yields "COM5". A name with no uppercase C makes Remove throw.
                    com_finder = com_finder.Remove(0, com_finder.IndexOf("C"));
                    com_finder = com_finder.Replace(")", "");
                    vtf_501_serial_port.PortName = com_finder;
                    vtf_501_serial_port.BaudRate = 9600;
                    vtf_501_serial_port.DataBits = 8;
                    vtf_501_serial_port.Parity = System.IO.Ports.Parity.None;
                    vtf_501_serial_port.StopBits = System.IO.Ports.StopBits.One;
                    vtf_501_serial_port.Open();
                    return com_finder;
                }
            }

            return "Error";
        }

        /// <summary>
        /// Closes the serial port of the VTF-501.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static string close()
        {
            vtf_501_serial_port.Close();
            return "Closed";
        }

        /// <summary>
        /// Queries the board and returns a fixed board version text.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static string board_version()
        {
            bool waiting = true;
            // Waits for any byte above zero, discards it, and returns fixed text.
            byte[] board_version_cmd = new byte[2] { 0x32, 0x30 };

            vtf_501_serial_port.Write(board_version_cmd, 0, 2);
            while (waiting)
            {
                if (vtf_501_serial_port.ReadByte() > 0)
                    waiting = false;
            }
            return "Board Version  1.0";
        }

        /// <summary>
        /// Returns a fixed software version text.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static string software_version()
        {
            return "Software Version 1.2";
        }

        /// <summary>
        /// Sends a Hot Plug reset.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static string hpd()
        {
            byte[] hot_plug_cmd = new byte[2] { 0x31, 0x30 };
            vtf_501_serial_port.Write(hot_plug_cmd, 0, 2);
            return "HPD";
        }

        /// <summary>
        /// Loads the default EDID set hard coded in the VTF-501 board.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static void loadDefaultEdid()
        {
            vtf_501_serial_port.Write("08 ");
        }

        /// <summary>
        /// Sends EDID data to the VTF-501 board if the board is present.
        /// </summary>
        /// <returns>"ack" when sent, "nack" when no board is present</returns>
        [Obsolete(ObsoleteMessage, true)]
        public static string send_created_Edid(byte[] edid, byte[] secondEdid)
        {
            // The board counts as present if any serial port name contains the device text. Writes
            // still go to the port opened by initialize, not to one found here.
            bool board_present = false;
            var searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort");
            foreach (System.Management.ManagementObject port in searcher.Get())
            {
                com_finder = (string)port["Name"];
                if (com_finder.Contains("Meltenex VTF-501"))
                    board_present = true;
            }

            if (!board_present)
                return "nack";

            // The packet buffer is reused. Its header and all 32 data bytes are rewritten on every
            // pass, so nothing carries over between packets.
            byte[] packet = new byte[35];
            int packet_count = 0;
            foreach (byte[] block in new byte[][] { edid, secondEdid })
            {
                for (int offset = 0; offset < 128; offset += 32)
                {
                    packet[0] = 0x30;
                    // packet_count keeps counting across both blocks, so this byte runs
                    // 0x30..0x37.
                    packet[1] = (byte)(0x30 + packet_count);
                    packet[2] = 0x20;
                    packet_count++;

                    for (int index = 0; index < 32; index++)
                    {
                        packet[index + 3] = block[index + offset];
                    }
                    vtf_501_serial_port.Write(packet, 0, 35);
                }
            }
            vtf_501_serial_port.Write("09 ");
            return "ack";
        }

        /// <summary>
        /// Enables the 5-volt power.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static void voltage_provider_On()
        {
            vtf_501_serial_port.Write("20");
        }

        /// <summary>
        /// Disables the 5-volt power.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static void voltage_provider_off()
        {
            vtf_501_serial_port.Write("21");
        }

        /// <summary>
        /// Sets the 5-volt output level (strictly between 1.25V and 5V).
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static string set_voltage_provider(float volts)
        {
            // The bounds are strict, so exactly 1.25 or 5 returns "nack". The digits are built as
            // below: 2.5 gives "25" and then "2500".
            if (volts > 1.25 && volts < 5d)
            {
                string string_volt = System.Convert.ToString(volts);
                string_volt = string_volt.Replace(".", "");

                if (string_volt.Length > 4)
                    string_volt = string_volt.Remove(4);
                while (string_volt.Length < 4)
                    string_volt += "0";

                vtf_501_serial_port.Write("22" + string_volt);
                return "ack";
            }
            return "nack";
        }

        /// <summary>
        /// Builds a first EDID block (128 bytes) from basic timing values.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static byte[] create_timing(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int refreshRate, int colorDepth, bool interlaced, bool noDTD)
        {
            // Every byte not set below keeps its template value. Examples are byte 126, and byte
            // 55 when the clock has fewer than three hex digits.
            byte[] edid = MeltenexHexConverter.HexStringToByteArray(MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_FirstBlockBase);

            edid[20] = MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_GetColorDepthCode(colorDepth);

            // Four 18-byte descriptors fill bytes 54..125, each made of five header bytes, the 12
            // text bytes and 0x0A. The text must stay 12 bytes long, or the descriptors shift out
            // of their slots. The fourth descriptor (108..125) is overwritten further down.
            if (noDTD)
            {
                int index = 54;
                byte[] descriptor_text = System.Text.Encoding.ASCII.GetBytes("EDID.EXAMPLE");
                for (int descriptor = 0; descriptor < 4; descriptor++)
                {
                    edid[index++] = 0x00;
                    edid[index++] = 0x00;
                    edid[index++] = 0x00;
                    edid[index++] = 0xFE;
                    edid[index++] = 0x00;
                    foreach (byte text_byte in descriptor_text)
                        edid[index++] = text_byte;
                    edid[index++] = 0x0A;
                }
            }

            // Splitting works on the hex text. A three-digit value puts its top digit into the
            // shared high byte and keeps the other two, so 1920 = 0x780 gives "7" and "80". Values
            // must be below 4096; four digits reach Convert.ToByte unsplit and throw
            // OverflowException.
            string h_active = Convert.ToString(horizontalCount, 16);
            string v_active = Convert.ToString(verticalCount, 16);
            string h_blank = Convert.ToString(horizontalBlanking, 16);
            string v_blank = Convert.ToString(verticalBlanking, 16);
            string h_high, v_high;

            if (v_active.Length == 3)
            {
                v_high = v_active.Remove(1);
                v_active = v_active.Remove(0, 1);
            }
            else
                v_high = "0";

            if (h_active.Length == 3)
            {
                h_high = h_active.Remove(1);
                h_active = h_active.Remove(0, 1);
            }
            else
                h_high = "0";

            if (!noDTD)
            {
                // Pixel clock in units of 10 kHz. For 1920x1080 with blanking 280 and 45 at 60 Hz:
                // 60 × 2200 × 1125 / 10000 = 14850 = 0x3A02. The interlaced form counts twice the
                // vertical blanking plus one plus the active lines, then halves the result.
                long pixel_clock;
                if (interlaced)
                    pixel_clock = refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking * 2 + 1 + verticalCount) / 10000L / 2L;
                else
                    pixel_clock = refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking + verticalCount) / 10000L;

                string clock_hex = Convert.ToString(pixel_clock, 16);
                // The same clock is written low byte first here at 54/55 and again at 72/73 for
                // the repeated descriptor.
                WriteHexWord(edid, 54, clock_hex);

                edid[56] = Convert.ToByte(h_active, 16);
                if (h_blank.Length == 3)
                {
                    // h_high collects the active digit first and then the blanking digit. Active
                    // 0x780 with blanking 0x118 gives "71", i.e. 0x71; when both are below 0x100
                    // it becomes "00".
                    h_high += h_blank.Remove(1);
                    h_blank = h_blank.Remove(0, 1);
                }
                else
                    h_high += "0";
                edid[57] = Convert.ToByte(h_blank, 16);
                edid[58] = Convert.ToByte(h_high, 16);
                edid[59] = Convert.ToByte(v_active, 16);
                if (v_blank.Length == 3)
                {
                    v_high += v_blank.Remove(1);
                    v_blank = v_blank.Remove(0, 1);
                }
                else
                    v_high += "0";
                edid[60] = Convert.ToByte(v_blank, 16);
                edid[61] = Convert.ToByte(v_high, 16);
                // 0x9E and 0x1E differ only in bit 7, which is set for interlaced.
                edid[71] = (byte)(interlaced ? 0x9E : 0x1E);

                // Bytes 72..89 repeat the descriptor at 54..71 field for field.
                WriteHexWord(edid, 72, clock_hex);
                edid[74] = Convert.ToByte(h_active, 16);
                edid[75] = Convert.ToByte(h_blank, 16);
                edid[76] = Convert.ToByte(h_high, 16);
                edid[77] = Convert.ToByte(v_active, 16);
                edid[78] = Convert.ToByte(v_blank, 16);
                edid[79] = Convert.ToByte(v_high, 16);
                edid[89] = (byte)(interlaced ? 0x9E : 0x1E);
            }

            var random = new System.Random();
            // Bytes 108..125 are always written with this descriptor. When noDTD is set, it
            // replaces the fourth text descriptor.
            edid[108] = 0x00;
            edid[109] = 0x00;
            edid[110] = 0x00;
            edid[111] = 0xFC;
            edid[112] = 0x00;
            edid[113] = 0x56;
            edid[114] = 0x54;
            edid[115] = 0x46;
            edid[116] = 0x2D;
            edid[117] = 0x35;
            edid[118] = 0x30;
            edid[119] = 0x31;
            // The upper bound of Random.Next is exclusive, so each of these four bytes is 48..89.
            // The block and its checksum therefore differ from call to call.
            edid[120] = (byte)random.Next(48, 90);
            edid[121] = (byte)random.Next(48, 90);
            edid[122] = (byte)random.Next(48, 90);
            edid[123] = (byte)random.Next(48, 90);
            edid[124] = 0x0A;
            edid[125] = 0x20;
            // The checksum byte is cleared before summing. Otherwise the template's old value
            // would be counted and the new checksum would be off by it.
            edid[127] = 0;
            edid[127] = (byte)ElbeLix_Compute_Addition_Checksum(edid);
            return edid;
        }

        /// <summary>
        /// Writes a hex value of up to two bytes, low byte first, starting at the given index.
        /// </summary>
        private static void WriteHexWord(byte[] data, int lowIndex, string hex)
        {
            // The low byte goes to lowIndex and the high byte to lowIndex + 1: "3a02" gives 0x02
            // and 0x3A, and "1a2" gives 0xA2 and 0x01. With one or two digits only lowIndex is
            // written, and the high byte keeps its earlier value. Five or more digits (above
            // 0xFFFF) leave three digits for the high byte and throw OverflowException.
            if (hex.Length < 3)
            {
                data[lowIndex] = Convert.ToByte(hex, 16);
            }
            else
            {
                data[lowIndex + 1] = Convert.ToByte(hex.Remove(hex.Length - 2), 16);
                data[lowIndex] = Convert.ToByte(hex.Remove(0, hex.Length - 2), 16);
            }
        }

        /// <summary>
        /// Computes the EDID block checksum, so that all bytes add up to zero.
        /// </summary>
        internal static int ElbeLix_Compute_Addition_Checksum(byte[] data)
        {
            // Byte addition wraps modulo 256 in the default unchecked context, so sum holds the
            // block total mod 256.
            byte sum = 0;
            foreach (byte value in data)
            {
                sum += value;
            }
            // Returns the value that brings the block total to zero. A total of 0x2F gives 0xD1,
            // since 0x2F + 0xD1 = 0x100. A total of 0 gives 256, which the byte cast turns into 0,
            // so the result is always 0..255.
            return (byte)(256 - sum);
        }

        /// <summary>
        /// Builds a second EDID block (CEA-861, 128 bytes) from basic timing values.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static byte[] create_second_block(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int refreshRate, int vicNumber)
        {
            byte[] block = MeltenexHexConverter.HexStringToByteArray(MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_SecondBlockBase);

            block[4] = Convert.ToByte("41", 16);
            // VICs 1..64 get bit 7 set, so 16 becomes 144 = 0x90; 0 and values from 65 are sent as
            // they are. Values outside 0..255 make Convert.ToByte throw.
            if (vicNumber < 65 && vicNumber > 0)
                vicNumber += 128;
            block[5] = Convert.ToByte(vicNumber);

            // Same 10 kHz units as create_timing, progressive only. The value is written low byte
            // first at 10/11, and the timing bytes 12..17 follow in the same layout as the first
            // block's descriptor.
            long pixel_clock = refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking + verticalCount) / 10000L;
            WriteHexWord(block, 10, Convert.ToString(pixel_clock, 16));

            string h_active = Convert.ToString(horizontalCount, 16);
            string v_active = Convert.ToString(verticalCount, 16);
            string h_blank = Convert.ToString(horizontalBlanking, 16);
            string v_blank = Convert.ToString(verticalBlanking, 16);
            string h_high, v_high;

            if (h_active.Length == 3)
            {
                h_high = h_active.Remove(1);
                h_active = h_active.Remove(0, 1);
            }
            else
                h_high = "0";
            block[12] = Convert.ToByte(h_active, 16);

            if (h_blank.Length == 3)
            {
                h_high += h_blank.Remove(1);
                h_blank = h_blank.Remove(0, 1);
            }
            else
                h_high += "0";
            block[13] = Convert.ToByte(h_blank, 16);
            block[14] = Convert.ToByte(h_high, 16);

            if (v_active.Length == 3)
            {
                v_high = v_active.Remove(1);
                v_active = v_active.Remove(0, 1);
            }
            else
                v_high = "0";
            block[15] = Convert.ToByte(v_active, 16);

            if (v_blank.Length == 3)
            {
                v_high += v_blank.Remove(1);
                v_blank = v_blank.Remove(0, 1);
            }
            else
                v_high += "0";
            block[16] = Convert.ToByte(v_blank, 16);
            block[17] = Convert.ToByte(v_high, 16);

            // Cleared before summing for the same reason as in create_timing.
            block[127] = 0;
            block[127] = (byte)ElbeLix_Compute_Addition_Checksum(block);
            return block;
        }

        /// <summary>
        /// Creates both EDID blocks for a VIC code with default porch and sync values.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static void create_timings_from_VIC(int vic_number, out byte[] edid1, out byte[] edid2)
        {
            int[] vic_values;
            // Indices 0..5 hold horizontal active, vertical active, horizontal blanking, vertical
            // blanking, refresh rate and the interlaced flag (1 means interlaced).
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_GetVICInfo(vic_number, out vic_values);

            int horizontalCount = vic_values[0];
            int verticalCount = vic_values[1];
            int colorDepth = 16;
            int refreshRate = vic_values[4];
            int horizontalBlanking = vic_values[2];
            int verticalBlanking = vic_values[3];
            // These porch and sync values are the same for every VIC; only active, blanking,
            // refresh and interlace come from the table. Color depth is always 16.
            int horizontalPorch = 88;
            int verticalPorch = 4;
            int horizontalSync = 44;
            int verticalSync = 5;
            int border_RightOrLeft = 0;
            int border_TopOrBottom = 0;
            bool interlaced = vic_values[5] == 1;

            ElbeLix_EDID_CreateFirstBlock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, (double)refreshRate, colorDepth, interlaced, out edid1, "VTF-501");
            // The second block gets VIC number 0 and default audio and VSDB settings, not
            // vic_number.
            ElbeLix_EDID_CreateSecondBlock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, (double)refreshRate, colorDepth, interlaced, 0, new E_EDID_AUDIOINFO(), new VSDBINPUT_h14(), new VSDBINPUT_h2(), out edid2);
        }

        /// <summary>
        /// Gets the timing values of a VIC code: horizontal active, vertical active, horizontal blanking, vertical blanking, refresh rate and interlaced flag.
        /// </summary>
        [Obsolete(ObsoleteMessage, true)]
        public static int[] vicID(int vic)
        {
            int[] vic_values;
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_GetVICInfo(vic, out vic_values);
            return vic_values;
        }

        #endregion


        /// <summary>
        /// Assembly and subAssembly reference management
        /// </summary>
        private static bool _SubAssembliesLoaded;
        private static void verifyAssembliesLoaded()
        {
            if (!_SubAssembliesLoaded)
            {
                // The _SubAssembliesLoaded guard registers this handler at most once per process;
                // each further += would add another handler.
                System.AppDomain.CurrentDomain.AssemblyResolve += (sender, bargs) =>
                {
                    // Matches an embedded resource whose name ends with "<simple name>.dll". If
                    // several resources end with the same text, the first one listed wins.
                    string dllName = new System.Reflection.AssemblyName(bargs.Name).Name + ".dll";
                    var assem = System.Reflection.Assembly.GetExecutingAssembly();
                    string[] resourceNames = assem.GetManifestResourceNames();
                    var dllfullname = resourceNames.FirstOrDefault(rn => rn.EndsWith(dllName));
                    // Returning null means this handler cannot supply the assembly, so the normal
                    // load failure stands.
                    if (dllfullname == null) return null;
                    using (var stream = assem.GetManifestResourceStream(dllfullname))
                    {
                        byte[] assemblyData = new byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        // Loaded from bytes, so the resulting assembly has no file location.
                        return System.Reflection.Assembly.Load(assemblyData);
                    }
                };

                _SubAssembliesLoaded = true;
            }
        }

        private static void Main()
        {
            // Only registers the assembly resolver.
            verifyAssembliesLoaded();
        }

        /// <summary>
        /// Enumerates and initializes the VTF-501 plugged into the system.
        /// </summary>
        /// <returns>initialize result</returns>
        public static ElbeLix_ReturnCode ElbeLix_Initialize501(out string comPort)
        {
            // A second call reuses the open port and reports its name without rescanning. A board
            // moved to another port is not found until ElbeLix_Uninitialize501 has been called.
            if (systemInitialized)
            {
                comPort = vtf_501_serial_port.PortName;
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }

            try
            {
                // Must run before any type from an embedded assembly is needed, because the
                // handler it registers is what supplies those assemblies.
                verifyAssembliesLoaded();

                // A fresh port object is created on every attempt. If no board matches, this
                // unopened object stays in the field while systemInitialized stays false.
                vtf_501_serial_port = new System.IO.Ports.SerialPort();
                // Only ports whose WMI Name contains the device text count, compared
                // case-sensitively. The first match wins.
                var searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort");

                foreach (System.Management.ManagementObject port in searcher.Get())
                {
                    com_finder = (string)port["Name"];
                    if (com_finder.Contains("Meltenex VTF-501"))
                    {
                        // Keeps the text from the first uppercase C and drops ")", so a name
                        // ending in "(COM5)" yields "COM5". Any uppercase C earlier in the name
                        // would be kept. A name with no C makes IndexOf return -1; Remove then
                        // throws, and the catch reports ElbeLix_UnknownError.
                        com_finder = com_finder.Remove(0, com_finder.IndexOf("C"));
                        com_finder = com_finder.Replace(")", "");
                        vtf_501_serial_port.PortName = com_finder;
                        vtf_501_serial_port.BaudRate = 9600;
                        vtf_501_serial_port.DataBits = 8;
                        vtf_501_serial_port.Parity = System.IO.Ports.Parity.None;
                        vtf_501_serial_port.StopBits = System.IO.Ports.StopBits.One;
                        // systemInitialized is set only after Open succeeds. If Open throws, the
                        // catch returns ElbeLix_UnknownError and the state stays uninitialized.
                        vtf_501_serial_port.Open();

                        systemInitialized = true;
                        comPort = vtf_501_serial_port.PortName;
                        return ElbeLix_ReturnCode.ElbeLix_OK;
                    }
                }

                // Every path assigns comPort because it is an out parameter; an empty string means
                // no port.
                comPort = "";
                return ElbeLix_ReturnCode.ElbeLix_DeviceNotFound;
            }
            catch (Exception ex)
            {
                comPort = "";
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Closes the communication with the VTF-501 and releases the resources used.
        /// </summary>
        /// <returns>reset result</returns>
        public static ElbeLix_ReturnCode ElbeLix_Uninitialize501()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                vtf_501_serial_port.Close();
                // Cleared only after Close succeeds. If Close throws, the state stays initialized
                // and the call can be repeated.
                systemInitialized = false;

                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Obtains the physical version of the VTF-501 plugged to the system.
        /// </summary>
        /// <param name="boardVersion"></param>
        /// <returns>get product version result</returns>
        public static ElbeLix_ReturnCode ElbeLix_GetBoardVersion(out string boardVersion)
        {
            if (!systemInitialized)
            {
                boardVersion = "";
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;
            }

            try
            {
                Boolean loop = true;
                int read_int = 0;
                byte[] board_version_cmd = new byte[2] { 0x46, 0x30 };

                ///cmd to board version
                vtf_501_serial_port.Write(board_version_cmd, 0, 2);
                while (loop)
                {
                    // ReadByte blocks until a byte arrives or the read timeout throws. Zero and -1
                    // are skipped, so the loop ends on the first byte above zero.
                    read_int = vtf_501_serial_port.ReadByte();
                    if (read_int > 0)
                    {
                        loop = false;
                    }
                }
                System.Text.ASCIIEncoding ascii_encoding = new System.Text.ASCIIEncoding();
                try
                {
                    // The reply is a single byte shown as its ASCII character.
                    boardVersion = "Board Version: " + ascii_encoding.GetString(new byte[] { ((byte)read_int) });
                }
                catch
                {
                    boardVersion = "Board Version: " + read_int;
                }

                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                boardVersion = "";
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Start bootloader mode in the VTF-501 plugged to the system, allowing software or firmware updates.
        /// </summary>
        /// <returns></returns>
        internal static ElbeLix_ReturnCode ElbeLix_EngageBootloaderMode()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                // The command is sent and the method returns at once. The port stays open and
                // systemInitialized stays true.
                byte[] start_bootloader = new byte[2] { 0x46, 0x31 };
                ///cmd to start_bootloader
                vtf_501_serial_port.Write(start_bootloader, 0, 2);
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }


        /// <summary>
        /// Retrieves the current software version number.
        /// </summary>
        /// <param name="softwareVersion"></param>
        /// <returns>get software version result</returns>
        public static ElbeLix_ReturnCode ElbeLix_GetSoftwareVersion(out string softwareVersion)
        {
            try
            {
                // Needs no board, so this works before ElbeLix_Initialize501.
                softwareVersion = ElbeLix.Properties.Resources.CurrentVersion;
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                softwareVersion = "";
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Sends a Hot Plug reset, which reconfigure the EDID in the Display (TV or Monitor).
        /// </summary>
        /// <returns>reset result</returns>
        public static ElbeLix_ReturnCode ElbeLix_SendHotPlug()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                byte[] hot_plug_cmd = new byte[2] { 0x31, 0x30 };
                ///cmd to hot plug
                vtf_501_serial_port.Write(hot_plug_cmd, 0, 2);
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Loads the default EDID set hard coded in the VTF-501 board
        /// </summary>
        /// <returns>load default EDID result</returns>
        public static ElbeLix_ReturnCode ElbeLix_LoadDefaultEDID()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                vtf_501_serial_port.Write("08 ");
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }


        /// <summary>
        /// Sends EDID data to the VTF-501 board
        /// </summary>
        /// <param name="edid1"></param>
        /// <param name="edid2"></param>
        /// <returns>send created EDID result</returns>
        public static ElbeLix_ReturnCode ElbeLix_SendCreatedEDID(byte[] edid1, byte[] edid2)
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                // Each packet is 35 bytes: three header bytes and 32 EDID bytes. Four packets
                // cover one 128-byte block.
                byte[] i2c_data1 = new byte[35];


                // This counter is not reset between the two loops. The second header byte
                // therefore runs 0x30..0x33 for edid1 and 0x34..0x37 for edid2; restarting at zero
                // would give edid2 the same numbers as edid1.
                int data_loop_count = 0;
                for (int first_loop = 0; first_loop < 128; first_loop += 32)
                {
                    i2c_data1[0] = 0x30;
                    i2c_data1[1] = (byte)(0x30 + data_loop_count);
                    i2c_data1[2] = 0x20;
                    data_loop_count++;

                    for (int sec_loop = 0; sec_loop < 32; sec_loop++)
                    {
                        // Both arrays must hold at least 128 bytes. A shorter or null array throws
                        // inside the loop and returns ElbeLix_UnknownError, but packets already
                        // written have reached the port. Bytes past 128 are never sent.
                        i2c_data1[sec_loop + 3] = edid1[sec_loop + first_loop];
                    }
                    vtf_501_serial_port.Write(i2c_data1, 0, 35);
                }

                byte[] i2c_data2 = new byte[35];

                for (int first_loop = 0; first_loop < 128; first_loop += 32)
                {
                    i2c_data2[0] = 0x30;
                    i2c_data2[1] = (byte)(0x30 + data_loop_count);
                    i2c_data2[2] = 0x20;
                    data_loop_count++;

                    for (int sec_loop = 0; sec_loop < 32; sec_loop++)
                    {
                        i2c_data2[sec_loop + 3] = edid2[sec_loop + first_loop];
                    }
                    vtf_501_serial_port.Write(i2c_data2, 0, 35);
                }
                // Sent only after all eight packets have been written.
                vtf_501_serial_port.Write("09 ");
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }


        /// <summary>
        /// Enables the 5-volt power
        /// </summary>
        /// <returns>5-volt power enable result</returns>
        public static ElbeLix_ReturnCode ElbeLix_VoltageProviderOn()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                vtf_501_serial_port.Write("20");
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Disables the 5-volt power
        /// </summary>
        /// <returns>5-volt power disable result</returns>
        public static ElbeLix_ReturnCode ElbeLix_VoltageProviderOff()
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                vtf_501_serial_port.Write("21");
                return ElbeLix_ReturnCode.ElbeLix_OK;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }

        /// <summary>
        /// Sets the desired voltage value to VTF-501 5-volt output. (value parameter from 1.25V to 5)
        /// </summary>
        /// <param name="volts"></param>
        /// <returns>set 5-volt power level result</returns>
        public static ElbeLix_ReturnCode ElbeLix_SetVoltageProvider(float volts)
        {
            if (!systemInitialized)
                return ElbeLix_ReturnCode.ElbeLix_NotInitialized;

            try
            {
                // The bounds here are inclusive, so 1.25 and 5 are accepted.
                if ((volts >= 1.25) && (volts <= 5)) /// 5V Provider function
                {
                    // Invariant culture guarantees "." as the decimal separator, so Replace
                    // removes it whatever the machine culture.
                    string string_volt = System.Convert.ToString(volts, System.Globalization.CultureInfo.InvariantCulture);
                    string_volt = string_volt.Replace(".", "");

                    // Pads or truncates to exactly four digits: 3.3 gives "3300", 5 gives "5000",
                    // 1.25 gives "1250" and 3.14159 gives "3141". Each pass moves the length
                    // toward 4, so the loop ends. The command sent is "22" followed by the digits,
                    // e.g. "223300".
                    while (string_volt.Length != 4)
                    {
                        if (string_volt.Length > 4)
                            string_volt = string_volt.Remove(4);
                        else
                            string_volt += "0";
                    }
                    vtf_501_serial_port.Write("22" + string_volt);

                    return ElbeLix_ReturnCode.ElbeLix_OK;
                }
                return ElbeLix_ReturnCode.ElbeLix_InvalidParameters;
            }
            catch (Exception ex)
            {
                return ElbeLix_ReturnCode.ElbeLix_UnknownError;
            }
        }



        #region EDID Generation Functions

        ///<summary>
        /// Creates an EDID first block 128 bytes array with a timing specified by <see cref="ElbeLix_EDID_GetVICInfo"/>.
        ///</summary>
        ///<param name="referenceVIC">Target video VIC code.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="firstBlock">Firstblock EDID output (128 bytes).</param>
        public static void ElbeLix_EDID_CreateFirstBlock(int referenceVIC, int colorDepth, out byte[] firstBlock)
        {
            // These EDID methods forward to the library unchanged. They neither check
            // systemInitialized nor touch the port, so they work without a board.
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateFirstBlock(referenceVIC, colorDepth, out firstBlock);
        }

        ///<summary>
        /// Creates an EDID first block 128 bytes array with a specific timing parameters.
        ///</summary>
        ///<param name="horizontalCount">Horizontal Active count.</param>
        ///<param name="verticalCount">Vertical Active count.</param>
        ///<param name="horizontalBlanking">Horizontal Blanking count.</param>
        ///<param name="verticalBlanking">Vertical Blanking count.</param>
        ///<param name="horizontalPorch">Horizontal Front-Porch count.</param>
        ///<param name="verticalPorch">Vertical Front-Porch count.</param>
        ///<param name="horizontalSync">Horizontal Sync pulse count.</param>
        ///<param name="verticalSync">Vertical Sync pulse count.</param>
        ///<param name="border_RightOrLeft">Border Width (1 top+1 bottom) pixels count (0 in most cases).</param>
        ///<param name="border_TopOrBottom">Border Height (2 right+2 left) lines count (0 in most cases).</param>
        ///<param name="refreshRate">Target Video Refresh Rate in Hz.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="interlaced">True for video frame rate, false for image frame rate.</param>
        ///<param name="firstBlock">Firstblock EDID output (128 bytes).</param>
        ///<param name="monitorName">A name to be named into the EDID generated.</param>
        public static void ElbeLix_EDID_CreateFirstBlock(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, double refreshRate, int colorDepth, bool interlaced, out byte[] firstBlock, string monitorName = "VTF-501")
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateFirstBlock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, refreshRate, colorDepth, interlaced, out firstBlock, monitorName);
        }

        ///<summary>
        /// Creates an EDID first block 128 bytes array with a specified pixel clock.
        ///</summary>
        ///<param name="horizontalCount">Horizontal Active count.</param>
        ///<param name="verticalCount">Vertical Active count.</param>
        ///<param name="horizontalBlanking">Horizontal Blanking count.</param>
        ///<param name="verticalBlanking">Vertical Blanking count.</param>
        ///<param name="horizontalPorch">Horizontal Front-Porch count.</param>
        ///<param name="verticalPorch">Vertical Front-Porch count.</param>
        ///<param name="horizontalSync">Horizontal Sync pulse count.</param>
        ///<param name="verticalSync">Vertical Sync pulse count.</param>
        ///<param name="border_RightOrLeft">Border Width (1 top+1 bottom) pixels count (0 in most cases).</param>
        ///<param name="border_TopOrBottom">Border Height (2 right+2 left) lines count (0 in most cases).</param>
        ///<param name="pixelClock">Target Video Pixel Clock, preferably pre-calculated with the function "ElbeLix_EDID_CreateSecondBlock" or else.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="interlaced">True for video frame rate, false for image frame rate.</param>
        ///<param name="firstBlock">Firstblock EDID output (128 bytes).</param>
        ///<param name="monitorName">A name to be named into the EDID generated.</param>
        public static void ElbeLix_EDID_CreateFirstBlock_noPCCalculation(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, long pixelClock, int colorDepth, bool interlaced, out byte[] firstBlock, string monitorName = "VTF-501")
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateFirstBlock_noPCCalculation(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, pixelClock, colorDepth, interlaced, out firstBlock, monitorName);
        }

        ///<summary>
        /// Creates an EDID full 256 bytes array with a timing specified by <see cref="ElbeLix_EDID_GetVICInfo"/>.
        ///</summary>
        ///<param name="vic_code">Target video VIC code.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="edid1">First 128 bytes Block EDID output.</param>
        ///<param name="edid2">Second 128 bytes Block EDID/CEA-861 output.</param>
        public static void ElbeLix_EDID_CreateFullEDIDFromVIC(int vic_code, int colorDepth, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] edid1, out byte[] edid2)
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateFullEDIDFromVIC(vic_code, colorDepth, ainfo, h14, h2, out edid1, out edid2);
        }

        ///<summary>
        /// Creates an EDID second block 128 bytes array with a timing specified by <see cref="ElbeLix_EDID_GetVICInfo"/>.
        ///</summary>
        ///<param name="referenceVIC">Target video VIC code.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="secondBlock">Secondblock EDID output (128 bytes).</param>
        public static void ElbeLix_EDID_CreateSecondBlock(int referenceVIC, int colorDepth, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] secondBlock)
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateSecondBlock(referenceVIC, colorDepth, ainfo, h14, h2, out secondBlock);
        }

        ///<summary>
        /// Creates an EDID second block 128 bytes array with specific timing parameters.
        ///</summary>
        ///<param name="horizontalCount">Horizontal Active count.</param>
        ///<param name="verticalCount">Vertical Active count.</param>
        ///<param name="horizontalBlanking">Horizontal Blanking count.</param>
        ///<param name="verticalBlanking">Vertical Blanking count.</param>
        ///<param name="horizontalPorch">Horizontal Front-Porch count.</param>
        ///<param name="verticalPorch">Vertical Front-Porch count.</param>
        ///<param name="horizontalSync">Horizontal Sync pulse count.</param>
        ///<param name="verticalSync">Vertical Sync pulse count.</param>
        ///<param name="border_RightOrLeft">Border Width (1 top+1 bottom) pixels count (0 in most cases).</param>
        ///<param name="border_TopOrBottom">Border Height (2 right+2 left) lines count (0 in most cases).</param>
        ///<param name="refreshRate">Target Video Refresh Rate in Hz.</param>
        ///<param name="colorDepth">Target Color Depth (6, 8, 10, 12, 14 or 16) for the EDID to advertise on the sink.</param>
        ///<param name="interlaced">True for video frame rate, false for image frame rate.</param>
        ///<param name="vicNumber">The VIC code number corresponding to the video being defined.</param>
        ///<param name="ainfo">Audio Information settings configuration.</param>
        ///<param name="h14">Vendor Specific Data Block configuration (version 1.4).</param>
        ///<param name="h2">Vendor Specific Data Block configuration (version 2.0).</param>
        ///<param name="secondBlock">Secondblock EDID output (128 bytes).</param>
        public static void ElbeLix_EDID_CreateSecondBlock(int horizontalCount, int verticalCount, int horizontalBlanking, int verticalBlanking, int horizontalPorch, int verticalPorch, int horizontalSync, int verticalSync, int border_RightOrLeft, int border_TopOrBottom, double refreshRate, int colorDepth, bool interlaced, int vicNumber, E_EDID_AUDIOINFO ainfo, VSDBINPUT_h14 h14, VSDBINPUT_h2 h2, out byte[] secondBlock)
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_CreateSecondBlock(horizontalCount, verticalCount, horizontalBlanking, verticalBlanking, horizontalPorch, verticalPorch, horizontalSync, verticalSync, border_RightOrLeft, border_TopOrBottom, refreshRate, colorDepth, interlaced, vicNumber, ainfo, h14, h2, out secondBlock);
        }

        ///<summary>
        /// Gets the VIC (Video Identification Code) Timing Values
        ///</summary>
        ///<param name="vic">VIC code number.</param>
        ///<param name="vicValues">
        ///Output values for the VIC list:
        /// - Horizontal Active;
        /// - Vertical Active;
        /// - Horizontal Blanking;
        /// - Vertical Blanking;
        /// - Refresh Rate;
        /// - Interlaced/Progressive value.
        ///</param>
        public static void ElbeLix_EDID_GetVICInfo(int vic, out int[] vicValues)
        {
            MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.ElbeLix_GetVICInfo(vic, out vicValues);
        }
        #endregion

        #region Auxiliary Structures
        public class E_EDID_AUDIOINFO
        {
            /// <summary>
            /// Copies field by field. A field added to this class must be added here as well, or
            /// the library receives its own default. A null argument throws NullReferenceException.
            /// </summary>
            public static implicit operator MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.E_EDID_AUDIOINFO(E_EDID_AUDIOINFO c)
            {
                return new MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.E_EDID_AUDIOINFO
                {
                    audioFormatCode = c.audioFormatCode,
                    numChannels = c.numChannels,
                    _192khz = c._192khz,
                    _176khz = c._176khz,
                    _96khz = c._96khz,
                    _88khz = c._88khz,
                    _48khz = c._48khz,
                    _44khz = c._44khz,
                    _32khz = c._32khz,
                    maxBitRate_audioFormatCodeDependentValue = c.maxBitRate_audioFormatCodeDependentValue
                };
            }

            public byte audioFormatCode = 4; // 0 - 0000: refer to stream header; 1 - 0001: L-PCM; 2 - 0010: AC-3; 3 - 0011: MPEG-1; 4 - 0100: MP3; 5 - 0101: MPEG-2; 6 - 0110: AAC; 7 - 0111: DST; 8 - 1000: ATRAC; 9 - 1001: OBA; 10 - 1010: E-AC-3; 11 - 1011: DTS-HD; 12 - 1100: MAT; 13 - 1101: Reserved; 14 - 1110: Reserved; 15 - 1111: Reserved
            public byte numChannels = 2; // Bits 0:2 - "Max number of channels - 1" such that a value of 0 indicates 1 channel and a value of 7 indicates 8
            public bool _192khz = true; // Supports 192khz
            public bool _176khz = true; // Supports 176.4khz
            public bool _96khz = true; // Supports 96khz
            public bool _88khz = true; // Supports 88.2khz
            public bool _48khz = true; // Supports 48khz
            public bool _44khz = true; // Supports 44.1khz
            public bool _32khz = true; // Supports 32khz
            public byte maxBitRate_audioFormatCodeDependentValue = 25; ///(25 * 8KHz = 200kbit/s);
        }

        public class VSDBINPUT_h14
        {
            public byte spa_a; // Physical Address for this port (A.B.C.D)
            public byte spa_b;
            public byte spa_c;
            public byte spa_d;
            public bool supports_AI; // Supports_AI: Enable (true) or disable (false) the support of sink to carry ACR (Audio Clock Regeneration), AVI InfoFrames and ACP (Audio Content Protection) packet. This bit should be set to “0” whenever the capabilities of a source device to generate automatic audio clock regeneration have not been determined.
            public byte Max_TMDS_Clock; // Max TMDS Clock*5 = (Value*5MHz) for 340MHz+
            public bool DC_48bit; // Supports48bit deep color (RGB/YCC) (48 minus DC_45BIT)
            public bool DC_36bit; // Supports36bit deep color (RGB/YCC) (32 minus DC_30BIT)
            public bool DC_30bit; // Supports30bit deep color (RGB/YCC) (24)
            public bool DC_Y444; // Supports Y444 Deep Color at the deep color levels that are indicated by the DC_xBIT bits
            public bool DCI_Dual; // Supports the display of dual-view data on a single display with the resolution of 4Kx1K @ 60/50Hz as defined in [HDMI] Section 6.1.1.2
            public bool Latency_Fields_Present;
            public bool I_Latency_Fields_Present;
            public bool HDMI_Video_present; ///No 3D support
            public bool CNC3; // Check sinks documentation but in doubt put it "false"
            public bool CNC2; // Check sinks documentation but in doubt put it "false"
            public bool CNC1; // Check sinks documentation but in doubt put it "false"
            public bool CNC0; // Check sinks documentation but in doubt put it "false"
            public byte Video_Latency;
            public byte Audio_Latency;
            public byte Interlaced_Video_Latency;
            public byte Interlaced_Audio_Latency;
            public bool Supports_3D; ///No 3D support (bit is present on Block2)

            /// <summary>
            /// Same field-by-field copy rule as the audio conversion: new fields must be listed
            /// here too.
            /// </summary>
            public static implicit operator MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.VSDBINPUT_h14(VSDBINPUT_h14 c)
            {
                return new MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.VSDBINPUT_h14
                {
                    Audio_Latency = c.Audio_Latency,
                    CNC0 = c.CNC0,
                    CNC1 = c.CNC1,
                    CNC2 = c.CNC2,
                    CNC3 = c.CNC3,
                    DC_30bit = c.DC_30bit,
                    DC_36bit = c.DC_36bit,
                    DC_48bit = c.DC_48bit,
                    DC_Y444 = c.DC_Y444,
                    DCI_Dual = c.DCI_Dual,
                    HDMI_Video_present = c.HDMI_Video_present,
                    I_Latency_Fields_Present = c.I_Latency_Fields_Present,
                    Interlaced_Audio_Latency = c.Interlaced_Audio_Latency,
                    Interlaced_Video_Latency = c.Interlaced_Video_Latency,
                    Latency_Fields_Present = c.Latency_Fields_Present,
                    Max_TMDS_Clock = c.Max_TMDS_Clock,
                    spa_a = c.spa_a,
                    spa_b = c.spa_b,
                    spa_c = c.spa_c,
                    spa_d = c.spa_d,
                    Supports_3D = c.Supports_3D,
                    supports_AI = c.supports_AI,
                    Video_Latency = c.Video_Latency
                };
            }
        }

        public class VSDBINPUT_h2
        {
            public byte Max_TMDS_Character_Rate; // Maximum TMDS Character Rate (Mhz / 5);
            public bool SCDC_Present = false; // SCDC Present
            public bool RR_Capable; // Scrambling supported through SCDC/offline (with clock cycles off)/can reset the FRL (Fixed Rate Link) configurations
            public bool LTE_340Mcsc_scramble; // Only "true" is recommendable, LTE_340Mcsc_scramble: 1 = Supports scrambling for TMDS Character Rates <= 340Mhz, 0 = Does not support scrambling for TMDS Character Rates <= 340Mhz
            public bool Independent_view; // Independent view
            public bool Dual_View; // Dual view
            public bool OSD_3D_Disparity; // OSD_3D_Disparity
            public bool DC_48bit_420; // Supports 48-bit 4:2:0 pixel encoding Deep Color
            public bool DC_36bit_420; // Supports 36-bit 4:2:0 pixel encoding Deep Color
            public bool DC_30bit_420; // Supports 30-bit 4:2:0 pixel encoding Deep Color

            /// <summary>
            /// Same field-by-field copy rule: new fields must be listed here too.
            /// </summary>
            public static implicit operator MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.VSDBINPUT_h2(VSDBINPUT_h2 c)
            {
                return new MeltenexLib.Hardware.EDID.ELBELIX_GENERATION.VSDBINPUT_h2
                {
                    Max_TMDS_Character_Rate = c.Max_TMDS_Character_Rate,
                    SCDC_Present = c.SCDC_Present,
                    RR_Capable = c.RR_Capable,
                    LTE_340Mcsc_scramble = c.LTE_340Mcsc_scramble,
                    Independent_view = c.Independent_view,
                    Dual_View = c.Dual_View,
                    OSD_3D_Disparity = c.OSD_3D_Disparity,
                    DC_48bit_420 = c.DC_48bit_420,
                    DC_36bit_420 = c.DC_36bit_420,
                    DC_30bit_420 = c.DC_30bit_420
                };
            }
        }

        #endregion
    }

    #endregion
}
