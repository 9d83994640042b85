using System.Windows.Controls;

namespace System.Windows
{
	public static class USizeExtension
	{
		/// <summary>
		/// The size along the orientation: for Vertical, Width is the size's height.
		/// </summary>
		public static USize	ToUSize(this Size size, Orientation orientation)
		{
			return	new	USize(size,	orientation);
		}
	}

	/// <summary>
	/// Holds a size in orientation-relative terms: Width runs along the orientation axis. For
	/// Vertical, Size(10,40) is stored as Width 40, Height 10.
	/// </summary>
	public class USize
	{
		public static Size	ToSize(USize	size)
		{
			return	(Size)	size;
		}

		/// <summary>
		/// Undoes the constructor's swap. The Vertical example above converts back to Size(10,40).
		/// </summary>
		public static implicit	operator	Size(USize	s)
		{
			if	(s.Orientation == Orientation.Vertical)
				return	new	Size(s.Height,	s.Width);

			return	new	Size(s.Width,	s.Height);
		}

		Orientation	_orientation;
		
		public	USize(double width, double height,  Orientation	orientation)
			: this(new Size(width,	height),		orientation){}

		/// <summary>
		/// Copies the fields without swapping, since they are already in the relative frame.
		/// </summary>
		public	USize(USize	usize)
		{
			_orientation	=	usize._orientation;
			Width				=	usize.Width;
			Height				=	usize.Height;
		}

		public	USize (Size size,  Orientation	orientation)
		{
			_orientation = orientation;
			
			if	(orientation == Orientation.Horizontal)
			{
				Width				=	size.Width;
				Height			=	size.Height;
			}
			else
			{
				Width				=	size.Height;
				Height			=	size.Width;
			}
		}

		public Orientation	Orientation
		{
			get	{	return	_orientation;	}
		}

		public double Width{get;set;}
		public double Height{get;set;}

		/// <summary>
		/// Only an exact zero counts as empty. Negative sides do not.
		/// </summary>
		public bool	IsEmpty{get	{	return	Width == 0 ||	Height == 0;}}
	}
	
	/// <summary>
	/// X and Y live in the same relative frame as Width and Height. Converting to Rect swaps all
	/// four back for Vertical.
	/// </summary>
	public class URect : USize
    {
    	double _x;
    	double _y;

		public static Rect		ToRect(URect	rect)
		{
			return	(Rect)	rect;
		}

		public static implicit	operator	Rect(URect	rect)
		{
			if	(rect.Orientation	==	Orientation.Vertical)
				return	new	Rect(rect.Y, rect.X, rect.Height, rect.Width);

			return	new	Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}

		public bool	DynamicSize	{get;	set;}

		public double	X
		{
			get
			{
				return	_x;
			}
			set 
			{
				// While DynamicSize is false, assignments to X are ignored. When true, the far
				// edge stays put: X 10, Width 50 (Right 60); setting X to 20 gives Width 40, Right
				// still 60.
				if	(DynamicSize)
				{
					Width	+=	_x -	value;
					_x			 =	value;
				}
			}
		}

		public	double	Y
		{
			get
			{
				return	_y;
			}
			set
			{
				// Same fixed-far-edge rule as X, applied to Height.
				if	(DynamicSize)
				{
					Height+=	_y -	value;
					_y		=	value;
				}
			}
		}
		
		public double Right
		{
			get{	return	X	+	Width;	}
		}

		public	double Bottom
		{
			get	{	return	Y	+	Height;	}
		}

		public double Top
		{
			get	{	return	Y;	}
		}

		public double Left{get	{	return	X;	}}

		public	USize	USize
		{
			get
			{
				return	new	USize(this);
			}
		}

		public	Size	Size
		{
			get
			{
				// The cast through USize runs the Vertical swap, so the result is in absolute
				// terms.
				return	(Size)	(USize)	this;
			}
		}

		public URect(Rect	rect, Orientation 	orientation)
			: base(rect.Size,	orientation)
		{
			if	(orientation == Orientation.Horizontal)
			{
				_x	=	rect.X;
				_y	=	rect.Y;
			}
			else
			{
				_x	=	rect.Y;
				_y	=	rect.X;
			}
		}

		public URect(double 	x, double 	y, Size size, Orientation 	orientation)
			: base(size, orientation)
		{
			if	(orientation == Orientation.Horizontal)
			{
				_x	=	x;
				_y	=	y;
			}
			else
			{
				_x	=	y;
				_y	=	x;
			}
		}

		public URect(double 	x, double 	y, double width, double height, Orientation 	orientation)
			: base(width, height, orientation)
		{
			if	(orientation == Orientation.Horizontal)
			{
				_x	=	x;
				_y	=	y;
			}
			else
			{
				_y	=	x;
				_x	=	y;
			}
		}

		/// <summary>
		/// Returned in absolute coordinates, swapped back for Vertical.
		/// </summary>
		public Point	Point
		{
			get
			{
				if	(Orientation	==	Orientation.Vertical)
					return	new	Point(Y,	X);

				return	new	Point(X,	Y);
			}
		}
    }
}
