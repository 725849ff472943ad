using System.Collections;

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Orders entries as their data lies in the archive: existing entries by local header offset,
    /// then new entries (still in temporary files) in the order they were made.
    /// </summary>
    internal class ZipFileEntryLocalHeaderComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            ZipFileEntry a = (ZipFileEntry)x;
            ZipFileEntry b = (ZipFileEntry)y;
            if (a.m_new != b.m_new)
            {
                return a.m_new ? 1 : -1;
            }
            if (a.m_new)
            {
                return a.m_order.CompareTo(b.m_order);
            }
            return a.m_offsetToLocalHeader.CompareTo(b.m_offsetToLocalHeader);
        }
    }
} // namespace Renvaren.IO.Zip.Internals
