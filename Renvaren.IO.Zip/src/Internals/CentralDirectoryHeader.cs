#region using ...

using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Central directory file header (APPNOTE 4.3.12). The name, extra field and comment that follow
    /// it are read and written by ZipArchive.
    /// </summary>
    internal class CentralDirectoryHeader : ObjectSerializer
    {
        internal CentralDirectoryHeader() : base(Size)
        {

        }
        // Fields from original zip. 
        internal uint m_sig = Const.CENTRAL_DIRECTORY_SIGNATURE;	// signature
        internal ushort m_versionMadeBy = 20;	// version made by (MS-DOS attributes)
        internal ushort m_versionNeeded = 20;	// version needed to extract
        internal ushort m_flags;				// general purpose bit flag
        internal ushort m_compMethod;			// compression method
        internal uint m_modDate;				// time (low word) and date (high word)
        internal uint m_crc32;					// Crc32
        internal uint m_compSize;				// compressed size
        internal uint m_size;					// uncompressed size
        internal ushort m_nameLength;			// file name length
        internal ushort m_extraLength;			// extra field length
        internal ushort m_commentLength;		// file comment length
        internal ushort m_diskStart;			// disk number start
        internal ushort m_internalAttr;			// internal file attributes
        internal uint m_externalAttr;			// external file attributes
        internal int m_offsetToLocalHeader;		// relative offset of local header

        /// <summary>
        /// Read header from stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal int Read(Stream s)
        {
            int retval = Read(s, Size);

            m_sig = ReadUInt();
            m_versionMadeBy = ReadUShort();
            m_versionNeeded = ReadUShort();
            m_flags = ReadUShort();
            m_compMethod = ReadUShort();
            m_modDate = ReadUInt();
            m_crc32 = ReadUInt();
            m_compSize = ReadUInt();
            m_size = ReadUInt();
            m_nameLength = ReadUShort();
            m_extraLength = ReadUShort();
            m_commentLength = ReadUShort();
            m_diskStart = ReadUShort();
            m_internalAttr = ReadUShort();
            m_externalAttr = ReadUInt();
            m_offsetToLocalHeader = (int)ReadUInt();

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
            WriteUShort(m_versionMadeBy);
            WriteUShort(m_versionNeeded);
            WriteUShort(m_flags);
            WriteUShort(m_compMethod);
            WriteUInt(m_modDate);
            WriteUInt(m_crc32);
            WriteUInt(m_compSize);
            WriteUInt(m_size);
            WriteUShort(m_nameLength);
            WriteUShort(m_extraLength);
            WriteUShort(m_commentLength);
            WriteUShort(m_diskStart);
            WriteUShort(m_internalAttr);
            WriteUInt(m_externalAttr);
            WriteUInt((uint)m_offsetToLocalHeader);

            Write(s, Size);
        }

        internal const int Size = 46;
    }
} // namespace Renvaren.IO.Zip.Internals
