/*
 * Produces themed bitmaps for window controls and manages the taskbar button's overlay icon and
 * progress bar. The image methods each allocate a new Bitmap at the requested size, fill it in
 * layers from the outermost frame inward, and optionally add text or an icon on top.
 * CreateIconButtonImage builds on CreateTextButtonImage, and CreateScaledLabelImage uses
 * ResizeBitmap to shrink text drawn at a larger scale. The taskbar methods run only when the OS
 * major version is 6 or higher, and they share one static timer that clears the overlay and
 * progress after a delay.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

public sealed partial class ThemedImageFactory
{
	/// <summary>
	/// Reentrancy flag for CreateScaledLabelImage, which returns null instead of rendering while
	/// this flag is set.
	/// </summary>
	private bool isRendering = false;
	public ThemedImageFactory()
	{
	}

	/// <summary>
	/// A single timer is shared by all callers, so each StartOverlayAnimation call restarts the
	/// same countdown rather than adding another one.
	/// </summary>
	private static System.Windows.Forms.Timer overlayTimer = new System.Windows.Forms.Timer();
	/// <summary>
	/// Sets the taskbar overlay icon with an empty accessibility description; OS versions below 6
	/// skip the call.
	/// </summary>
	public static void SetTaskbarOverlay(System.Drawing.Icon icon)
	{
		checked
		{
			if (System.Environment.OSVersion.Version.Major >= 6)
			{
				Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager taskbar = Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance;
				taskbar.SetOverlayIcon(icon, string.Empty);
			}
		}
	}

	/// <summary>
	/// Clears the overlay right away and sets the progress bar to NoProgress, doing the same work
	/// as the timer tick without waiting.
	/// </summary>
	public static void ResetTaskbarIndicators()
	{
		checked
		{
			if (System.Environment.OSVersion.Version.Major >= 6)
			{
				Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager taskbar = Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance;
				taskbar.SetOverlayIcon(null, string.Empty);
				// Passing 100 of 100 with NoProgress resets the stored value while hiding the bar.
				SetTaskbarProgress(100, 100, Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState.NoProgress);
			}
		}
	}

	public static void StartOverlayAnimation(int interval)
	{
		overlayTimer.Interval = interval;
		// The timer works as a one-shot delayed reset. Its tick clears the overlay and progress,
		// then stops the timer. The interval is in milliseconds and must be at least 1, or
		// Timer.Interval throws.
		// The handler is removed first, so repeated calls keep a single one.
		overlayTimer.Tick -= new EventHandler(OverlayTimer_Tick);
		overlayTimer.Tick += new EventHandler(OverlayTimer_Tick);
		overlayTimer.Enabled = true;
	}

	/// <summary>
	/// Runs on the UI thread through the WinForms message loop. It clears the indicators and then
	/// disables the timer, so it fires only once per StartOverlayAnimation call.
	/// </summary>
	static void OverlayTimer_Tick(object sender, EventArgs e)
	{
		checked
		{
			if (System.Environment.OSVersion.Version.Major >= 6)
			{
				Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager taskbar = Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance;
				taskbar.SetOverlayIcon(null, string.Empty);
				SetTaskbarProgress(100, 100, Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState.NoProgress);
			}
		}
		// This runs even when the OS check skips the taskbar calls, so the timer still stops on
		// older systems.
		overlayTimer.Enabled = false;
	}

	/// <summary>
	/// Sets the value before the state, so a later state change applies to a bar that already has
	/// its value. On OS major versions below 6 nothing happens.
	/// </summary>
	public static void SetTaskbarProgress(int value, int maximum, Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState state)
	{
		checked
		{
			if (System.Environment.OSVersion.Version.Major >= 6)
			{
				Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager taskbar = Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance;
				taskbar.SetProgressValue(value, maximum);
				taskbar.SetProgressState(state);
			}
		}
	}

	/// <summary>
	/// Returns a bitmap filled with backColor and given a one-pixel border line on the chosen edge
	/// or edges.
	/// </summary>
	public Image CreateEdgeImage(Size size, BorderEdge edge, System.Drawing.Color backColor, System.Drawing.Color borderColor)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(backColor);
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			// Each case draws a one-pixel line in borderColor along the named edge. Rectangle
			// draws all four. Any other value leaves the image plain backColor.
			switch (edge)
			{
				case BorderEdge.Top:
					brush = new System.Drawing.SolidBrush(borderColor);
					graphics.FillRectangle(brush, 0, 0, size.Width, 1);
					break;

				case BorderEdge.Right:
					brush = new System.Drawing.SolidBrush(borderColor);
					checked
					{
						// With a 10x5 image, the right line is the column at x = 9, which is 1
						// pixel wide and 5 tall.
						graphics.FillRectangle(brush, size.Width - 1, 0, 1, size.Height);
						break;
					}

				case BorderEdge.Bottom:
					brush = new System.Drawing.SolidBrush(borderColor);
					checked
					{
						// With a 10x5 image, the bottom line is the row at y = 4.
						graphics.FillRectangle(brush, 0, size.Height - 1, size.Width, 1);
						break;
					}

				case BorderEdge.Left:
					brush = new System.Drawing.SolidBrush(borderColor);
					graphics.FillRectangle(brush, 0, 0, 1, size.Height);
					break;

				// The four strips overlap at the corners, so every border pixel ends up in
				// borderColor.
				case BorderEdge.Rectangle:
					brush = new System.Drawing.SolidBrush(borderColor);
					graphics.FillRectangle(brush, 0, 0, size.Width, 1);
					brush = new System.Drawing.SolidBrush(borderColor);
					checked
					{
						graphics.FillRectangle(brush, size.Width - 1, 0, 1, size.Height);
						brush = new System.Drawing.SolidBrush(borderColor);
						graphics.FillRectangle(brush, 0, size.Height - 1, size.Width, 1);
						brush = new System.Drawing.SolidBrush(borderColor);
						graphics.FillRectangle(brush, 0, 0, 1, size.Height);
						break;
					}
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Draws text vertically on a bitmap of the full requested size, measures the text's bounds,
	/// and then copies that bitmap into a new bitmap sized to those bounds plus padding.
	/// </summary>
	public Image CreateVerticalTextImage(Size size, string text, float fontSize, string fontFamily, System.Drawing.Point padding, System.Drawing.Color backColor)
	{
		System.Drawing.Bitmap textBitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		System.Drawing.Bitmap result;
		using (System.Drawing.Graphics textGraphics = System.Drawing.Graphics.FromImage(textBitmap))
		{
			System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(backColor);
			textGraphics.FillRectangle(backBrush, 0, 0, size.Width, size.Height);
			System.Drawing.Font font = new System.Drawing.Font(fontFamily, fontSize);
			// A single range covering the whole text, so MeasureCharacterRanges returns one region
			// holding all the glyphs.
			System.Drawing.CharacterRange[] ranges = new System.Drawing.CharacterRange[1]
			{
				new System.Drawing.CharacterRange(0, text.Length)
			};
			checked
			{
				// Layout rectangle used only for measuring. The text itself is drawn at the
				// origin, which has the same top-left corner.
				System.Drawing.RectangleF layoutRect = new System.Drawing.RectangleF(0f, 0f, size.Width, size.Height);
				System.Drawing.StringFormat format = new System.Drawing.StringFormat();
				// DirectionVertical turns the text line sideways. The measured bounds follow this
				// orientation, so a long string gives a tall, narrow box.
				format.FormatFlags = System.Drawing.StringFormatFlags.DirectionVertical;
				format.SetMeasurableCharacterRanges(ranges);
				textGraphics.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(224, 224, 224)), 0f, 0f, format);
				System.Drawing.Region[] regions = textGraphics.MeasureCharacterRanges(text, font, layoutRect, format);
				System.Drawing.RectangleF bounds = regions[0].GetBounds(textGraphics);
				// The result size is the rounded bounds plus twice the padding plus 4. For bounds
				// of 14x60 and padding (3,5), that gives 14+6+4 = 24 wide and 60+10+4 = 74 tall.
				result = new System.Drawing.Bitmap(System.Drawing.Rectangle.Round(bounds).Width + padding.X * 2 + 4, System.Drawing.Rectangle.Round(bounds).Height + padding.Y * 2 + 4);
				using (System.Drawing.Graphics resultGraphics = System.Drawing.Graphics.FromImage(result))
				{
					backBrush = new System.Drawing.SolidBrush(backColor);
					resultGraphics.FillRectangle(backBrush, 0, 0, result.Width, result.Height);
					// The whole source bitmap is drawn at its full size, offset by the padding.
					// Anything that falls past the smaller result bitmap is cut off.
					resultGraphics.DrawImage(textBitmap, padding.X, padding.Y, textBitmap.Width, textBitmap.Height);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Fills the background and then paints each block as a solid rectangle at its own location and
	/// size.
	/// </summary>
	public Image CreateBlockMapImage(Size size, System.Drawing.Color backColor, List<ColorBlock> blocks)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(backColor);
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			// Blocks are painted in list order, so a later block covers an earlier one where they
			// overlap. An empty list leaves only the background, and a null list throws when the
			// loop starts.
			foreach (ColorBlock block in blocks)
			{
				brush = new System.Drawing.SolidBrush(block.GetColor());
				graphics.FillRectangle(brush, block.GetLocation().X, block.GetLocation().Y, block.GetSize().Width, block.GetSize().Height);
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Paints a dark background and then white one-pixel bars anchored to the bottom edge, placed
	/// every 3 pixels from x = 0 up to but not including length.
	/// </summary>
	public Image CreateStripedImage(Size size, int length)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(46, 46, 46));
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			checked
			{
				int x = 0;
				while (x < length)
				{
					// Bar height grows linearly with x across the width. With a 100x50 image, x =
					// 27 gives 27/100*50 = 13.5, which truncates to 13. Once x passes the width, a
					// bar would be taller than the image.
					int barHeight = (int)((float)x / size.Width * size.Height);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
					graphics.FillRectangle(brush, x, size.Height - barHeight, 1, barHeight);
					x += 3;
				}
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Fills the whole image with the given hatch pattern, drawing dark lines (36 gray) over a
	/// lighter base (62 gray).
	/// </summary>
	public Image CreateHatchedImage(Size size, System.Drawing.Drawing2D.HatchStyle style)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.Drawing2D.HatchBrush brush = new System.Drawing.Drawing2D.HatchBrush(style, System.Drawing.Color.FromArgb(36, 36, 36), System.Drawing.Color.FromArgb(62, 62, 62));
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
		}

		return bitmap;
	}

	/// <summary>
	/// Draws a flat light button: a one-pixel gray frame, a white interior, and faint highlight
	/// rows and side columns just inside the frame.
	/// </summary>
	public Image CreateButtonImage(Size size)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(204, 204, 204));
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
			checked
			{
				// Insetting by 1 on every side leaves the 204-gray outer ring as the frame. For a
				// 20x10 button the interior is 18x8, starting at (1,1).
				graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 2);
				brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(244, 244, 244));
				graphics.FillRectangle(brush, 1, 1, size.Width - 2, 1);
				brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(249, 249, 249));
				graphics.FillRectangle(brush, 1, 2, size.Width - 2, 1);
				brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(249, 249, 249));
				// The side highlight columns begin at y = 2, below the two top highlight rows, and
				// run Height-3 pixels, stopping above the bottom frame row.
				graphics.FillRectangle(brush, 1, 2, 1, size.Height - 3);
				brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(249, 249, 249));
				graphics.FillRectangle(brush, size.Width - 2, 2, 1, size.Height - 3);
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Draws a dark label with two nested frame rings and optional light text. When the text is
	/// null or empty, only the frame is drawn.
	/// </summary>
	public Image CreateLabelImage(Size size, string text)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(77, 77, 77));
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(37, 37, 37));
			checked
			{
				graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 2);
				brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(46, 46, 46));
				// Layers: a 77-gray outer ring, a 37-gray second ring inset by 1, and a 46-gray
				// fill inset by 2.
				graphics.FillRectangle(brush, 2, 2, size.Width - 4, size.Height - 4);
				if (!string.IsNullOrEmpty(text))
				{
					System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(StringDecryptor.DecryptString(-1158423542));
					System.Drawing.Font font = new System.Drawing.Font(fontFamily, 8.25f, System.Drawing.FontStyle.Regular);
					// Text starts 5 px from the left. Its y is half the height, using integer
					// division, minus the font size in points. For a height of 21 this gives 10 -
					// 8.25 = 1.75.
					graphics.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(224, 224, 224)), 5f, size.Height / 2 - font.Size);
				}
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Builds on CreateTextButtonImage's output, so the state fill, corners and text are already in
	/// place before the icon is added.
	/// </summary>
	public Image CreateIconButtonImage(Size size, string text, Image icon, int iconX, int textX, ControlVisualState state)
	{
		System.Drawing.Bitmap bitmap = CreateTextButtonImage(size, text, state, textX) as System.Drawing.Bitmap;
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			checked
			{
				graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
				// The icon is centred vertically using integer halves. For a 24-pixel-high button
				// and a 16-pixel icon, y = 12 - 8 = 4. Its horizontal place is given by iconX.
				graphics.DrawImage(icon, iconX, size.Height / 2 - icon.Height / 2, icon.Width, icon.Height);
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Draws a light button whose fill shade depends on the visual state, then softens its corners
	/// pixel by pixel and centres optional bold text.
	/// </summary>
	public Image CreateTextButtonImage(Size size, string text, ControlVisualState state, int textX)
	{
		checked
		{
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
			System.Drawing.Color textColor = System.Drawing.Color.FromArgb(75, 75, 75);
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
			{
				graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(211, 211, 211));
				// This 211-gray base stays visible as the frame around the state fill, and also in
				// the second-to-last row, which the fill does not cover.
				graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
				{
					switch (state)
					{
						// The state fills get darker from Normal (248) through Hover (240) and
						// Pressed (233) to Disabled (222). Any value not listed uses the Normal
						// shade.
						case ControlVisualState.Normal:
							brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(248, 248, 248));
							// The fill is Height-3 tall starting at y = 1, so it stops above the
							// last two rows. For a height of 24 it covers rows 1 to 21.
							graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 3);
							break;

						case ControlVisualState.Hover:
							brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(240, 240, 240));
							graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 3);
							break;

						case ControlVisualState.Pressed:
							brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(233, 233, 233));
							graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 3);
							break;

						case ControlVisualState.Disabled:
							brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(222, 222, 222));
							graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 3);
							break;

						default:
							brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(248, 248, 248));
							graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 3);
							break;
					}

					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(243, 243, 243));
					// The bottom row is drawn in a near-white shade. The single pixels that follow
					// blend the four corners and the inner corners into the background.
					graphics.FillRectangle(brush, 0, size.Height - 1, size.Width, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(244, 244, 244));
					graphics.FillRectangle(brush, 0, 0, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(244, 244, 244));
					graphics.FillRectangle(brush, size.Width - 1, 0, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(236, 236, 236));
					graphics.FillRectangle(brush, 0, size.Height - 2, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(236, 236, 236));
					graphics.FillRectangle(brush, size.Width - 1, size.Height - 2, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(241, 241, 241));
					graphics.FillRectangle(brush, 1, 1, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(241, 241, 241));
					graphics.FillRectangle(brush, size.Width - 2, 1, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(241, 241, 241));
					graphics.FillRectangle(brush, 1, size.Height - 3, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(241, 241, 241));
					graphics.FillRectangle(brush, size.Width - 2, size.Height - 3, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(252, 252, 252));
					graphics.FillRectangle(brush, 0, size.Height - 1, 1, 1);
					brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(252, 252, 252));
					graphics.FillRectangle(brush, size.Width - 1, size.Height - 1, 1, 1);
					if (!string.IsNullOrEmpty(text))
					{
						System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(StringDecryptor.DecryptString(-1158426550));
						System.Drawing.Font font = new System.Drawing.Font(fontFamily, 8.25f, System.Drawing.FontStyle.Bold);
						System.Drawing.SizeF textSize = graphics.MeasureString(text, font);
						// When textX is 0 the text is centred horizontally. For a width of 80 and
						// text 30 wide, that gives 40 - 15 = 25. Any other value is used as the
						// left edge. Vertical centring uses integer half-height minus half the
						// measured text height.
						graphics.DrawString(text, font, new System.Drawing.SolidBrush(textColor), textX != 0 ? textX : size.Width / 2 - textSize.Width / 2f, size.Height / 2 - textSize.Height / 2f);
					}
				}
			}

			return bitmap;
		}
	}

	/// <summary>
	/// Draws a label frame at normal size, then draws the text on a canvas scale times larger and
	/// downsamples it onto the frame for smoother glyph edges. It returns null if a call is already
	/// in progress.
	/// </summary>
	public Image CreateScaledLabelImage(Size size, string text, float fontSize, int scale)
	{
		checked
		{
			// The flag is set before the try block and cleared in finally, so an exception while
			// drawing does not leave later calls stuck returning null.
			if (!isRendering)
			{
				isRendering = true;
				try
				{
					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
					using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
					{
						graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
						System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(77, 77, 77));
						graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
						brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(37, 37, 37));
						graphics.FillRectangle(brush, 1, 1, size.Width - 2, size.Height - 2);
						brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(46, 46, 46));
						graphics.FillRectangle(brush, 2, 2, size.Width - 4, size.Height - 4);
					}

					if (!string.IsNullOrEmpty(text))
					{
						System.Drawing.Size originalSize = size;
						// Within the checked block, a very large scale makes this multiplication
						// throw OverflowException. For example, 100x20 at scale 4 becomes a 400x80
						// canvas.
						size = new System.Drawing.Size(size.Width * scale, size.Height * scale);
						// A new Bitmap starts fully transparent, so only the glyph pixels carry
						// colour into the later composite.
						System.Drawing.Bitmap scaledBitmap = new System.Drawing.Bitmap(size.Width, size.Height);
						using (System.Drawing.Graphics scaledGraphics = System.Drawing.Graphics.FromImage(scaledBitmap))
						{
							scaledGraphics.DrawImage(scaledBitmap, 0, 0, size.Width, size.Height);
							System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(StringDecryptor.DecryptString(-1158423542));
							// The font grows by the same factor. The x offset of 5 is in scaled
							// pixels, so after downsampling the text starts about 5/scale pixels
							// from the left.
							System.Drawing.Font font = new System.Drawing.Font(fontFamily, fontSize * scale, System.Drawing.FontStyle.Regular);
							scaledGraphics.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(224, 224, 224)), 5f, size.Height / 2 - font.Size);
						}

						using (System.Drawing.Graphics targetGraphics = System.Drawing.Graphics.FromImage(bitmap))
						{
							// From here on, size holds the scaled dimensions, so the saved
							// originalSize is used for the target-sized drawing.
							targetGraphics.DrawImage(bitmap, 0, 0, originalSize.Width, originalSize.Height);
							System.Drawing.Bitmap resizedBitmap = ResizeBitmap(scaledBitmap, originalSize.Width, originalSize.Height);
							// Default SourceOver compositing draws the downsampled text over the
							// existing frame, and the transparent parts leave the frame visible.
							targetGraphics.DrawImage(resizedBitmap, 0, 0, originalSize.Width, originalSize.Height);
							resizedBitmap.Dispose();
						}

						scaledBitmap.Dispose();
					}

					return bitmap;
				}
				finally
				{
					isRendering = false;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns a new bitmap of width by height holding the image resampled with high-quality
	/// bicubic interpolation, with the source's DPI copied over.
	/// </summary>
	public static System.Drawing.Bitmap ResizeBitmap(Image image, int width, int height)
	{
		checked
		{
			System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, width, height);
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
			// Copying the resolution keeps the physical size the same when the result is drawn
			// with methods that honour DPI.
			bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
			{
				// SourceCopy writes source pixels, alpha included, directly to the empty bitmap
				// instead of blending them with it.
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
				try
				{
					// TileFlipXY mirrors the image at its borders, so the bicubic filter samples
					// real edge pixels instead of a transparent margin. This prevents faint halos
					// along the edges.
					attributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, attributes);
				}
				finally
				{
					attributes.Dispose();
				}
			}

			return bitmap;
		}
	}

	/// <summary>
	/// Fills the button with black, then draws two nested vertical gradients whose colours depend
	/// on the state, and adds optional text with a drop shadow.
	/// </summary>
	public Image CreateGradientButtonImage(Size size, ControlVisualState state, string text)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			checked
			{
				System.Drawing.Rectangle normalRect;
				System.Drawing.Drawing2D.LinearGradientBrush normalBrush;
				System.Drawing.Rectangle hoverRect;
				System.Drawing.Drawing2D.LinearGradientBrush hoverBrush;
				// Only Normal (greys) and Hover (blue-greys) are handled. Any other state leaves
				// the black fill with no gradient.
				switch (state)
				{
					case ControlVisualState.Normal:
						normalRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						normalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(normalRect, System.Drawing.Color.FromArgb(106, 106, 106), System.Drawing.Color.FromArgb(76, 76, 76), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						// Each gradient brush spans the whole image rectangle, so the colour at a
						// given row depends only on y, not on the inset of the fill.
						graphics.FillRectangle(normalBrush, 1, 1, size.Width - 2, size.Height - 2);
						normalRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						normalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(normalRect, System.Drawing.Color.FromArgb(87, 87, 87), System.Drawing.Color.FromArgb(70, 70, 70), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(normalBrush, 2, 2, size.Width - 4, size.Height - 4);
						break;

					case ControlVisualState.Hover:
						hoverRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						hoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(hoverRect, System.Drawing.Color.FromArgb(58, 73, 91), System.Drawing.Color.FromArgb(51, 66, 84), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(hoverBrush, 1, 1, size.Width - 2, size.Height - 2);
						hoverRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						hoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(hoverRect, System.Drawing.Color.FromArgb(49, 66, 85), System.Drawing.Color.FromArgb(47, 58, 78), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(hoverBrush, 2, 2, size.Width - 4, size.Height - 4);
						break;
				}

				if (!string.IsNullOrEmpty(text))
				{
					System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(StringDecryptor.DecryptString(-1158423542));
					System.Drawing.Font font = new System.Drawing.Font(fontFamily, 8.25f, System.Drawing.FontStyle.Regular);
					// The shadow pass is drawn 1 px lower in dark gray first, and the WhiteSmoke
					// pass then covers it except for a one-pixel fringe along the bottom.
					graphics.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(50, 50, 50)), 5f, size.Height / 2 - font.Size + 1f);
					graphics.DrawString(text, font, System.Drawing.Brushes.WhiteSmoke, 5f, size.Height / 2 - font.Size);
				}
			}
		}

		return bitmap;
	}

	/// <summary>
	/// Uses the same layering as CreateGradientButtonImage: a black base, state gradients for
	/// Normal and Hover only, and shadowed text. It then draws the icon last at iconLocation, at
	/// its natural size.
	/// </summary>
	public Image CreateGradientIconImage(Size size, ControlVisualState state, Image icon, System.Drawing.Point iconLocation, string text)
	{
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			checked
			{
				graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
				graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
				System.Drawing.Rectangle normalRect;
				System.Drawing.Drawing2D.LinearGradientBrush normalBrush;
				System.Drawing.Rectangle hoverRect;
				System.Drawing.Drawing2D.LinearGradientBrush hoverBrush;
				switch (state)
				{
					case ControlVisualState.Normal:
						normalRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						normalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(normalRect, System.Drawing.Color.FromArgb(106, 106, 106), System.Drawing.Color.FromArgb(76, 76, 76), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(normalBrush, 1, 1, size.Width - 2, size.Height - 2);
						normalRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						normalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(normalRect, System.Drawing.Color.FromArgb(87, 87, 87), System.Drawing.Color.FromArgb(70, 70, 70), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(normalBrush, 2, 2, size.Width - 4, size.Height - 4);
						break;

					case ControlVisualState.Hover:
						hoverRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						hoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(hoverRect, System.Drawing.Color.FromArgb(58, 73, 91), System.Drawing.Color.FromArgb(51, 66, 84), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(hoverBrush, 1, 1, size.Width - 2, size.Height - 2);
						hoverRect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
						hoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(hoverRect, System.Drawing.Color.FromArgb(49, 66, 85), System.Drawing.Color.FromArgb(47, 58, 78), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						graphics.FillRectangle(hoverBrush, 2, 2, size.Width - 4, size.Height - 4);
						break;
				}

				if (!string.IsNullOrEmpty(text))
				{
					System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(StringDecryptor.DecryptString(-1158423542));
					System.Drawing.Font font = new System.Drawing.Font(fontFamily, 8.25f, System.Drawing.FontStyle.Regular);
					graphics.DrawString(text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(50, 50, 50)), 5f, size.Height / 2 - font.Size + 1f);
					graphics.DrawString(text, font, System.Drawing.Brushes.WhiteSmoke, 5f, size.Height / 2 - font.Size);
				}

				// Drawn after the text, so the icon covers any text it overlaps.
				graphics.DrawImage(icon, iconLocation.X, iconLocation.Y, icon.Width, icon.Height);
			}
		}

		return bitmap;
	}

	/// <summary>
	/// An immutable record of one rectangle to paint in CreateBlockMapImage, holding its colour,
	/// size and top-left location in image pixels.
	/// </summary>
	public sealed class ColorBlock
	{
		private System.Drawing.Color color;
		private System.Drawing.Size size;
		private System.Drawing.Point location;
		public ColorBlock(System.Drawing.Color color, System.Drawing.Size size, System.Drawing.Point location)
		{
			this.color = color;
			this.size = size;
			this.location = location;
		}

		public System.Drawing.Color GetColor()
		{
			return color;
		}

		public System.Drawing.Size GetSize()
		{
			return size;
		}

		public System.Drawing.Point GetLocation()
		{
			return location;
		}
	}
}
