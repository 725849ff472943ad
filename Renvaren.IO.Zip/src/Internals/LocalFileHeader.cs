#region using ...

using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Local file header written before each entry's data (APPNOTE 4.3.7). The name and extra field
    /// that follow it are read and written by ZipArchive.
    /// </summary>
    internal class LocalFileHeader : ObjectSerializer
    {
        internal LocalFileHeader() : base(Size)
        {

        }
        // Fields from original zip. 
        internal uint m_sig = 0x04034b50;	// signature
        internal ushort m_version = 20;		// version needed to extract
        internal ushort m_flags;			// general purpose bit flag
        internal ushort m_compMethod;		// compression method
        internal uint m_modDate;			// time (low word) and date (high word)
        internal uint m_crc32;				// Crc32
        internal uint m_compSize;			// compressed size
        internal uint m_size;				// uncompressed size
        internal ushort m_nameLength;		// file name length
        internal ushort m_extraLength;		// extra field length

        /// <summary>
        /// Read header from stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal int Read(Stream s)
        {
            int retval = Read(s, Size);

            m_sig = ReadUInt();
            m_version = ReadUShort();
            m_flags = ReadUShort();
            m_compMethod = ReadUShort();
            m_modDate = ReadUInt();
            m_crc32 = ReadUInt();
            m_compSize = ReadUInt();
            m_size = ReadUInt();
            m_nameLength = ReadUShort();
            m_extraLength = ReadUShort();

            return retval;
        }

        /// <summary>
        /// Write header to a stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal void Write(Stream s)
        {
            WriteBegin();

            WriteUInt(m_sig);
            WriteUShort(m_version);
            WriteUShort(m_flags);
            WriteUShort(m_compMethod);
            WriteUInt(m_modDate);
            WriteUInt(m_crc32);
            WriteUInt(m_compSize);
            WriteUInt(m_size);
            WriteUShort(m_nameLength);
            WriteUShort(m_extraLength);

            Write(s, Size);
        }

        internal const int Size = 30;
    }
} // namespace Renvaren.IO.Zip.Internals
