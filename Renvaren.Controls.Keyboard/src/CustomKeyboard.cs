/*
 * Hosts an on-screen keyboard built from a list of layouts; the layout at the active index is
 * drawn and hit-tested. A press asks that layout for the key under the pointer and raises
 * KeyboardKeyDown or KeyboardKeyUp. Unless a handler sets Handled, the key then goes out as window
 * messages or SendMyKeys calls to the window that had focus when the press began. Painting goes
 * through an offscreen bitmap, and keys touched since the last paint are tracked so that only
 * their rectangles are erased. Layouts load from XML, and the VGA offset, scale factor, image
 * stretching and debug mode are static fields shared by every instance.
 */
namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
    using System.Xml;

	/// <summary>
	/// Represents an user control that implements keyboard.
	/// </summary>
    [ToolboxItem(false)]
	public class CustomKeyboard : UserControl, IParentControl
	{
		/// <summary>
		/// Standard Win32 keyboard message IDs, used as the msg argument when keys are sent to the
		/// focused window.
		/// </summary>
		public const int WM_KEYDOWN  = 0x0100;
		public const int WM_KEYUP    = 0x0101;
		public const int WM_CHAR     = 0x0102;
		public const int WM_UNICHAR  = 0x0109;

        private System.ComponentModel.IContainer components;
        private DesignTimeCallback _designTimeCallback;
        /// <summary>
        /// Offscreen buffer sized to ClientSize in OnResize; gxOff draws into it and OnPaint copies
        /// it to the screen in one call.
        /// </summary>
        private Bitmap m_bmpOffscreen;
        private Graphics gxOff;
        /// <summary>
        /// Keys whose rectangles need repainting on the next paint. An empty list signals a full
        /// redraw, so any change that affects more than single keys clears the list before
        /// refreshing.
        /// </summary>
        private List<KeyDescriptor> _changedKeys;
        /// <summary>
        /// Index into m_Keyboard of the layout that is drawn and receives mouse input. Every use
        /// checks it against 0..Count-1, so an out-of-range value leaves the control with no keys
        /// drawn and none hit.
        /// </summary>
        private int m_activeLayout;

		#region CTOR-DTOR

        public CustomKeyboard()
        {
            InitializeComponent();
            _changedKeys = new List<KeyDescriptor>();
            m_activeLayout = 0;
            Width = 240;

            using (Graphics dc = CreateGraphics())
            {
                // The VGA offset is a static field of KeyDescriptor, so this sets it for every
                // keyboard: 2 at 192 DPI (twice the 96 DPI base), otherwise 1. ReadLayout later
                // multiplies layout sizes by it.
                KeyDescriptor.m_VgaOffset = dc.DpiX == 192 ? 2 : 1;
            }

            TabStop = false;
            // A tap must leave the focus on the control the keys are typed into.
            SetStyle(ControlStyles.Selectable, false);

            // Sizes the control to the active layout if the index is within the list, then
            // subscribes so that later layout changes repaint or resize the control.
            ResizeRequired();
            EnableKeyboardEventHandlers();
		}

		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (m_bmpOffscreen != null)
                {
                    m_bmpOffscreen.Dispose();
                    m_bmpOffscreen = null;
                }
                if (gxOff != null)
                {
                    gxOff.Dispose();
                    gxOff = null;
                }
                // Handlers are removed before the collection is disposed, so it keeps no delegates
                // pointing back at this control.
                if (m_Keyboard != null)
                {
                    DisableKeyboardEventHandlers();
                    m_Keyboard.Dispose();
                    m_Keyboard = null;
                }

                // The pen, brush and pixel bitmap are static caches; after disposal they are null,
                // and the Get methods build fresh ones on next use.
                if (_cachedPen != null)
                {
                    _cachedPen.Dispose();
                    _cachedPen = null;
                }
                if (_cachedBrush != null)
                {
                    _cachedBrush.Dispose();
                    _cachedBrush = null;
                }
                if (_fakePixel != null)
                {
                    _fakePixel.Dispose();
                    _fakePixel = null;
                }

				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CustomKeyboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "KeyboardControl";
            this.Size = new System.Drawing.Size(252, 119);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// One pen, one brush and one 1x1 bitmap are reused by all drawing. Each Get call recolors
        /// the shared object, so a caller must finish with one before the next Get call changes its
        /// color.
        /// </summary>
        internal static Pen _cachedPen;
        internal static Brush _cachedBrush;
        internal static Bitmap _fakePixel;

        internal static Pen GetPen(Color c)
        {
            if (_cachedPen == null)
            {
                _cachedPen = new Pen(c);
            }
            else
            {
                _cachedPen.Color = c;
            }
            return _cachedPen;
        }

        internal static Brush GetBrush(Color c)
        {
            // The cast in the else branch holds because _cachedBrush is only ever assigned a
            // SolidBrush here.
            if (_cachedBrush == null)
            {
                _cachedBrush = new SolidBrush(c);
            }
            else
            {
                ((SolidBrush)_cachedBrush).Color = c;
            }
            return _cachedBrush;
        }

        /// <summary>
        /// Draws one pixel by coloring a reusable 1x1 bitmap and drawing that bitmap at (x, y).
        /// </summary>
        internal static void DrawPixel(Graphics gr, Color c, int x, int y)
        {
            if (_fakePixel == null)
            {
                _fakePixel = new Bitmap(1,1);
            }
            _fakePixel.SetPixel(0, 0, c);
            gr.DrawImage(_fakePixel, x, y);
        }
        #region keyboard events
		public event Renvaren.Controls.Keyboard.KeyPressedEventHandler KeyboardKeyDown;
        public event Renvaren.Controls.Keyboard.KeyPressedEventHandler KeyboardKeyUp;
        
		/// <summary>
		/// A handler can set Handled on the args to stop Keyboard_KeyDown from sending the key
		/// itself.
		/// </summary>
		private void OnKeyboardKeyDown(KeyPressedEventArgs e)
		{
			if (KeyboardKeyDown != null)
			{
				KeyboardKeyDown(this, e);
			}
		}
        private void OnKeyboardKeyUp(KeyPressedEventArgs e)
        {
            if (KeyboardKeyUp != null)
            {
                KeyboardKeyUp(this, e);
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets a value that indicates if icons for Copy, Paste, Cut and Backspace are stretched to whole key image.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool StretchImage
        {
            get
            {
                // StretchImage is a static flag on Layout, so it applies to every keyboard; a
                // change only invalidates this one.
                return Renvaren.Controls.Keyboard.Layout.m_StretchImage;
            }
            set
            {
                if (Renvaren.Controls.Keyboard.Layout.m_StretchImage != value)
                {
                    Renvaren.Controls.Keyboard.Layout.m_StretchImage = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Determines whether StretchImage should be serialized.
        /// </summary>
        /// <returns>True / false</returns>
        protected virtual bool ShouldSerializeStretchImage()
        {
            // Returns the value itself, so the property is serialized only when true, matching
            // DefaultValue(false).
            return Renvaren.Controls.Keyboard.Layout.m_StretchImage;
        }

        /// <summary>
        /// Gets or sets a value that indicates if the device is VGA device.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool IsVgaDevice
        {
            // Reports the shared offset rather than the real DPI; setting it neither repaints nor
            // resizes this control.
            get { return KeyDescriptor.m_VgaOffset != 1; }
            set
            {
                KeyDescriptor.m_VgaOffset = value ? 2 : 1;
            }
        }

        /// <summary>
        /// Determines whether IsVgaDevice should be serialized.
        /// </summary>
        /// <returns>True / false</returns>
        protected virtual bool ShouldSerializeIsVgaDevice()
        {
            if (KeyDescriptor.m_VgaOffset == 1)
            {
                return false;
            }
            return true;
        }

        private bool m_AutoCorrectForVgaDevice = true;
        /// <summary>
        /// Gets or sets a value that indicates if the keyboard should auto correct for VGA devices.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behaviour")]
        public bool AutoCorrectForVgaDevice
        {
            get
            {
                return m_AutoCorrectForVgaDevice;
            }
            set
            {
                m_AutoCorrectForVgaDevice = value;
                // True re-reads the DPI as the constructor does. False forces offset 1 and scale
                // factor 1x1, and ScaleControl then stops storing factors.
                if (m_AutoCorrectForVgaDevice)
                {
                    using (Graphics dc = this.CreateGraphics())
                    {
                        KeyDescriptor.m_VgaOffset = dc.DpiX == 192 ? 2 : 1;
                    }
                }
                else
                {
                    KeyDescriptor.m_VgaOffset = 1;
                    KeyDescriptor.m_ScaleFactor = new SizeF(1,1);
                }
            }
        }

        /// <summary>
        /// Determines whether AutoCorrectForVgaDevice should be serialized.
        /// </summary>
        /// <returns>True / false</returns>
        protected virtual bool ShouldSerializeAutoCorrectForVgaDevice()
        {
            // Serialized only when false, the opposite of its DefaultValue(true).
            return !m_AutoCorrectForVgaDevice;
        }

        private Keyboard m_Keyboard = new Keyboard();
        /// <summary>
        /// Gets a Keyboard object that represents available layouts.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        public Keyboard KeyboardLayouts
        {
            get
            {
                return m_Keyboard;
            }
            set
            {
                // The setter only swaps the reference: event handlers and m_Parent were attached
                // to the collection present in the constructor, and the control is not resized
                // here.
                m_Keyboard = value;
            }
        }

        /// <summary>
        /// Determines whether Keyboard should be serialized.
        /// </summary>
        /// <returns>True / false</returns>
        protected virtual bool ShouldSerializeKeyboardLayouts()
        {
            // Skips serialization when there is no collection or when it holds no layouts.
            if (m_Keyboard == null || m_Keyboard.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Gets or sets a value that indicates if debug rectangles are drawn around keys.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DebugMode
        {
            get
            {
                return Renvaren.Controls.Keyboard.Layout.DebugMode;
            }
            set
            {
                // DebugMode is a static flag on Layout, so every keyboard shares it.
                Renvaren.Controls.Keyboard.Layout.DebugMode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets an index of active layout.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ActiveLayoutIndex
        {
            get
            {
                return m_activeLayout;
            }
            set
            {
                // A change of index clears the changed-key list so the next paint redraws
                // everything, then sizes the control to the new layout. The value is not
                // range-checked here; an out-of-range index just leaves nothing drawn.
                if (m_activeLayout != value)
                {
                    _changedKeys.Clear();
                    m_activeLayout = value;
                    ResizeRequired();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Hides Control.Size so that a size set here is also written into the active layout,
        /// keeping the two in step. Code that sets Width, Height or Size through a Control
        /// reference reaches base.Size and skips this copy, as ResizeRequired does. Width and
        /// Height are compared first so unchanged values are not written back.
        /// </summary>
        [Category("Appearance")]
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
                if (m_Keyboard != null && m_Keyboard.Count > 0 && m_activeLayout >= 0 && m_activeLayout < m_Keyboard.Count)
                {
                    if (m_Keyboard[m_activeLayout].Width != value.Width)
                        m_Keyboard[m_activeLayout].Width = value.Width;

                    if (m_Keyboard[m_activeLayout].Height != value.Height)
                        m_Keyboard[m_activeLayout].Height = value.Height;

                }
            }
        }
        #endregion

        /// <summary>
        /// Clearing the list before Refresh makes OnPaint clear and redraw the whole keyboard
        /// instead of only the last touched keys.
        /// </summary>
        public void ForceRefresh()
        {
            _changedKeys.Clear();
            this.Refresh();
        }

        #region keyboard event handler
        
		private void EnableKeyboardEventHandlers()
		{
			if (m_Keyboard == null)
			{
				return;
			}

			// m_Parent gives the collection a back reference to this control; the three events let
			// layout changes trigger a full repaint or a resize.
			m_Keyboard.m_Parent = this;
			m_Keyboard.RefreshRequired += new EventHandler(Keyboard_RefreshRequired);
			m_Keyboard.ResizeRequired += new EventHandler(Keyboard_ResizeRequired);
			m_Keyboard.RefreshKeyRequired += new RefreshKeyRequiredEventHandler(Keyboard_RefreshKeyRequired);
		}

		private void DisableKeyboardEventHandlers()
		{
			if (m_Keyboard == null)
			{
				return;
			}

			// Removal works with new delegate instances because delegates compare equal when their
			// target and method match.
			m_Keyboard.RefreshRequired -= new EventHandler(Keyboard_RefreshRequired);
			m_Keyboard.ResizeRequired -= new EventHandler(Keyboard_ResizeRequired);
			m_Keyboard.RefreshKeyRequired -= new RefreshKeyRequiredEventHandler(Keyboard_RefreshKeyRequired);
		}

		private void Keyboard_RefreshRequired(object sender, EventArgs e)
		{
			_changedKeys.Clear();
			this.Refresh();
		}

		/// <summary>
		/// Handled the same way as RefreshRequired: the changed-key list is cleared and the whole
		/// control is repainted.
		/// </summary>
		private void Keyboard_RefreshKeyRequired(object sender, KeyDescriptorEventArgs e)
		{
			_changedKeys.Clear();
			this.Refresh();
		}

		private void Keyboard_ResizeRequired(object sender, EventArgs e)
		{
			ResizeRequired();
		}
        #endregion

		/// <summary>
		/// Copies the active layout's Width and Height onto the control inside
		/// SuspendLayout/ResumeLayout, so the two assignments are laid out once. An out-of-range
		/// index leaves the size unchanged.
		/// </summary>
		private void ResizeRequired()
		{
			if (ActiveLayoutIndex < m_Keyboard.Count && ActiveLayoutIndex >= 0)
			{
				Layout aLayout = m_Keyboard[ActiveLayoutIndex];
				
				this.SuspendLayout();

				//set size and width
                Width = aLayout.Width;
                Height = aLayout.Height;
				this.ResumeLayout();
			}
		}

		/// <summary>
		/// Hides a sip keyboard.
		/// </summary>
		public void HideSipKeyboard(Form aParent)
		{
			// Each call builds a new SipController for the given form, whose setter shows or hides
			// the input-panel button on that form.
			SipController sip = new SipController(aParent);
			sip.SipEnabled = false;
		}

		/// <summary>
		/// Shows a sip keyboard.
		/// </summary>
		public void ShowSipKeyboard(Form aParent)
		{
			SipController sip = new SipController(aParent);
			sip.SipEnabled = true;
		}

		private void Keyboard_KeyDown(KeyDescriptor aKey)
		{
			if (aKey == null)
			{
				return;
			}
			// Wraps the key in event args so that the event handlers and the sending code share
			// one Handled flag.
			KeyPressedEventArgs kpea = new KeyPressedEventArgs(aKey);

			Keyboard_KeyDown(kpea);
		}

		private void Keyboard_KeyDown(KeyPressedEventArgs e)
		{
			OnKeyboardKeyDown(e);

			if (e.Handled)
			{
				return;
			}

			// String keys carry their characters in Value and send them one by one; other keys
			// send their Keys code.
			if (e.Key.KeyValueSource == KeyValueSourceType.String)
			{
                uint[] wlist = e.Key.Value;
                for (int i = 0; i < wlist.Length; i++)
                     SendKeyDownToParent(wlist[i]);
			}
			else
			{
				SendKeyDownToParent(e.Key.Keys);
			}
		}

		private void Keyboard_KeyUp(KeyDescriptor aKey)
		{
			if (aKey == null)
			{
				return;
			}
			KeyPressedEventArgs kpea = new KeyPressedEventArgs(aKey);

			Keyboard_KeyUp(kpea);
		}

		private void Keyboard_KeyUp(KeyPressedEventArgs e)
		{
			OnKeyboardKeyUp(e);

			if (e.Handled)
			{
				return;
			}

			if (e.Key.KeyValueSource == KeyValueSourceType.String)
			{
                // Key text wrapped in braces is handed to SendMyKeys.Send whole; any other string
                // key sends each entry of Value as a character.
                if (e.Key.KeyText.StartsWith("{") && e.Key.KeyText.EndsWith("}"))
                {
                    SendMyKeys.Send(e.Key.KeyText);
                }
                else
                {
                    uint[] wlist = e.Key.Value;
                    for (int i = 0; i < wlist.Length; i++)
                        SendKeyUpToParent(wlist[i]);
                }
			}
			else
			{
                SendKeyUpToParent(e.Key.Keys);
			}
		}

		#region paint event
		protected override void OnResize(EventArgs e)
		{
            // A zero-size client area is skipped because a Bitmap cannot have a zero dimension,
            // and the old buffer and its Graphics are kept in that case. Otherwise both are
            // replaced by ones that match the new client size.
            if (ClientSize.Width == 0 || ClientSize.Height == 0)
            {
                base.OnResize(e);
                return;
            }

            if (m_bmpOffscreen != null)
            {
                m_bmpOffscreen.Dispose();
                m_bmpOffscreen = null;                

                // gxOff draws into m_bmpOffscreen, so it is disposed together with the bitmap it
                // belongs to.
                gxOff.Dispose();
                gxOff = null;
            }

			m_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
            gxOff = Graphics.FromImage(m_bmpOffscreen);

			base.OnResize(e);
		}

        /// <summary>
        /// OnPaint covers the whole client area with the offscreen bitmap, so erasing the
        /// background first would only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //do nothing, we have own implementation
        }


		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Draws into the offscreen buffer first. Clearing the list after drawing means the
			// next paint repaints only the keys touched from now on.
			DrawKeyboard(gxOff, ClientRectangle, _changedKeys);
			_changedKeys.Clear();
			e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
			base.OnPaint(e);
		}

		/// <summary>
		/// With an empty list the whole buffer is cleared to BackColor; otherwise only each changed
		/// key's Bounds is filled, and the same list goes to Layout.Draw. For example, after one
		/// tap the list holds one key, and only its rectangle is erased.
		/// </summary>
		private void DrawKeyboard(Graphics gr, Rectangle aRect, List<KeyDescriptor> changedKeys)
		{
			if (m_Keyboard != null)
			{
                if (changedKeys.Count == 0)
                {
                    gr.Clear(BackColor);
                }
                else
                {
                    Brush b = GetBrush(BackColor);
                    for(int i = 0, c = changedKeys.Count; i < c; i++)
                        gr.FillRectangle(b, changedKeys[i].Bounds);
                }

				//draw current keyboard
				if (m_activeLayout >= 0 && m_activeLayout < m_Keyboard.Count)
				{
					Layout aLayout=m_Keyboard[m_activeLayout];
					if (aLayout != null)
					{
						aLayout.Draw(gr, aRect, changedKeys);
						return;
					}
				}
			}
			else
			{
				gr.Clear(BackColor);
			}
		}
        #endregion

		#region mouse events
		/// <summary>
		/// Window handle that held focus when the last press began; the messages sent through
		/// SendMessage for that press go to it.
		/// </summary>
		private IntPtr m_HandlerFocusedControl;
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Captured before the key is handled, so the messages still go to this window if a
			// KeyboardKeyDown handler moves focus.
			m_HandlerFocusedControl = GetFocus();

			KeyDescriptor aKey = null;
			if (m_activeLayout >= 0 && m_activeLayout < m_Keyboard.Count)
			{
				Layout aLayout=m_Keyboard[m_activeLayout];
				if (aLayout != null)
				{
					aKey = aLayout.OnMouseDown(e);
				}
			}
			if (aKey != null)
			{
                // A key is listed at most once, so a press and a release before one paint erase
                // its rectangle a single time.
                if (!_changedKeys.Contains(aKey))
                {
                    _changedKeys.Add(aKey);
                }
				Keyboard_KeyDown(aKey);
				// Only the key's rectangle is invalidated; OnPaint redraws it from _changedKeys.
				Invalidate(aKey.Bounds);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			KeyDescriptor aKey=null;
			if (m_activeLayout>=0 && m_activeLayout<m_Keyboard.Count)
			{
				Layout aLayout=m_Keyboard[m_activeLayout];
				if (aLayout!=null)
				{
					aKey=aLayout.OnMouseUp(e);
				}
			}
			if (aKey != null)
			{
                if (!_changedKeys.Contains(aKey))
                {
                    _changedKeys.Add(aKey);
                }
				// The key-up path runs only while the key is marked Pressed, and the flag is
				// cleared here either way.
				if (aKey.Pressed)
				{
					Keyboard_KeyUp(aKey);
				}
				aKey.Pressed = false;
			    Invalidate(aKey.Bounds);
			}
			base.OnMouseUp(e);
		}
		#endregion

		#region keypress region

		private void SendKeyDownToParent(uint aLetter)
		{
		}

		/// <summary>
		/// KeyEventArgs.KeyValue drops the modifier bits, so only the key code is sent as
		/// WM_KEYDOWN to the handle captured at mouse-down.
		/// </summary>
		private void SendKeyDownToParent(Keys aKeyCode)
		{
			GetFocus();

			KeyEventArgs kea= new KeyEventArgs(aKeyCode);
			uint aKey=(uint) kea.KeyValue;
			SendMessage(m_HandlerFocusedControl, WM_KEYDOWN, aKey, 0);
		}

        /// <summary>
        /// Each message and focus call has a coredll.dll import for Windows CE and a user32.dll
        /// import for desktop Windows; SendMessage and GetFocus below pick one at run time.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageCE(IntPtr hwnd, uint msg, uint wParam, uint lParam);

        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageCE2(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageWin(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageWin2(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("coredll.dll", EntryPoint = "GetFocus")]
        private static extern IntPtr GetFocusCE();

        [DllImport("user32.dll", EntryPoint = "GetFocus")]
        private static extern IntPtr GetFocusWin();

        /// <summary>
        /// On Windows CE the character goes through SendMyKeys.SendCharUint. Elsewhere, WM_CHAR and
        /// then WM_KEYUP are sent with the same value to the handle captured at mouse-down.
        /// </summary>
        private void SendKeyUpToParent(uint aLetter)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                SendMyKeys.SendCharUint(aLetter);
            }
            else
            {
                GetFocus();
                SendMessage(m_HandlerFocusedControl, WM_CHAR, aLetter, 0);
                SendMessage(m_HandlerFocusedControl, WM_KEYUP, aLetter, 0);
            }
        }

		/// <summary>
		/// Returns false when the value matches any entry of FunctionKeys.m_FunctionKeys, so those
		/// keys get no WM_CHAR; every other value returns true.
		/// </summary>
		private bool KeyPressFilter(uint aLetter)
		{
			for (int i=0; i<FunctionKeys.m_FunctionKeys.Length; i++)
			{
				if((uint)FunctionKeys.m_FunctionKeys[i] == aLetter)
				{
					return false;
				}
			}
			return true;
		}

		private void SendKeyUpToParent(Keys aKeyCode)
		{
			GetFocus();

			KeyEventArgs kea = new KeyEventArgs(aKeyCode);

			// KeyValue holds only the key-code bits, so aKey is 65 for both Keys.A and Keys.A |
			// Keys.Shift.
			uint aKey=(uint) kea.KeyValue;
			uint aChar = aKey;
			
			char aLowerCase=(char) kea.KeyValue;
			// Letters without Shift are lowered for WM_CHAR: Keys.A gives WM_CHAR 97 ('a') and
			// WM_KEYUP 65, while Keys.A | Keys.Shift gives WM_CHAR 65 ('A'). Non-letters send the
			// key code itself as the character.
			if ((aLowerCase >= 'A' && aLowerCase <= 'Z') && ((aKeyCode & Keys.Shift) == 0))
			{
				aChar = aLowerCase.ToString().ToLower()[0];
			}

            // The filter is checked against the key code without modifier bits. WM_CHAR carries
            // the character, WM_KEYUP the key code, and WM_KEYUP is sent either way.
            if (KeyPressFilter((uint)(aKeyCode & Keys.KeyCode)))
			    SendMessage(m_HandlerFocusedControl, WM_CHAR, aChar, 0);
			SendMessage(m_HandlerFocusedControl, WM_KEYUP, aKey, 0);
		}

        internal static int SendMessage(IntPtr hwnd, uint msg, uint wParam, uint lParam)
        {
            // Chooses the CE or desktop import by Environment.OSVersion.Platform on every call and
            // returns the message result.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return SendMessageCE(hwnd, msg, wParam, lParam);
            }
            else
            {
                return SendMessageWin(hwnd, msg, wParam, lParam);
            }
        }

        internal static IntPtr GetFocus()
        {
            // Same platform switch as SendMessage; returns the window with keyboard focus in the
            // calling thread's queue.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return GetFocusCE();
            }
            else
            {
                return GetFocusWin();
            }
        }
		#endregion

		#region Load-Store CustomKeyboard to/from xml
		/// <summary>
		/// Loads a CustomKeyboard layout from XML file. The <see cref="DesignTimeCallback"/> is optional parameter, used when you call LoadXml method at design-time.
		/// </summary>
		public void LoadXml(string location, DesignTimeCallback dtc)
		{
			XmlTextReader reader=null;
            // The callback is held in a field only for this load, because ReadLayout and
            // ReadKeyDescriptor read it there. The finally block clears it so later loads without
            // a callback never call it.
            _designTimeCallback = dtc;
            try
            {
                reader = new XmlTextReader(location);
                // With no resolver, the reader fetches no external DTDs or entities, and skipping
                // whitespace keeps blank text nodes out of the switch statements.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                LoadXml(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                reader = null;
                _designTimeCallback = null;
            }
		}

		/// <summary>
		/// Loads a CustomKeyboard layout from XmlReader instance.
		/// </summary>
		public void LoadXml(XmlReader reader)
		{
            try
            {
                SuspendLayout();
                // Scans the whole document: each node named CustomKeyboard starts a read, and
                // ReadCustomKeyboard consumes nodes through the matching end tag. The finally
                // block runs even after an exception, so layout is resumed and a full repaint is
                // queued.
                while (reader.Read())
                {
                    switch (reader.Name)
                    {
                        case "CustomKeyboard":
                            ReadCustomKeyboard(reader);
                            break;
                    }
                }
            }
            finally
            {
                _changedKeys.Clear();
                ResumeLayout();
                Invalidate();
            }
        }
        /// <summary>
        /// Loads a CustomKeyboard layout from XML file.
        /// </summary>
        public void LoadXml(string location)
        {
            XmlTextReader reader = null;
            try
            {
                // Same steps as the overload with a callback, but _designTimeCallback is left
                // untouched, so it stays null here.
                reader = new XmlTextReader(location);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                LoadXml(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                reader = null;
            }
		}
		#region protected methods
        /// <summary>
        /// Set only while ReadCustomKeyboard runs; ReadLayout, ReadKeyDescriptor and ReadImage use
        /// it to apply properties by name.
        /// </summary>
        private CustKeybConversion m_Conversion;

		private void ReadCustomKeyboard(XmlReader reader)
		{
			// Built from the control's Site and the design-time callback, both of which are passed
			// on to the property conversion.
			m_Conversion = new CustKeybConversion(Site, _designTimeCallback);
            try
            {
                if (reader.HasAttributes)
                {

                    // Each attribute is applied as a property of this control by name; a failing
                    // one is ignored and the rest still apply. MoveToElement returns to the
                    // element so that IsEmptyElement below tests it.
                    while (reader.MoveToNextAttribute())
                    {
                        try
                        {
                            m_Conversion.SetProperty(this, reader.Name, reader.Value);
                        }
                        catch { }
                    }
                    reader.MoveToElement();  
                }

                // Existing layouts are dropped after the attributes are applied, so a load
                // replaces the list; an empty <CustomKeyboard/> leaves it empty.
                m_Keyboard.Clear();
                if (reader.IsEmptyElement)
                    return;
                // Layout elements become layouts, Property elements set Name to Value, any other
                // element name is set from its text, and the CustomKeyboard end tag ends the read.
                // Text nodes, whose names are empty, are skipped. Errors are swallowed per node so
                // one bad entry doesn't stop the load.
                while (reader.Read())
                {
                    try
                    {
                        switch (reader.Name)
                        {
                            case "":
                                break;
                            case "Layout":
                                m_Keyboard.Add(ReadLayout(reader));
                                break;
                            case "CustomKeyboard":
                                return;
                            case "Property":
                                m_Conversion.SetProperty(this, reader["Name"], reader["Value"]);
                                break;
                            default:
                                m_Conversion.SetProperty(this, reader.Name, reader.ReadString());
                                break;
                        }
                    }
                    catch { }
                }
                Update();
            }
            catch { }
            finally
            {
                m_Conversion = null;
            }
		}

		private void ReadImage(Layout aLayout, XmlReader reader)
		{
			try
			{
				if (reader.Name == "Image")
				{
                    // The Data attribute is decoded into a Bitmap and assigned to the layout
                    // property named by the Name attribute; any failure leaves the layout without
                    // that image.
                    Bitmap img = CustKeybConversion.ImageFromString(reader["Data"]);
					m_Conversion.SetProperty(aLayout, reader["Name"], img);
				}
			}
			catch (Exception)
			{
			}
		}

		private Layout ReadLayout(XmlReader reader)
		{
			Layout aLayout = null;
            try
            {
                string aLayoutName = reader["Name"];
                aLayout = new Layout();

                // The design-time callback sees the new layout before any property is set on it.
                if (_designTimeCallback != null)
                {
                    _designTimeCallback(aLayout, null);
                }

                aLayout.Name = aLayoutName;
                if (reader.IsEmptyElement)
                    return aLayout;

                // Reads until the next node named Layout, which is the end tag, because the caller
                // already consumed the start tag. Only then are Width and Height multiplied by the
                // VGA offset: 240x80 read at offset 2 becomes 480x160. An empty <Layout/> returns
                // before this scaling.
                while (reader.Read())
                {
                    try
                    {
                        switch (reader.Name)
                        {
                            case "Layout":
                                aLayout.Width *= KeyDescriptor.m_VgaOffset;
                                aLayout.Height *= KeyDescriptor.m_VgaOffset;
                                return aLayout;
                            case "KeyDescriptor":
                                aLayout.KeyDescriptors.Add(ReadKeyDescriptor(reader));
                                break;
                            case "Image":
                                ReadImage(aLayout, reader);
                                break;
                            case "Property":
                                m_Conversion.SetProperty(aLayout, reader["Name"], reader["Value"]);
                                break;
                        }
                    }
                    catch { }
                }
            }
            catch
            {
                // After an unexpected failure, skips ahead to the next Layout node so the caller
                // resumes past this element. The partly read layout is still returned, or a blank
                // one if creation itself failed.
                try
                {
                    if (reader.Name == "Layout" && reader.IsStartElement() && !reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.Name == "Layout")
                                break;
                        }
                    }
                }
                catch { }
            }
            return aLayout != null ? aLayout : new Layout();
		}

		private KeyDescriptor ReadKeyDescriptor(XmlReader reader)
		{
			KeyDescriptor aDescriptor = null;
            try
            {
                string aKeyDescriptorName = reader["Name"];
                aDescriptor = new KeyDescriptor();
                
                // The callback first runs on the bare descriptor, before its name or properties
                // are set.
                if (_designTimeCallback != null)
                {
                    _designTimeCallback(aDescriptor, null);
                }

                aDescriptor.Name = aKeyDescriptorName;
                if (reader.IsEmptyElement)
                    return aDescriptor;

                // Properties are applied until the KeyDescriptor end tag, where the callback runs
                // a second time with everything set; other nodes are ignored.
                while (reader.Read())
                {
                    try
                    {
                        switch (reader.Name)
                        {
                            case "KeyDescriptor":
                                if (_designTimeCallback != null)
                                {
                                    _designTimeCallback(aDescriptor, null);
                                }
                                return aDescriptor;
                            case "Property":
                                m_Conversion.SetProperty(aDescriptor, reader["Name"], reader["Value"]);
                                break;
                        }
                    }
                    catch { }
                }
            }
            catch
            {
                // Same recovery as in ReadLayout: skip to the next KeyDescriptor node, then return
                // the descriptor, or a blank one.
                try
                {
                    if (reader.Name == "KeyDescriptor" && reader.IsStartElement() && !reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.Name == "KeyDescriptor")
                                break;
                        }
                    }
                }
                catch { }
            }
            return aDescriptor != null ? aDescriptor : new KeyDescriptor();
		}

		#endregion protected methods

		#endregion Load-Store CustomKeyboard to/from xml

		#region scale and VGA support
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			// The framework's scale factor is stored in the static KeyDescriptor.m_ScaleFactor for
			// every keyboard, but only while auto-correction is on; the base call still scales the
			// control itself.
			if (m_AutoCorrectForVgaDevice)
			{
				KeyDescriptor.m_ScaleFactor = factor;
			}
			base.ScaleControl(factor, specified);
		}
		#endregion

		#region static methods
        /// <summary>
        /// Simulates pressing padlock key.
        /// </summary>
        public static void ShiftTurnOn()
        {
            // These static helpers forward to SendMyKeys and need no keyboard instance.
            SendMyKeys.ShiftTurnOn();
        }
        /// <summary>
        /// Simulates pressing padlock key.
        /// </summary>
        public static void ShiftTurnOff()
        {
            SendMyKeys.ShiftTurnOff();
        }
        /// <summary>
        /// Simulates pressing backspace.
        /// </summary>
        public static void SendBackspace()
        {
            SendMyKeys.SendBackspace();
        }
        /// <summary>
        /// Simulates pressing keys from given string.
        /// </summary>
        public static void SendKeys(string aText)
        {
            SendMyKeys.Send(aText);
        }

        /// <summary>
        /// Simulates pressing Ctrl + C - the OS core copy function.
        /// </summary>
        public static void SendControlC()
        {
            SendMyKeys.SendControlC();
        }

        /// <summary>
        /// Simulates pressing Ctrl + V - the OS core paste function.
        /// </summary>
        public static void SendControlV()
        {
            SendMyKeys.SendControlV();
        }

        /// <summary>
        /// Simulates pressing Ctrl + X - the OS core cut function.
        /// </summary>
        public static void SendControlX()
        {
            SendMyKeys.SendControlX();
        }
        #endregion

		/// <summary>
		/// Called with a newly created Layout or KeyDescriptor as the first argument and null as
		/// the second.
		/// </summary>
		public delegate void DesignTimeCallback(object o, object o2);

    }
}
