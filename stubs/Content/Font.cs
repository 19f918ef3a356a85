// SpriteFont placeholders: printable ASCII rasterized from DejaVu Sans with StbTrueTypeSharp (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentStub
{
	static partial class Program
	{
		const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		static unsafe void WriteSpriteFont(string path, string[] fields)
		{
			var points = Number(fields, 0, 0);
			if (points == 0)
				throw new FormatException("SpriteFont needs a size");
			if (!File.Exists(FontFile))
				throw new FormatException(FontFile + " is missing (Debian package fonts-dejavu-core)");
			var font = StbTrueType.CreateFont(File.ReadAllBytes(FontFile), 0);
			var scale = StbTrueType.stbtt_ScaleForMappingEmToPixels(font, points * 96f / 72f);	// points at 96 dpi, as XNA drew them
			int ascent, descent, lineGap;
			StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
			var baseline = (int)Math.Round(ascent * scale);
			var lineSpacing = (int)Math.Round((ascent - descent + lineGap) * scale);

			// Glyphs exist only for codes 32 to 126, which is 95 characters. A real SpriteFont
			// holds whatever character regions its description lists. Here, MonoGame's SpriteFont
			// draws any other character as the '?' default written at the end, instead of throwing
			// as it does when there is no default.
			const int first = 32, last = 126;
			var bounds = new List<int[]>();	// x, y, width, height in the texture
			var cropping = new List<int[]>();
			var kerning = new List<float[]>();
			var bitmaps = new List<byte[]>();
			int width = Math.Max(256, lineSpacing * 2), x = 1, y = 1, rowHeight = 0;
			for (var c = first; c <= last; c++)
			{
				int advance, bearing, x0, y0, x1, y1;
				StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &bearing);
				StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
				int w = x1 - x0, h = y1 - y0;
				var pixels = new byte[Math.Max(1, w * h)];
				if (w > 0 && h > 0)
					fixed (byte* p = pixels)
						StbTrueType.stbtt_MakeCodepointBitmap(font, p, w, h, w, scale, scale, c);
				if (x + w + 1 > width)
				{
					x = 1;
					y += rowHeight + 1;
					rowHeight = 0;
				}
				bounds.Add(new[] { x, y, w, h });
				cropping.Add(new[] { 0, baseline + y0, w, lineSpacing });
				kerning.Add(new[] { (float)x0, w, advance * scale - x0 - w });
				bitmaps.Add(pixels);
				x += w + 1;
				rowHeight = Math.Max(rowHeight, h);
			}
			var height = y + rowHeight + 1;

			var texture = new uint[width * height];
			for (var i = 0; i < bounds.Count; i++)
			{
				var b = bounds[i];
				for (var row = 0; row < b[3]; row++)
					for (var col = 0; col < b[2]; col++)
					{
						uint a = bitmaps[i][row * b[2] + col];
						texture[(b[1] + row) * width + b[0] + col] = a | (a << 8) | (a << 16) | (a << 24);	// white, premultiplied
					}
			}

			var rectangles = "[[Microsoft.Xna.Framework.Rectangle]]";
			var readers = new[] { Readers + "SpriteFontReader", Readers + "Texture2DReader", Readers + "ListReader`1" + rectangles, Readers + "RectangleReader",
				Readers + "ListReader`1[[System.Char]]", Readers + "CharReader",
				Readers + "ListReader`1[[Microsoft.Xna.Framework.Vector3]]", Readers + "Vector3Reader" };
			WriteXnb(path, readers, w =>
			{
				w.Write7BitEncodedInt(2);
				w.Write(0);	// SurfaceFormat.Color
				w.Write(width);
				w.Write(height);
				w.Write(1);
				w.Write(texture.Length * 4);
				foreach (var p in texture)
					w.Write(p);
				foreach (var list in new[] { bounds, cropping })
				{
					w.Write7BitEncodedInt(3);
					w.Write(list.Count);
					foreach (var r in list)
						foreach (var v in r)
							w.Write(v);
				}
				w.Write7BitEncodedInt(5);
				w.Write(last - first + 1);
				for (var c = first; c <= last; c++)
					w.Write((char)c);
				w.Write(lineSpacing);
				w.Write(0f);	// spacing
				w.Write7BitEncodedInt(7);
				w.Write(kerning.Count);
				foreach (var k in kerning)
					foreach (var v in k)
						w.Write(v);
				w.Write(true);	// a default character stands in for the rest
				w.Write('?');
			});
		}
	}
}
