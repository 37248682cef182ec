using System;

namespace ElbeLix
{
    /// <summary>
    /// Hex text helpers for the EDID base blocks.
    /// </summary>
    internal static class MeltenexHexConverter
    {
        /// <summary>
        /// Converts hex pairs separated by spaces ("00 FF 3D ") into their bytes.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            string[] hex_pairs = hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] data = new byte[hex_pairs.Length];
            for (int index = 0; index < hex_pairs.Length; index++)
                data[index] = Convert.ToByte(hex_pairs[index], 16);
            return data;
        }
    }
}
