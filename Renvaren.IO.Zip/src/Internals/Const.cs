/*
 * Compile-time constants shared by the deflate and inflate code, together with the zip record
 * signatures and the attribute and flag bit masks.
 */
namespace Renvaren.IO.Zip.Internals
{
    internal class Const
    {
        internal const int MAX_MEM_LEVEL = 8;
        internal const int LENGTH_CODES = 29;
        internal const int LITERALS = 256;
        /// <summary>
        /// Equals LITERALS + 1 + LENGTH_CODES, that is 256 + 1 + 29: the literal, end-of-block and
        /// length symbols together.
        /// </summary>
        internal const int L_CODES = 286;
        internal const int MAX_BITS = 15;
        internal const int D_CODES = 30;
        internal const int BL_CODES = 19;
        /// <summary>
        /// Equals 2 * L_CODES + 1, that is 2 * 286 + 1.
        /// </summary>
        internal const int HEAP_SIZE = 573;
        internal const int STORED_BLOCK = 0;
        internal const int STATIC_TREES = 1;
        internal const int DYN_TREES = 2;
        internal const int MIN_MATCH = 3;
        internal const int MAX_MATCH = 258;
        internal const int Z_STORED = 0;
        internal const int Z_DEFLATED = 8;
        internal const int PRESET_DICT = 32;
        /// <summary>
        /// Equals MAX_MATCH + MIN_MATCH + 1, that is 258 + 3 + 1.
        /// </summary>
        internal const int MIN_LOOKAHEAD = 262;
        internal const int TOO_FAR = 4096;
        /// <summary>
        /// Equal to LITERALS, so it is the first symbol after the 256 literal symbols 0 to 255.
        /// </summary>
        internal const int END_BLOCK = 256;
        internal const int BUF_SIZE = 16;
        internal const int SMALLEST = 1;
        internal const int DIST_CODE_LEN = 512;
        internal const int REP_3_6 = 16;
        internal const int REPZ_3_10 = 17;
        internal const int REPZ_11_138 = 18;
        internal const int MAX_BL_BITS = 7;
        internal const int MAX_WBITS = 15;
        internal const int MANY = 1440;
        internal const int BMAX = 15;
        internal const int FIXEDH = 544;

        internal const uint END_CENTRAL_DIRECTORY_SIGNATURE = 0x06054b50;
        internal const uint CENTRAL_DIRECTORY_SIGNATURE = 0x02014b50;
        internal const uint EXTENDED_SIGNATURE = 0x08074b50;

        internal const uint FILE_ATTRIBUTE_DIRECTORY = 16;
        internal const uint FILE_ATTRIBUTE_ENCRYPTED = 1;
        /// <summary>
        /// These are single-bit masks, 1 for bit 0 and 8 for bit 3, so each is tested with a
        /// bitwise and.
        /// </summary>
        internal const ushort CENTRAL_DIR_FLAG_ENCRYPTED = 1;
        internal const ushort CENTRAL_DIR_FLAG_EXTENDED = 8;
    }
} // namespace Renvaren.IO.Zip.Internals
