#region using ...

using System;
using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// In-memory record of one zip entry; ZipArchive reads and writes its headers.
    /// </summary>
    internal class ZipFileEntry
    {
        private static int s_count;
        private bool m_removed;

        internal ZipFileEntry()
        {
            // The time is taken once: the crypt header check byte of a new entry comes from it.
            m_modDate = DateTime.Now;
            m_order = s_count++;
        }

        internal ZipFileFlags m_flags;
        internal int m_offsetToLocalHeader;
        internal int m_offsetToCentralDir;
        internal uint m_compSize;
        internal uint m_crc;
        internal uint m_size;
        internal string m_fileName;
        internal DateTime m_modDate;
        internal string m_tempFile;			// data of a new entry, "" or null when none
        internal ZipStream m_stream;		// stream opened on this entry
        internal bool bDirty;
        internal bool m_ignore;				// folder made only for listing, never written
        internal bool m_new;
        internal byte[] m_extraBytes;
        internal string m_comment;
        internal byte m_level;
        internal int m_order;				// creation order, orders new entries

        /// <summary>
        /// Raised when a written entry stream is closed.
        /// </summary>
        internal event EventHandler Update;

        internal void OnOpen(ZipStream stream)
        {
            m_stream = stream;
        }

        /// <summary>
        /// Closed handler of the entry stream: a new entry takes the crc and sizes of its data, whose
        /// temporary file is closed so that Update can copy it.
        /// </summary>
        internal void OnClose(object sender, EventArgs e)
        {
            m_stream = null;
            if (m_new == true && m_tempFile != null && m_tempFile != "")
            {
                ZipStream zs = (ZipStream)sender;
                m_crc = (uint)zs.Crc;
                m_size = (uint)zs.Length;
                m_compSize = (uint)zs.BaseStream.Length;
                bDirty = true;
                zs.BaseStream.Close();
                if (Update != null)
                {
                    Update(this, EventArgs.Empty);
                }
            }
        }

        internal bool IsRemoved()
        {
            return m_removed;
        }

        internal void Remove()
        {
            m_removed = true;
            bDirty = true;
        }

        internal bool IsDirectory()
        {
            return (m_flags & ZipFileFlags.ZipEntry_Directory) != 0;
        }

        internal bool IsOpened()
        {
            return m_stream != null;
        }

        /// <summary>
        /// A new entry whose write stream is still open is not complete yet: Update leaves it for
        /// the Update of its close.
        /// </summary>
        internal bool IsBeingWritten()
        {
            return m_new == true && m_stream != null;
        }

        internal string GetName(bool caseSensitive)
        {
            return caseSensitive ? m_fileName : m_fileName.ToLower();
        }

        internal void Rename(string name)
        {
            m_fileName = name;
            bDirty = true;
        }
    }
} // namespace Renvaren.IO.Zip.Internals
