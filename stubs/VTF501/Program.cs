// Stand-in for the Meltenex VTF-501 board, for machines without one (Linux).
// Started in a folder as `VTF501 [COMn] [version]`, it opens a pseudo-terminal in raw mode, links it as ./COMn,
// lists "Meltenex VTF-501 (COMn)" in ./Win32_SerialPort.txt (read by the WMI stand-in), then prints a line
// for each command that ELBELIX_LOADER writes to the board, and answers the board version command.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace VTF501
{
    internal static class Program
    {
        [DllImport("libc", SetLastError = true)] private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termp, IntPtr winp);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int optional_actions, byte[] termios);
        [DllImport("libc")] private static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc")] private static extern nint write(int fd, byte[] buffer, nint count);
        [DllImport("libc")] private static extern int close(int fd);

        private static int master_fd;
        private static bool host_open;

        /// <summary>
        /// Reads one byte from the host; while no host holds the port, waits, and says when the host closed it.
        /// </summary>
        private static byte ReadByte()
        {
            byte[] one = new byte[1];
            while (read(master_fd, one, 1) != 1)
            {
                if (host_open)
                    Console.WriteLine("port closed");
                host_open = false;
                Thread.Sleep(20);
            }
            host_open = true;
            return one[0];
        }

        private static byte[] ReadBytes(int count)
        {
            return Enumerable.Range(0, count).Select(_ => ReadByte()).ToArray();
        }

        private static void Main(string[] args)
        {
            string port_name = args.Length > 0 ? args[0] : "COM3";
            byte version = (byte)(args.Length > 1 ? args[1][0] : '1');

            if (openpty(out master_fd, out int slave_fd, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
                throw new IOException("openpty failed: " + Marshal.GetLastPInvokeError());
            byte[] termios = new byte[256];
            tcgetattr(slave_fd, termios);
            cfmakeraw(termios);
            tcsetattr(slave_fd, 0, termios);
            string tty_path = Marshal.PtrToStringAnsi(ptsname(master_fd));
            close(slave_fd);

            File.Delete(port_name);
            File.CreateSymbolicLink(port_name, tty_path);
            File.WriteAllText("Win32_SerialPort.txt", "Meltenex VTF-501 (" + port_name + ")\n");
            Console.WriteLine("VTF-501 ready on " + port_name + " (" + tty_path + "), version " + (char)version);

            byte[] edid = new byte[256];
            while (true)
            {
                byte[] command = ReadBytes(2);
                string text = Encoding.ASCII.GetString(command);
                if (text == "F0")
                {
                    write(master_fd, new[] { version }, 1);
                    Console.WriteLine("F0: board version asked, answered " + (char)version);
                }
                else if (text == "F1")
                    Console.WriteLine("F1: bootloader mode");
                else if (text == "10")
                    Console.WriteLine("10: hot plug");
                else if (text == "20")
                    Console.WriteLine("20: 5 V on");
                else if (text == "21")
                    Console.WriteLine("21: 5 V off");
                else if (text == "22")
                {
                    string level = Encoding.ASCII.GetString(ReadBytes(4));
                    Console.WriteLine("22" + level + ": 5 V level " + level[0] + "." + level.Substring(1) + " V");
                }
                else if (command[0] == '0' && command[1] >= '0' && command[1] <= '9' && ReadByte() == ' ')
                {
                    int part = command[1] - '0';
                    if (part < 8)
                    {
                        ReadBytes(32).CopyTo(edid, part * 32);
                        Console.WriteLine(text + " : 32 EDID bytes at " + part * 32);
                    }
                    else if (part == 8)
                        Console.WriteLine("08 : default EDID loaded");
                    else
                    {
                        Console.WriteLine("09 : EDID programmed");
                        for (int line = 0; line < 256; line += 16)
                            Console.WriteLine(BitConverter.ToString(edid, line, 16).Replace('-', ' '));
                        for (int block = 0; block < 2; block++)
                            Console.WriteLine("block " + block + " sum mod 256: " + edid.Skip(block * 128).Take(128).Sum(value => value) % 256);
                    }
                }
                else
                    Console.WriteLine("unknown: " + BitConverter.ToString(command).Replace('-', ' '));
            }
        }
    }
}
