namespace Renvaren.Controls.Keyboard
{
	using System;

	public delegate void KeyPressedEventHandler(object sender, KeyPressedEventArgs e);

	/// <summary>
	/// Carries the key that was pressed or released. Setting Handled stops only the messages of
	/// this event: set in KeyboardKeyDown, the key-up still sends its own (a text key's characters
	/// are sent on key-up).
	/// </summary>
	public class KeyPressedEventArgs : EventArgs
	{
		private KeyDescriptor m_Key;
		private bool m_Handled;

		public KeyPressedEventArgs(KeyDescriptor aKey)
		{
			m_Key = aKey;
		}

		public KeyDescriptor Key
		{
			get { return m_Key; }
		}

		public bool Handled
		{
			get { return m_Handled; }
			set { m_Handled = value; }
		}
	}

	public delegate void RefreshKeyRequiredEventHandler(object sender, KeyDescriptorEventArgs e);

	/// <summary>
	/// Carries the key that has to be redrawn.
	/// </summary>
	public class KeyDescriptorEventArgs : EventArgs
	{
		private KeyDescriptor m_Key;

		public KeyDescriptorEventArgs(KeyDescriptor aKey)
		{
			m_Key = aKey;
		}

		public KeyDescriptor Key
		{
			get { return m_Key; }
		}
	}
}
