using System;
using System.Collections;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Contains all styles for the grid.
	/// </summary>
	public class StyleCollection : System.Collections.CollectionBase, IDisposable
	{
		private SmartGrid Parent;

		/// <summary>
		/// The grid is notified whenever any contained style changes.
		/// </summary>
		internal StyleCollection(SmartGrid parent)
		{
			this.Parent = parent;
		}

		public void Dispose()
		{
			// Disposes every contained style, so the collection takes ownership of the styles it
			// holds.
			foreach(Style style in this)
			{
				style.Dispose();
			}
			this.Parent = null;
		}

		/// <exclude/>
		internal void SetParent(SmartGrid parent)
		{
			this.Parent = parent;
		}

		/// <summary>
		/// Builds "&lt;TypeName&gt;&lt;n&gt;" starting from count+1 and counts up until the name is
		/// unused, so the result is always unique within the collection.
		/// </summary>
		private string CreateStyleName(Style style)
		{
			int index = InnerList.Count + 1;
			string str;
			do
			{
				str = style.GetType().Name + index.ToString();
				index++;
			}
			while(this.Contains(str));
            
			return str;
		}

		/// <summary>
		/// Returns a value indicating whether a style with the specified name exists.
		/// </summary>
		/// <param name="styleName">Name of the style</param>
		/// <returns><b>true,</b> if a style with the specified name exists; otherwise <b>false.</b></returns>
		public bool Contains(string styleName)
		{
			return IndexOf(styleName) >= 0;
		}

		/// <summary>
		/// Returns the zero-based index of the specified style.
		/// </summary>
		/// <param name="styleName">Name of the style</param>
		/// <returns>The zero-based index of the style in the collection</returns>
		public int IndexOf(string styleName)
		{
			int i;
			// Scans from the end, so if names repeat the last match wins; returns -1 when nothing
			// matches.
			for(i = InnerList.Count - 1; i >= 0 ; i--)
				if(((Style)InnerList[i]).Name == styleName)
					break;
			return i;
		}

		/// <summary>
		/// Returns the zero-based index of the specified style.
		/// </summary>
		/// <param name="style">Instance of Style class</param>
		/// <returns>The zero-based index of the style in the collection</returns>
		public int IndexOf(Style style)
		{
			return InnerList.IndexOf(style);
		}

		/// <summary>
		/// Removes the specified style from the collection.
		/// </summary>
		/// <param name="style">Instance of Style class</param>
		public void Remove(Style style)
		{
			int index = IndexOf(style);
			if(index >= 0)
				List.RemoveAt(index);
		}

		/// <summary>
		/// Removes the specified style from the collection.
		/// </summary>
		/// <param name="name">Name of the style</param>
		public void Remove(string name)
		{
			int nIndex = IndexOf(name);
			if(nIndex >= 0)
				List.RemoveAt(nIndex);
		}
		
		/// <summary>
		/// Adds the specified style to the collection.
		/// </summary>
		/// <param name="style">Instance of Style class</param>
		/// <returns>Index of newly added style in the collection.</returns>
		/// <exception cref="System.NullReferenceException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public int Add(Style style) 
		{
			if(style == null)
				throw new NullReferenceException();
			// Unnamed styles pass this check unless one with an empty name is already stored; they
			// are then given a generated name.
			if(Contains(style.Name))
				throw new System.ArgumentException("Duplicate style name: " + style.Name);

			if(style.Name == "")
				style.Name = CreateStyleName(style);

			return (List.Add(style));
		}

		/// <summary>
		/// Adds the specified style to the collection at the specified position.
		/// </summary>
		/// <param name="index">Zero-based index of new position in the collection.</param>
		/// <param name="style">Instance of Style class.</param>
		public void Insert(int index, Style style) 
		{
			// Insert skips the duplicate-name check and naming that Add performs.
			List.Insert(index, style);
		}
        
		/// <summary>
		/// Gets or sets the style by its index.
		/// </summary>
		public Style this[int index] 
		{
			get { return (Style)(List[index]); }
			// Writing through List runs OnSetComplete, which moves the Changed subscription to
			// the new style.
			set { List[index] = value;}
		}

		/// <summary>
		/// Gets or sets the style by its name.
		/// </summary>
		public Style this[string name]
		{
			get 
			{
				int nIndex = IndexOf(name);
				if(nIndex >= 0)
					return (Style)InnerList[nIndex];
				return null;
			}
		}
		protected override void OnClear()
		{
			// Unsubscribes before the list is emptied; Clear raises no per-item remove hooks.
			foreach(Style style in InnerList)
				style.Changed -= new EventHandler(OnStyleChanged);
			base.OnClear ();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			((Style)value).Changed += new EventHandler(OnStyleChanged);
		}
		
		protected override void OnRemove(int index, object value)
		{
			((Style)value).Changed -= new EventHandler(OnStyleChanged);
			base.OnRemove (index, value);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			((Style)oldValue).Changed -= new EventHandler(OnStyleChanged);
			base.OnSetComplete (index, oldValue, newValue);
			((Style)newValue).Changed += new EventHandler(OnStyleChanged);
		}

		private void OnStyleChanged(object sender, EventArgs e)
		{
			// Parent is null after Dispose, so late change events are ignored.
			if(Parent != null)
				Parent.UpdateLayout();
		}
	}
}
