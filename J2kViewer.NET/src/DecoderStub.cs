/*
 * Draws a synthetic tiled test image in place of real decoding. Each tile is split into 2×2
 * quarters; half of the quarters are filled in a checkerboard, and every quarter is labelled with
 * its quarter-grid coordinates in all four corners. The drawing is then shrunk by one halving per
 * resolution level below the maximum. The integer scale factors are returned through kx and ky.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace J2kViewer.NET
{
	public class DecoderStub
	{
		private int full_width;
		private int full_height;
		private int tile_width;
		private int tile_height;
		private int resolution_levels;

		private PixelFormat format;


		public DecoderStub(int width, int height, int tile_width, int tile_height, int resolution_levels, PixelFormat format)
		{
			this.full_width = width;
			this.full_height = height;
			this.tile_width = tile_width;
			this.tile_height = tile_height;
			this.resolution_levels = resolution_levels;
			this.format = format;
		}

		public Bitmap Decode(int x0, int y0, int width, int height, int resolution, out int kx, out int ky)
		{
			Bitmap bitmap = new Bitmap(width, height, format);
			Graphics g = Graphics.FromImage(bitmap);
			g.SmoothingMode = SmoothingMode.None;

			g.Clear(Color.Transparent);
			int xx, yy;
			int tile_width_res, tile_height_res;
			int helper_size = 48;
			Font f = new Font("Calibri", helper_size / 2, FontStyle.Regular, GraphicsUnit.Point);


			// Tile indices come from the region origin, but drawing starts at bitmap pixel (0, 0)
			// and advances one full tile per step.
			int ty0 = y0 / tile_height;

			for (yy = 0; yy < height; )
			{
				int tx0 = x0 / tile_width;

				for (xx = 0; xx < width; )
				{
					tile_width_res = tile_width / 2;
					tile_height_res = tile_height / 2;

					for (int y = 0; y < 2; y++)
					{
						for (int x = 0; x < 2; x++)
						{
							// Since 2·(tx0+ty0) is even, the fill depends only on x + y, so the
							// two diagonal quarters are filled. The mod-4 test alternates
							// AliceBlue and Aqua between neighbouring tiles; for example, tile (1,
							// 0) gives 2 and draws Aqua. Labels are black on filled quarters and
							// white on empty ones.
							if ((x + y + (tx0 + ty0) * 2) % 2 == 0)
							{
								Brush a = (x + y + (tx0 + ty0) * 2) % 4 < 2 ? Brushes.AliceBlue : Brushes.Aqua;
								g.FillRectangle(a, xx + tile_width_res * x, yy + tile_height_res * y, tile_width_res, tile_height_res);
							}
							Brush h = (x + y + (tx0 + ty0) * 2) % 2 == 0 ? Brushes.Black : Brushes.White;
							g.DrawString(String.Format("{0}, {1}", x + tx0 * 2, y + ty0 * 2), f, h, xx + helper_size/3 + tile_width_res * x, yy + helper_size/3 + tile_height_res * y);
							g.DrawString(String.Format("{0}, {1}", x + tx0 * 2, y + ty0 * 2), f, h, xx + (tile_width_res - 5 * helper_size / 3) + tile_width_res * x, yy + helper_size / 3 + tile_height_res * y);
							g.DrawString(String.Format("{0}, {1}", x + tx0 * 2, y + ty0 * 2), f, h, xx + helper_size / 3 + tile_width_res * x, yy + (tile_height_res - helper_size) + tile_height_res * y);
							g.DrawString(String.Format("{0}, {1}", x + tx0 * 2, y + ty0 * 2), f, h, xx + (tile_width_res - 5 * helper_size / 3) + tile_width_res * x, yy + (tile_height_res - helper_size) + tile_height_res * y);
						}
					}

					xx += tile_width;
					tx0++;
				}
				yy += tile_height;
				ty0++;
			}
			g.Dispose();
			f.Dispose();





			int p_width = width;
			int p_height = height;

			// Halves the size once per level from resolution_levels down to resolution, clamping
			// at 1. For example, width 1000 with 5 levels and resolution 3 gives 500, then 250, so
			// kx = 1000 / 250 = 4.
			int res = resolution_levels;
			for (; res > resolution; res--)
			{
				p_width /= 2;
				if (p_width < 1) { p_width = 1; }
				p_height /= 2;
				if (p_height < 1) { p_height = 1; }
			}

			kx = width / p_width;
			ky = height / p_height;

			// The bitmap is only resampled when at least one halving happened; otherwise the
			// full-size drawing is returned.
			if (res < resolution_levels)
			{
				Bitmap bitmap_res = new Bitmap(p_width, p_height, format);

				g = Graphics.FromImage(bitmap_res);
				g.SmoothingMode = SmoothingMode.None;

				g.DrawImage(bitmap, new Rectangle(0, 0, p_width, p_height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
				g.Dispose();
				bitmap.Dispose();

				return bitmap_res;
			}
			return bitmap;
		}
	}
}
