using	System;
using	System.Drawing.Drawing2D;
using	System.Linq;
using	System.Windows.Forms;
using	Microsoft.Win32;
using	Microsoft.Win32.WinAPI;

namespace	System.Drawing
{
	/// <summary>
	/// An overlaping Form on the desktop and used for Drawing and painting on the desktop
	/// </summary>
	public	class	DesktopDrawing	:	IDisposable
	{
		public	bool	SurfaceReady
		{
			get	{	return	!	(_surface	==	null);	}
		}

		ForegroundResponseEnabledDesktopDrawingSurface	_surface;
		
		bool	_foregroundResponseEnabled	=	false;

		/// <summary>
		/// Gets the drawing surface where you should call drawing functions on to.
		/// </summary>
		public	Form	Surface
		{
			get	{	return	_surface;	}
		}

		/// <summary>
		/// Gets direct access to the drawing surface graphics object
		/// </summary>
		public	Graphics	Graphics
		{
			get	{	return	_surface.Graphics;	}
		}
		
		/// <summary>
		/// Initializes the drawing surface so it could be surfaced on the desktop.
		/// </summary>
		/// <remarks> 
		///		You could open a new thread here.
		/// </remarks>
		/// <param name="foregroundResponseEnabled">
		///		Whether the drawing surface should respond to desktop events when
		///		it is not painted
		/// </param>
		/// <example>
		///		<code>
		///		// create the drawing surface.
		///		desktopDraw.InitializeDrawingSurface(true); 
		///		</code>
		/// </example>
		public	void	InitializeDrawingSurface(bool foregroundResponseEnabled)
		{
			// DesktopDrawingSurface derives from the other class, so both fit in _surface. It only
			// adds WS_EX_NOACTIVATE.
			if	( foregroundResponseEnabled)
				_surface	=	new	ForegroundResponseEnabledDesktopDrawingSurface();
			else
				_surface	=	new	DesktopDrawingSurface();

			_foregroundResponseEnabled = foregroundResponseEnabled;
		}

		/// <summary>
		///	By default. The drawing surface not enabled
		/// </summary>
		public	void	InitializeDrawingSurface()
		{
			_surface	=	new	DesktopDrawingSurface();
			
			_foregroundResponseEnabled	=	false;
		}

		public	void	CloseDrawingSurface()
		{
			if	(_surface	!=	null)
			{
				_surface.Close();
				_surface.Dispose();
				_surface	=	null;
			}
		}

		public	void	HideDrawingSurface()
		{
			// In CompatibleMode the form stays hidden and drawing goes to screen device contexts,
			// so only the flag changes.
			if	(_surface	!=	null	&&	Mode	==	DesktopDrawingRenderMode.NativeMode)
				_surface.Hide();

			_visible	=	false;
		}

		public	void	ResumeDrawingSurface()
		{
			if	(_surface	!=	null	&&	Mode	==	DesktopDrawingRenderMode.NativeMode)
			{
				_surface.Show();
				_surface.BringToFront();
				_surface.TopMost	=	true;
			}

			_visible	=	true;
		}

		bool	_visible;

		public	bool	Visible
		{
			get
			{
				// In CompatibleMode the form is hidden, so the flag carries the state.
				return	_surface	!=	null	&&	(_visible	||	_surface.Visible);
			}
		}

