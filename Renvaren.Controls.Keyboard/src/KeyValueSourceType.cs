namespace Renvaren.Controls.Keyboard
{
	/// <summary>
	/// Tells where a key takes the value it sends: its Keys code, or the characters of its KeyText.
	/// </summary>
	public enum KeyValueSourceType
	{
		Keys,
		String
	}
}
