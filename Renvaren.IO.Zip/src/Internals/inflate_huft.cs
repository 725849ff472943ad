namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// One entry of a decoding table: Exop holds extra bits or an operation, Bits the code length.
    /// </summary>
    internal class inflate_huft
    {
        internal byte Exop; // number of extra bits or operation  
        internal byte Bits; // number of bits in this code or subcode 
        internal uint _base; // literal, length base, distance base or table offset 

        internal inflate_huft()
        {
            Exop = 0;
            Bits = 0;
            _base = 0;
        }

        /// <summary>
        /// Copies the three fields, giving an independent entry.
        /// </summary>
        internal inflate_huft(inflate_huft h)
        {
            Exop = h.Exop;
            Bits = h.Bits;
            _base = h._base;
        }
    }
} // namespace Renvaren.IO.Zip.Internals
