#region using ...

using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Extended header (data descriptor) holding crc and sizes of a compressed file.
    /// </summary>
    internal class ExtendedFileHeader : ObjectSerializer
    {
        internal ExtendedFileHeader() : base(Size)
        {

        }
        // Fields from original zip. 
        internal uint m_sig = Const.EXTENDED_SIGNATURE;	// signature
        internal uint m_crc32;							// Crc32 
        internal uint m_compSize;						// compressed size
        internal uint m_size;							// uncompressed size

        /// <summary>
        /// Read header from stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal int Read(Stream s)
        {
            // Fills the internal buffer with Size bytes first; the four fields are then taken from
            // it in the on-disk order signature, crc, compressed size, size.
            int retval = Read(s, Size);

            m_sig = ReadUInt();
            m_crc32 = ReadUInt();
            m_compSize = ReadUInt();
            m_size = ReadUInt();

            return retval;
        }

        /// <summary>
        /// Write header to a stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal void Write(Stream s)
        {
            // Mirror of Read: the fields must be written in the same order they are read back, and
            // Write(s, Size) emits exactly 16 bytes.
            WriteBegin();

            WriteUInt(m_sig);
            WriteUInt(m_crc32);
            WriteUInt(m_compSize);
            WriteUInt(m_size);

            Write(s, Size);
        }
        

        /// <summary>
        /// Four 32-bit fields of 4 bytes each, so 4 * 4 = 16; must match the number of
        /// ReadUInt/WriteUInt calls.
        /// </summary>
        internal const int Size = 16;
    }



} // namespace Renvaren.IO.Zip.Internals
