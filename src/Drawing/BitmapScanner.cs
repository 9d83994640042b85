/*
 * Walks the pixel memory of a bitmap locked with LockBits, keeping a raw byte pointer and an (X,
 * Y) pixel position in step. Load locks the bitmap and puts the pointer at Scan0. The move methods
 * and the X and Y setters shift the pointer by BytesPerPixel per column and by Stride per row.
 * Unload resets the position and unlocks the bitmap, and only one bitmap can be loaded at a time.
 */
using System.Drawing.Imaging;
using System_Extension_Library.System.Drawing;

namespace System.Drawing
{
	public class BitmapScanner
	{
		public BitmapScanner()
		{

		}

		/// <summary>
		/// Lock result that supplies Scan0, Stride, Width, Height and the pixel format; it is null
		/// when nothing is loaded, so the members that read it throw NullReferenceException then.
		/// </summary>
		private Imaging.BitmapData _data;
		private Bitmap _bitmap;

		/// <summary>
		/// _current points at the pixel under the cursor; _end is Stride * Height bytes past Scan0,
		/// one byte beyond the last row.
		/// </summary>
		unsafe private byte* _end,
			_current;

		private int _bytesPerPixel;

		private Point _position;

		unsafe public void Load(Bitmap bitmap, Rectangle rect, Imaging.ImageLockMode lockMode, Imaging.PixelFormat pixelFormat)
		{
			// Loading again without Unload throws, so at most one lock is held.
			if (_bitmap != null) { throw new InvalidOperationException(); }

			_data = bitmap.LockBits(
				rect,
				lockMode,
				pixelFormat);

			_bitmap = bitmap;
			_current = (byte*)_data.Scan0;
			_end = (byte*)_data.Scan0 + (_data.Stride * _data.Height);

			// Taken from the pixel format; a row may hold padding past its last pixel.
			_bytesPerPixel = Image.GetPixelFormatSize(pixelFormat) / 8;
		}
		public void Load(Bitmap bitmap, Imaging.ImageLockMode lockMode, Imaging.PixelFormat pixelFormat)
		{
			this.Load(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), lockMode, pixelFormat);
		}
		public void Unload()
		{
			if (_bitmap == null) { throw new InvalidOperationException(); }

			// Reset runs first because it reads _data.Scan0, which is gone once _data is cleared.
			this.Reset();
			_bitmap.UnlockBits(_data);
			_data = null;
			_bitmap = null;
		}

		unsafe public byte* StartPointer { get { return (byte*)_data.Scan0; } }

		unsafe public byte* EndPointer { get { return _end; } }

		unsafe public byte* Pointer { get { return _current; } }

		unsafe public bool IsPositionConsitentWithPointer 
		{
			get
			{
				byte* start = this.StartPointer;
				// Example: with 4 bytes per pixel and Width 10, a pointer 48 bytes past the start
				// gives count 12, so x 2 and y 1; an offset that is not a multiple of 4 returns
				// false.
				int delta = (int)_current - (int)start;
				if (delta % this.BytesPerPixel == 0)
				{
					int count = delta / this.BytesPerPixel;
					int x = count % Width, y = count / Width;
					return x == _position.X && y == _position.Y;
				}
				else { return false; }
			} 
		}

		unsafe public int X
		{
			get { return _position.X; }
			set
			{
				// The range is 0 to Width inclusive, and the pointer moves BytesPerPixel bytes per
				// column changed, so X 2 to 5 at 3 bytes per pixel adds 9.
				if (value < 0 || value > this.Width) { throw new InvalidOperationException(System_Drawing.BitmapScanner_HorizontalPositionOutOfRange_EX); }
				int delta = value - _position.X;
				_position.X = value;
				_current += BytesPerPixel * delta;
			}
		}

		unsafe public int Y
		{
			get { return _position.Y; }
			set
			{
				// Rows are Stride bytes apart, so Y 1 to 3 with Stride 40 adds 80 bytes; Height
				// itself is accepted.
				if (value < 0 || value > this.Height) { throw new InvalidOperationException(System_Drawing.BitmapScanner_VerticalPositionOutOfRange_EX); }
				int delta = value - _position.Y;
				_position.Y = value;
				_current += delta * _data.Stride;
			}
		}

		unsafe public void Reset()
		{
			_current = (byte*)_data.Scan0;
			_position = new Point(0, 0);
		}

		unsafe public bool MoveToPreviousRow(bool startOfRow = false)
		{

			// At the top row nothing moves and false is returned; otherwise the cursor lands on
			// the first pixel (startOfRow) or the last pixel of the row above.
			if (_position.Y == 0) { return false; }

			_position.Y--;
			if (startOfRow)
			{
				// row 1, *0 1 2 3 4 5 
				// row 2, *6 7 8 9 0 1
				if (_position.X == 0)
				{
					_current -= _data.Stride;
				}
				else
				{
					// Back one row (Stride bytes, padding included) and X pixels.
					_current -= _data.Stride + BytesPerPixel * _position.X;
					_position.X = 0;
				}
			}
			else
			{
				// row 1, 0 1 2 3 4 5 *
				// row 2, 0 1 2 3 *4 5
				if (_position.X == 0)
				{
					_current -= _data.Stride - BytesPerPixel * (Width - 1);
				}
				else
				{
					// Example: Width 6, 3 bytes per pixel, Stride 20 and X 2 move the pointer back
					// 20 - 3 * 3 = 11 bytes, one row up and 3 pixels right to X 5.
					_current -= _data.Stride - BytesPerPixel * (Width - 1 - _position.X);
				}
				_position.X = Width - 1;
			}

			return true;
		}

