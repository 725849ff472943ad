/*
 * Table-driven zip CRC-32: the static constructor fills the 256-entry table once, crc32 processes
 * a whole buffer, and CRC32 advances one byte without inverting.
 */
namespace Renvaren.IO.Zip.Internals
{
    internal class ZipCrc
    {
        internal static uint[] crc_table = new uint[256];

        static ZipCrc()
        {
            make_crc_table();
        }

        internal static uint crc32(uint crc, byte[] buf, int offset, int len)
        {
            int pos = offset;

            // A null buffer yields 0 and drops any running crc.
            if (buf == null)
                return 0;

            // Inverting on entry and on exit lets a result be passed back in as crc for the next
            // buffer; with len 0, crc comes back unchanged.
            crc ^= 0xffffffffu;

            if (len > 0)
            {
                do
                {
                    crc = crc_table[(crc ^ buf[pos]) & 0xff] ^ (crc >> 8);
                    pos++;
                }
                while (--len != 0);
            }

            return crc ^ 0xffffffffu;
        }
            
        internal static uint CRC32(uint c, int b)
        {
            return (crc_table[((int)(c) ^ (b)) & 0xff] ^ ((c) >> 8));
        }
        
        private static void make_crc_table()
        {
            uint c;
            int n, k;
            uint poly;
            byte[] p = { 0, 1, 2, 4, 5, 7, 8, 10, 11, 12, 16, 22, 23, 26 };

            poly = 0;
            // Each listed exponent e sets bit 31 - e, giving the bit-reversed polynomial that the
            // right-shifting loop below needs.
            for (n = 0; n < p.Length; n++)
                poly |= (uint)(1 << (31 - p[n]));

            for (n = 0; n < 256; n++)
            {
                c = (uint)n;
                for (k = 0; k < 8; k++)
                    c = ((c & 1) == 1) ? (poly ^ (c >> 1)) : (c >> 1);

                crc_table[n] = c;
            }
        }
    }

} // namespace Renvaren.IO.Zip.Internals
