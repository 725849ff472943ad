namespace Renvaren.Controls.Keyboard
{
	/// <summary>
	/// Marks the control that hosts a Keyboard (Keyboard.m_Parent).
	/// </summary>
	internal interface IParentControl
	{
	}
}