		unsafe public bool MoveToNextRow(bool startOfRow = true)
		{

			// With the default startOfRow true, repeated calls scan row by row from X 0; false is
			// returned at the bottom row.
			if (_position.Y == Height - 1) { return false; }

			_position.Y++;
			if (startOfRow)
			{
				// row 1: 0 1 2 3 4 5 6 7 8 9 *0
				// row 2: 1 2
				if (_position.X == Width - 1)
				{
					_current += _data.Stride - BytesPerPixel * (Width - 1);
				}
				else
				{
					_current += _data.Stride - BytesPerPixel * _position.X;
				}
				_position.X = 0;
			}
			else
			{
				//  row 1: 0 1 2  3 4 5 6 7 8 9 9*
				//  row 2: 1* 2  3 4 5 6 7 8 9
				if (_position.X == Width - 1)
				{
					_current += _data.Stride;
				}
				else
				{
					_current += _data.Stride + BytesPerPixel * (Width - 1 - _position.X);
					_position.X = Width - 1;
				}
			}

			return true;
		}

		unsafe public bool MoveToPreviousColumn(bool startOfColumn = false)
		{
			int lastRow = this.Height - 1;

			// Column moves step one pixel sideways and jump to row 0 (startOfColumn) or the last
			// row in one pointer change, using Y before it is reset.
			if (_position.X == 0) { return false; }

			_position.X -= 1;
			if (startOfColumn)
			{
				if (_position.Y == 0)
				{
					_current -= BytesPerPixel;
				}
				else
				{
					_current -= (_position.Y * _data.Stride + BytesPerPixel);
					_position.Y = 0;
				}
			}
			else
			{
				if (_position.Y == lastRow)
				{
					_current -= BytesPerPixel;
				}
				else
				{
					// Example: with Height 4 and Y 1 the pointer goes down Stride * 2 bytes and
					// back one pixel, landing on row 3.
					_current += _data.Stride * (lastRow - _position.Y) - BytesPerPixel;
				}
				_position.Y = lastRow;
			}

			return true;
		}

		unsafe public bool MoveToNextColumn(bool startOfColumn = true)
		{
			int lastRow = this.Height - 1;

			if (_position.X == Width - 1) { return false; }

			_position.X += 1;
			if (startOfColumn)
			{
				if (_position.Y == 0)
				{
					_current += BytesPerPixel;
				}
				else
				{
					_current -= (_data.Stride * _position.Y - BytesPerPixel);
					_position.Y = 0;
				}
			}
			else
			{
				if (_position.Y == lastRow)
				{
					_current += BytesPerPixel;
				}
				else
				{
					_current += _data.Stride * (lastRow - _position.Y) + BytesPerPixel;
					_position.Y = lastRow;
				}
			}

			return true;
		}

		/// <summary>
		/// Moves one step only when the target pixel lies inside the bitmap; otherwise, and for any
		/// unlisted orientation value, it returns false and changes nothing.
		/// </summary>
		unsafe public bool Move(BitmapScanOrientation orientation)
		{
			switch(orientation)
			{
				case BitmapScanOrientation.Forward:
					if (_position.X == Width - 1) { return false; }
					_current += BytesPerPixel;
					_position.X += 1;
					return true;
				case BitmapScanOrientation.Downward:
					if (_position.Y == Height - 1) { return false; }
					_current += _data.Stride;
					_position.Y += 1;
					return true;
				case BitmapScanOrientation.Backward:
					if (_position.X == 0) { return false; }
					_current -= BytesPerPixel;
					_position.X -= 1;
					return true;
				case BitmapScanOrientation.Upward:
					if (_position.Y == 0) { return false; }
					_current -= _data.Stride;
					_position.Y -= 1;
					return true;
				case BitmapScanOrientation.Diagonal:
					if (_position.X == Width - 1 || _position.Y == Height - 1) { return false; }
					_current += BytesPerPixel + _data.Stride;
					_position.X += 1;
					_position.Y += 1;
					return true;
				case BitmapScanOrientation.CounterDiagonal:
					if (_position.X == 0 || _position.Y == Height - 1) { return false; }
					_current += _data.Stride - BytesPerPixel;
					_position.X -= 1;
					_position.Y += 1;
					return true;
				case BitmapScanOrientation.BackDiagonal:
					if (_position.X == 0 || _position.Y == 0) { return false; }
					_current -= BytesPerPixel + _data.Stride;
					_position.X -= 1;
					_position.Y -= 1;
					return true;
				case BitmapScanOrientation.BackCounterDiagonal:
					if (_position.X == Width - 1 || _position.Y == 0) { return false; }
					// Up one row and one pixel right: subtracting Stride - BytesPerPixel is adding
					// BytesPerPixel - Stride.
					_current -= _data.Stride - BytesPerPixel;
					_position.X += 1;
					_position.Y -= 1;
					return true;
				default:
					return false;
			}
		}

		public int Width { get { return _data.Width; } }

		public int Height { get { return _data.Height; } }

		public int BytesPerPixel { get { return _bytesPerPixel; } }

		public PixelFormat PixelFormat { get { return _data.PixelFormat; } }

		/// <summary>
		/// True only when the pointer sits at _end; the move methods stop at the last pixel, while
		/// setting Y to Height with X at 0 reaches it.
		/// </summary>
		unsafe public bool EndOfBitmap { get { return _current == _end; } }
	}
}
