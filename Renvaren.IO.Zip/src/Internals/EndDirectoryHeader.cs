#region using ...

using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// End of central directory record (APPNOTE 4.3.16). Read starts after the signature, which
    /// ZipArchive has already consumed while searching for it; Write writes the whole record.
    /// </summary>
    internal class EndDirectoryHeader : ObjectSerializer
    {
        internal EndDirectoryHeader() : base(4 + Size)
        {

        }
        // Fields from original zip. 
        internal ushort m_diskNumber;						// number of this disk
        internal ushort m_centralDirectoryStartDiskNumber;	// disk where the central directory starts
        internal ushort m_numEntries;						// entries on this disk
        internal ushort m_totalNumEntries;					// total entries
        internal int m_size;								// size of the central directory
        internal int m_offsetToStart;						// offset of the central directory
        internal string m_comment = "";						// archive comment
        internal int m_offset;								// position of this record, not serialized

        /// <summary>
        /// Read header and comment from stream, after the signature.
        /// </summary>
        /// <param name="s">stream</param>        
        internal int Read(Stream s)
        {
            int retval = Read(s, Size);

            m_diskNumber = ReadUShort();
            m_centralDirectoryStartDiskNumber = ReadUShort();
            m_numEntries = ReadUShort();
            m_totalNumEntries = ReadUShort();
            m_size = (int)ReadUInt();
            m_offsetToStart = (int)ReadUInt();
            byte[] comment = new byte[ReadUShort()];
            m_comment = ZipArchive.Encoding.GetString(comment, 0, s.Read(comment, 0, comment.Length));

            return retval;
        }

        /// <summary>
        /// Write signature, header and comment to a stream
        /// </summary>
        /// <param name="s">stream</param>        
        internal void Write(Stream s)
        {
            byte[] comment = ZipArchive.Encoding.GetBytes(m_comment);
            WriteBegin();

            WriteUInt(Const.END_CENTRAL_DIRECTORY_SIGNATURE);
            WriteUShort(m_diskNumber);
            WriteUShort(m_centralDirectoryStartDiskNumber);
            WriteUShort(m_numEntries);
            WriteUShort(m_totalNumEntries);
            WriteUInt((uint)m_size);
            WriteUInt((uint)m_offsetToStart);
            WriteUShort((ushort)comment.Length);

            Write(s, 4 + Size);
            s.Write(comment, 0, comment.Length);
        }

        /// <summary>
        /// Fixed part after the 4-byte signature.
        /// </summary>
        internal const int Size = 18;
    }
} // namespace Renvaren.IO.Zip.Internals
