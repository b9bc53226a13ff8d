namespace QuadeRio
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320, the one the ZIP format uses) of the bytes written by
    /// WriteZipArchive.
    /// </summary>
    static class W3CRC
    {
        static readonly uint[] table = BuildTable();

        static uint[] BuildTable()
        {
            uint[] crcTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                crcTable[n] = c;
            }
            return crcTable;
        }

        public static uint CRC32Calc(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
