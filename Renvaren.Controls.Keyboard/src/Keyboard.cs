namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.Collections;

	/// <summary>
	/// Represents the layouts a CustomKeyboard can show.
	/// </summary>
	public class Keyboard : CollectionBase, IDisposable
	{
		/// <summary>
		/// The control that hosts this keyboard.
		/// </summary>
		internal IParentControl m_Parent;

		/// <summary>
		/// The host redraws the whole keyboard.
		/// </summary>
		public event EventHandler RefreshRequired;
		/// <summary>
		/// The host takes the size of its active layout.
		/// </summary>
		public event EventHandler ResizeRequired;
		/// <summary>
		/// A key has changed and has to be redrawn.
		/// </summary>
		public event RefreshKeyRequiredEventHandler RefreshKeyRequired;

		/// <summary>
		/// Gets the layout at the specified index.
		/// </summary>
		public Layout this[int index]
		{
			get { return (Layout)List[index]; }
		}

		/// <summary>
		/// Adds a layout to the end of the collection.
		/// </summary>
		public int Add(Layout aLayout)
		{
			return List.Add(aLayout);
		}

		// Add and Clear both end here, so the host resizes and redraws after either.
		protected override void OnInsertComplete(int index, object value)
		{
			((Layout)value).m_Owner = this;
			foreach (KeyDescriptor aKey in ((Layout)value).KeyDescriptors)
				aKey.m_Owner = (Layout)value;
			OnResizeRequired();
			OnRefreshRequired();
		}

		protected override void OnClear()
		{
			foreach (Layout aLayout in InnerList)
				aLayout.m_Owner = null;
		}

		protected override void OnClearComplete()
		{
			OnResizeRequired();
			OnRefreshRequired();
		}

		internal void OnRefreshRequired()
		{
			if (RefreshRequired != null)
				RefreshRequired(this, EventArgs.Empty);
		}

		internal void OnResizeRequired()
		{
			if (ResizeRequired != null)
				ResizeRequired(this, EventArgs.Empty);
		}

		internal void OnRefreshKeyRequired(KeyDescriptor aKey)
		{
			if (RefreshKeyRequired != null)
				RefreshKeyRequired(this, new KeyDescriptorEventArgs(aKey));
		}

		/// <summary>
		/// Disposes all layouts and their images.
		/// </summary>
		public void Dispose()
		{
			foreach (Layout aLayout in InnerList)
				aLayout.Dispose();
			InnerList.Clear();
			m_Parent = null;
		}
	}
}
