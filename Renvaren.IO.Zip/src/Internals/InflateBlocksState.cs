namespace Renvaren.IO.Zip.Internals
{
	/// <summary>
	/// Inflate (decompress) the codes in a deflated (compressed) block.
	/// </summary>
	//===========================================================================
	internal partial class InflateBlocksState
	{
		internal static uint[]   border = new uint[]
		{ 16, 17, 18, 0, 8, 7, 9, 6, 10, 5,11, 4,12, 3,13, 2,14, 1,15};

		internal static uint[]  inflate_mask = new uint[]
		{
			(uint)0x00000000, (uint)0x00000001, (uint)0x00000003, (uint)0x00000007, (uint)0x0000000f, (uint)0x0000001f, 
			(uint)0x0000003f, (uint)0x0000007f, (uint)0x000000ff,(uint)0x000001ff, (uint)0x000003ff, (uint)0x000007ff, 
			(uint)0x00000fff,(uint)0x00001fff, (uint)0x00003fff, (uint)0x00007fff, (uint)0x0000ffff
		};
	}
}