		/// <summary>
		/// Gets the current drawing mode.
		/// <para>Some Systems do not support drawing on their entire desktop, these are called
		/// compatible systems</para>
		/// </summary>
		public	DesktopDrawingRenderMode	Mode
		{
			get
			{
				if	(_surface	!=	null)
					return	_surface.Mode;

				// Throws until a surface is created, which is why the drawing methods test
				// _surface before reading Mode.
				throw	new	InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Draws a series of lines on the desktop from a specific Point to another specific Point
		/// </summary>
		/// <param name="pen">
		///		The pen to use for drawing operation.
		/// </param>
		public void	DrawLines(Pen pen, PointF[] points)
		{
			if	(_surface	==	null)
				return;


			if	(Mode	==	DesktopDrawingRenderMode.NativeMode)
			{
				// Lines drawn on a hidden form would not appear, so the surface is shown and made
				// topmost first.
				if	(!_surface.Visible)
					ResumeDrawingSurface();

				_surface.Graphics.DrawLines(pen, points);
			}
			else
			{
				// The same points go to every monitor's device context, each shifted to its screen.
				foreach	(var	surface	in	_surface.CompatibilitySurfaces)
					surface.
						SurfaceGraphics
						.DrawLines(pen, points);
			}
		}

		/// <summary>
		/// Draws a line on the desktop from a specific Point to another specific Point
		/// </summary>
		/// <param name="pen">
		///		The pen to use for drawing operation.
		/// </param>
		public void DrawLine(Pen pen, PointF p1, PointF p2)
		{
			if	(_surface	==	null)
				return;

            	if	(Mode	== DesktopDrawingRenderMode.NativeMode)
				{
					if	(!_surface.Visible)
					{
						_surface.Show();
						_surface.BringToFront();
						_surface.TopMost = true;
				}
				
				_surface.Graphics.DrawLine(pen, p1, p2);
			}
			else
			{
				foreach	(var	surface	in	_surface.CompatibilitySurfaces)
					surface.
						SurfaceGraphics
						.DrawLine(pen, p1, p2);
			}
		}

		internal	void	Clear()
		{
			if	(_surface	==	null)
				return;

			if	(Mode	== DesktopDrawingRenderMode.NativeMode)
			{
				// Filling with the transparency key makes the drawn pixels see-through again.
				if	(_surface.Graphics	!=	null)
					_surface.Graphics.Clear(_surface.TransparencyKey);
			}
			else
			{

				// A null window and null rectangle ask Windows to redraw all windows, which paints
				// over lines drawn straight onto the screen DCs.
				WindowAPI.InvalidateRect(IntPtr.Zero, IntPtr.Zero, true);
			}
		}

		/// <summary>
		/// Explicit implementation: callers must use a using block or a cast to reach it.
		/// </summary>
		void	IDisposable.Dispose()
		{
			CloseDrawingSurface();
		}
	}

	#region Helper Classes

	/// <summary>
	/// A helper Form that is actually responsible for drawing on Drawing surface
	/// </summary>
	class	ForegroundResponseEnabledDesktopDrawingSurface	:	Form
	{
		internal	Graphics				Graphics;
		#region Most Important

		internal	DesktopDrawingRenderMode	Mode;

		internal	_compatibleDesktopDrawingSurface[]		CompatibilitySurfaces;
		#endregion

		Color	_defaultTransparentColor	=	Color.Fuchsia;

		internal	Size	_screenOffSet		=	new	Size();

		internal	ForegroundResponseEnabledDesktopDrawingSurface()
		{
			_initialize();

			// Re-running setup after display or preference changes rebuilds the graphics for the
			// current screens and composition state.
			SystemEvents.DisplaySettingsChanged += _settingsChanged;
			SystemEvents.UserPreferenceChanged	+= _settingsChanged;
		}

		void	_settingsChanged(object o, EventArgs e)	{	_initialize();	}

		// The static events would keep a closed surface alive and set it up again.
		protected override void Dispose(bool disposing)
		{
			SystemEvents.DisplaySettingsChanged -= _settingsChanged;
			SystemEvents.UserPreferenceChanged	-= _settingsChanged;
			_releaseCompatibilitySurfaces();
			base.Dispose(disposing);
		}

		void	_releaseCompatibilitySurfaces()
		{
			if	(CompatibilitySurfaces	!=	null)
				foreach	(var	s	in	CompatibilitySurfaces)
					s.Dispose();
			CompatibilitySurfaces	=	null;
		}

		void	_initialize()
		{
			this.MakeSurface(true);

			// With composition, Fuchsia as the key leaves undrawn areas transparent. Without it,
			// the form is hidden and drawing switches to per-screen DCs.
			if	(WindowAPI.IsCompositionEnabled)
			{
				BackColor		=	_defaultTransparentColor;
				TransparencyKey	=	_defaultTransparentColor;
				// Lines drawn on the surface appear at 40% opacity.
				Opacity			=	0.40;
			}
			else
			{
				TopMost	=	false;
				Hide();
				Mode	=	DesktopDrawingRenderMode.CompatibleMode;
			}

			
			_initializeGraphics();
		}

		void	_initializeGraphics()
		{
			if	(Mode	== DesktopDrawingRenderMode.NativeMode)
			{
				// Tied to the current window handle. Each call to _initialize replaces it.
				Graphics	= this.CreateGraphics();
				Graphics.Clear(_defaultTransparentColor);
			}
			else
			{
				// One DC per screen, created from its device name. Each DC starts at its screen's
				// corner, so its graphics are shifted to take desktop coordinates.
				_releaseCompatibilitySurfaces();
				var	screens	=	Screen.AllScreens;
				CompatibilitySurfaces	= 

					(from	s	in	screens
					let	_dc = WindowAPI.CreateDC(null, s.DeviceName, null, IntPtr.Zero)
					select	new	_compatibleDesktopDrawingSurface
					{
						DC = _dc,
						SurfaceGraphics = Graphics.FromHdc(_dc)
					}).ToArray();
				for	(int i = 0; i < CompatibilitySurfaces.Length; i++)
					CompatibilitySurfaces[i].SurfaceGraphics.TranslateTransform(-screens[i].Bounds.X, -screens[i].Bounds.Y);
			}
		}
	}

	class	_compatibleDesktopDrawingSurface	:	IDisposable
	{
		public Graphics			SurfaceGraphics;

		public	IntPtr	DC;

		public	void Dispose()
		{
			if	(SurfaceGraphics != null)
				SurfaceGraphics.Dispose();
			WindowAPI.DeleteDC(DC);
		}
	}

	/// <summary>
	/// A simplified version of the above class.
	/// <para>
	/// The above is simplified to save CPU&amp;Memory resources
	/// since some features are disabled in this one.
	/// </para>
	/// <para>
	///		The features disabled are:
	///		<list type="bullet">
	///			<item><description> 
	///				This form does not response to events for more efficient desktop experience.
	///				</description>
	///			</item>
	///		</list>
	/// </para>
	/// </summary>
	class	DesktopDrawingSurface	:	ForegroundResponseEnabledDesktopDrawingSurface
	{
		/// <summary>
		/// WS_EX_NOACTIVATE keeps the surface from taking activation when shown or clicked, so
		/// focus stays with the window underneath.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams	createParams	=	base.CreateParams;
				// WS_EX_NOACTIVATE
				createParams.ExStyle |= 0x08000000;
				return createParams;
			}
		}
	}
		
	#endregion
}
