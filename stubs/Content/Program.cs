// Stand-in for the missing art: the build runs this tool on a part's Content/content.txt and it
// writes blank placeholder assets into the part's output Content/ folder, in the formats that
// MonoGame.Framework.DesktopGL 3.8.3's readers load (.xnb, a silent .ogg beside each song, XACT
// .xgs/.xwb/.xsb). MonoGame's own content builder is not used.
//
//   dotnet Content.dll <content.txt> <output Content folder>
//
// content.txt holds one asset a line: its name, its type, and what the code needs of it. Fields are
// separated by spaces; "double quotes" keep spaces inside one field; a '#' field (a '#' and a space)
// starts a comment that runs to the end of the line.
// The name is the asset name exactly as the code loads it (case kept, '\' written '/'), relative to
// Content/ and without .xnb; XACT files are named with their extension, as the code opens them.
//
//   Sprites/Player      Texture2D   64x32 [fill]     fill: transparent (the default), white, black,
//                                                     gray, red, green, blue, yellow, magenta, cyan,
//                                                     or #RRGGBB / #RRGGBBAA (an opaque shape)
//   Sky                 TextureCube 64 [fill]
//   Fonts/Menu          SpriteFont  14               size in points; DejaVu Sans, printable ASCII
//   Sounds/Hit          SoundEffect [ms]              silent, 100 ms unless given
//   Music/Theme         Song        [ms]              Theme.xnb plus a silent Theme.ogg
//   Effects/Glow        Effect      Amount:float Offset:float2 Tint:float4 World:float4x4
//                                   Bones:float4x4[58] Lit:bool Count:int Map:texture
//                                   [technique=Name[/Pass1,Pass2]]... [untinted]
//                       parameter types: float, float2..4, floatRxC (float4x4 = matrix), bool, int,
//                       texture (= texture2d), texturecube, texture3d; "[n]" makes an array. The
//                       pixel shader draws the sampled texture times the vertex colour (without
//                       it when "untinted" is given, for a placeholder whose real shader tints only
//                       part of what it draws); a vertex shader that multiplies the position by
//                       the listed float4x4 parameters, in list order, is added only when some
//                       are listed (so an effect without one keeps SpriteBatch's vertex shader,
//                       as a pixel-shader effect does).
//                       Without technique=, one technique "Technique1" with one pass "Pass1".
//   Models/Crate        Model       [meshes=A,B]      a unit box: one mesh ("Box", or one box per name
//                                                     given), one BasicEffect part each
//   Text/Intro          string      "the text"
//   Audio/Game.xgs      AudioEngine [categories=Music,Effects] [variables=Volume] [cuevariables=Rpm]
//                       Global, Default and Music and XACT's own variables are always there.
//   "Audio/Wave Bank.xwb" WaveBank  [name=Bank]       name defaults to the file name (no extension)
//   "Audio/Sound Bank.xsb" SoundBank Cue1 Cue2 ... [wavebank=Bank]
//                       every cue plays one silent wave; wavebank defaults to the list's first WaveBank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ContentStub
{
	static partial class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: Content <content.txt> <output Content folder>");
				return 2;
			}
			if (!File.Exists(args[0]))
				return Fail(args[0], 0, "the content list is missing");
			var lines = File.ReadAllLines(args[0]);
			var outDir = args[1];
			var entries = new List<string[]>();
			for (var n = 0; n < lines.Length; n++)
			{
				var fields = Split(lines[n]);
				if (fields.Count == 0)
					continue;
				if (fields.Count < 2)
					return Fail(args[0], n, "a line needs a name and a type");
				entries.Add(fields.ToArray());
			}
			var firstWaveBank = entries.Where(e => e[1] == "WaveBank").Select(e => WaveBankName(e)).FirstOrDefault() ?? "Wave Bank";
			for (var n = 0; n < entries.Count; n++)
			{
				var e = entries[n];
				var path = Path.Combine(outDir, e[0].Replace('/', Path.DirectorySeparatorChar));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				var rest = e.Skip(2).ToArray();
				try
				{
					switch (e[1])
					{
						case "Texture2D": WriteTexture2D(path, rest); break;
						case "TextureCube": WriteTextureCube(path, rest); break;
						case "SpriteFont": WriteSpriteFont(path, rest); break;
						case "SoundEffect": WriteSoundEffect(path, rest); break;
						case "Song": WriteSong(path, rest); break;
						case "Effect": WriteEffect(path, rest); break;
						case "Model": WriteModel(path, rest); break;
						case "string": WriteString(path, rest); break;
						case "AudioEngine": WriteAudioEngine(path, rest); break;
						case "WaveBank": WriteWaveBank(path, WaveBankName(e)); break;
						case "SoundBank": WriteSoundBank(path, rest, firstWaveBank); break;
						default: throw new FormatException("unknown type " + e[1]);
					}
				}
				catch (FormatException ex)
				{
					return Fail(args[0], Array.FindIndex(lines, l => Split(l).SequenceEqual(e)), ex.Message);
				}
			}
			return 0;
		}

		static int Fail(string list, int line, string message)
		{
			Console.Error.WriteLine("{0}({1}): error: {2}", list, line + 1, message);
			return 1;
		}

		// Whitespace-separated fields; "double quotes" hold spaces.
		static List<string> Split(string line)
		{
			var fields = new List<string>();
			var current = new StringBuilder();
			bool quoted = false, any = false;
			foreach (var c in line)
			{
				if (c == '"') { quoted = !quoted; any = true; }
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any) fields.Add(current.ToString());
					current.Clear();
					any = false;
				}
				else { current.Append(c); any = true; }
			}
			if (any) fields.Add(current.ToString());
			var comment = fields.Count > 0 && fields[0].StartsWith("#") ? 0 : fields.IndexOf("#");
			return comment < 0 ? fields : fields.GetRange(0, comment);
		}

		// The value of a key=value field, or null.
		static string Option(string[] fields, string key)
		{
			var f = fields.FirstOrDefault(x => x.StartsWith(key + "="));
			return f == null ? null : f.Substring(key.Length + 1);
		}

		static string[] Bare(string[] fields)
		{
			return fields.Where(f => !f.Contains('=')).ToArray();
		}

		static int Number(string[] fields, int index, int fallback)
		{
			var bare = Bare(fields);
			if (bare.Length <= index)
				return fallback;
			int value;
			if (!int.TryParse(bare[index], out value) || value <= 0)
				throw new FormatException("expected a positive number, found " + bare[index]);
			return value;
		}

		// ---- .xnb ----

		// An .xnb for DesktopGL: header, the type readers, no shared resources unless given, the body.
		static void WriteXnb(string path, string[] readers, Action<BinaryWriter> body, int sharedResources = 0)
		{
			var content = new MemoryStream();
			using (var w = new BinaryWriter(content, Encoding.UTF8, true))
			{
				w.Write7BitEncodedInt(readers.Length);
				foreach (var r in readers)
				{
					w.Write(r);
					w.Write(0);
				}
				w.Write7BitEncodedInt(sharedResources);
				w.Write7BitEncodedInt(1);	// the asset, read by the first reader
				body(w);
			}
			using (var w = new BinaryWriter(File.Create(path + ".xnb")))
			{
				w.Write(Encoding.ASCII.GetBytes("XNBd"));
				w.Write((byte)5);	// format version
				w.Write((byte)0);	// flags: not compressed
				w.Write((uint)(10 + content.Length));
				content.WriteTo(w.BaseStream);
			}
		}

		const string Readers = "Microsoft.Xna.Framework.Content.";

		static uint ParseColour(string[] fields, int index)
		{
			var bare = Bare(fields);
			var fill = bare.Length > index ? bare[index].ToLowerInvariant() : "transparent";
			switch (fill)
			{
				case "transparent": return 0;
				case "white": return 0xFFFFFFFF;
				case "black": return 0xFF000000;
				case "gray": return 0xFF808080;
				case "red": return 0xFF0000FF;
				case "green": return 0xFF00FF00;
				case "blue": return 0xFFFF0000;
				case "yellow": return 0xFF00FFFF;
				case "magenta": return 0xFFFF00FF;
				case "cyan": return 0xFFFFFF00;
			}
			uint rgba;
			if (fill.StartsWith("#") && (fill.Length == 7 || fill.Length == 9)
				&& uint.TryParse(fill.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out rgba))
			{
				if (fill.Length == 7)
					rgba = (rgba << 8) | 0xFF;
				// SurfaceFormat.Color is R, G, B, A in memory, premultiplied.
				uint r = rgba >> 24, g = (rgba >> 16) & 0xFF, b = (rgba >> 8) & 0xFF, a = rgba & 0xFF;
				r = r * a / 255; g = g * a / 255; b = b * a / 255;
				return r | (g << 8) | (b << 16) | (a << 24);
			}
			throw new FormatException("unknown fill " + fill);
		}

		static void WritePixels(BinaryWriter w, int count, uint colour)
		{
			w.Write(count * 4);
			for (var i = 0; i < count; i++)
				w.Write(colour);
		}

		static void WriteTexture2D(string path, string[] fields)
		{
			var bare = Bare(fields);
			var size = bare.Length > 0 ? bare[0].Split('x') : new string[0];
			int width, height;
			if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width <= 0 || height <= 0)
				throw new FormatException("Texture2D needs <width>x<height>");
			var colour = ParseColour(fields, 1);
			WriteXnb(path, new[] { Readers + "Texture2DReader" }, w => WriteTexture(w, width, height, colour));
		}

		static void WriteTexture(BinaryWriter w, int width, int height, uint colour)
		{
			w.Write(0);	// SurfaceFormat.Color
			w.Write(width);
			w.Write(height);
			w.Write(1);	// one mip level
			WritePixels(w, width * height, colour);
		}

		static void WriteTextureCube(string path, string[] fields)
		{
			var size = Number(fields, 0, 0);
			if (size == 0)
				throw new FormatException("TextureCube needs a size");
			var colour = ParseColour(fields, 1);
			WriteXnb(path, new[] { Readers + "TextureCubeReader" }, w =>
			{
				w.Write(0);	// SurfaceFormat.Color
				w.Write(size);
				w.Write(1);	// one mip level
				for (var face = 0; face < 6; face++)
					WritePixels(w, size * size, colour);
			});
		}

		// 16-bit mono PCM at 22050 Hz.
		const int SampleRate = 22050;

		static void WriteSoundEffect(string path, string[] fields)
		{
			var ms = Number(fields, 0, 100);
			var samples = SampleRate * ms / 1000;
			WriteXnb(path, new[] { Readers + "SoundEffectReader" }, w =>
			{
				w.Write(18);	// WAVEFORMATEX
				w.Write((short)1);	// PCM
				w.Write((short)1);	// channels
				w.Write(SampleRate);
				w.Write(SampleRate * 2);	// bytes a second
				w.Write((short)2);	// block align
				w.Write((short)16);	// bits a sample
				w.Write((short)0);
				w.Write(samples * 2);
				w.Write(new byte[samples * 2]);
				w.Write(0);	// loop start
				w.Write(samples);	// loop length
				w.Write(ms);
			});
		}

		static void WriteSong(string path, string[] fields)
		{
			var ms = Number(fields, 0, 1000);
			var name = Path.GetFileName(path);
			using (var ogg = typeof(Program).Assembly.GetManifestResourceStream("silence.ogg"))
			using (var file = File.Create(path + ".ogg"))
				ogg.CopyTo(file);
			WriteXnb(path, new[] { Readers + "SongReader", Readers + "Int32Reader" }, w =>
			{
				w.Write(name + ".ogg");	// beside the .xnb
				w.Write7BitEncodedInt(2);	// the duration, through Int32Reader
				w.Write(ms);
			});
		}

		static void WriteString(string path, string[] fields)
		{
			WriteXnb(path, new[] { Readers + "StringReader" }, w => w.Write(string.Join(" ", fields)));
		}

		// A unit box centred on the origin: 24 VertexPositionNormalTexture vertices, 36 indices, drawn
		// by each mesh named (all share the buffers and the effect).
		static void WriteModel(string path, string[] fields)
		{
			var meshes = (Option(fields, "meshes") ?? "Box").Split(',');
			var readers = new[] { Readers + "ModelReader", Readers + "StringReader", Readers + "VertexBufferReader",
				Readers + "VertexDeclarationReader", Readers + "IndexBufferReader", Readers + "BasicEffectReader" };
			WriteXnb(path, readers, w =>
			{
				w.Write(1u);	// bones
				w.Write7BitEncodedInt(2);
				w.Write("Box");
				WriteIdentity(w);
				w.Write((byte)0);	// no parent
				w.Write(0u);	// no children
				w.Write(meshes.Length);
				foreach (var mesh in meshes)
				{
					w.Write7BitEncodedInt(2);
					w.Write(mesh);
					w.Write((byte)1);	// parent bone: bone 0
					w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0.8660254f);	// bounding sphere
					w.Write7BitEncodedInt(0);	// no tag
					w.Write(1);	// parts
					w.Write(0);	// vertex offset
					w.Write(24);
					w.Write(0);	// start index
					w.Write(12);	// triangles
					w.Write7BitEncodedInt(0);	// no tag
					w.Write7BitEncodedInt(1);	// shared resources: vertex buffer, index buffer, effect
					w.Write7BitEncodedInt(2);
					w.Write7BitEncodedInt(3);
				}
				w.Write((byte)1);	// root bone
				w.Write7BitEncodedInt(0);	// no tag

				w.Write7BitEncodedInt(3);	// VertexBufferReader
				w.Write(32);	// stride
				w.Write(3);
				int[][] elements = { new[] { 0, 2, 0 }, new[] { 12, 2, 3 }, new[] { 24, 1, 2 } };	// offset, format, usage
				foreach (var el in elements)
				{
					w.Write(el[0]); w.Write(el[1]); w.Write(el[2]); w.Write(0);
				}
				w.Write(24u);
				for (var axis = 0; axis < 3; axis++)
					for (var sign = -1; sign <= 1; sign += 2)
						for (var corner = 0; corner < 4; corner++)
						{
							float u = corner == 1 || corner == 2 ? 1 : 0, v = corner >= 2 ? 1 : 0;
							var p = new float[3];
							var n = new float[3];
							p[axis] = 0.5f * sign;
							n[axis] = sign;
							p[(axis + 1) % 3] = u - 0.5f;
							p[(axis + 2) % 3] = (v - 0.5f) * sign;
							foreach (var f in p) w.Write(f);
							foreach (var f in n) w.Write(f);
							w.Write(u); w.Write(v);
						}

				w.Write7BitEncodedInt(5);	// IndexBufferReader
				w.Write(true);	// 16-bit
				w.Write(36 * 2);
				for (var face = 0; face < 6; face++)
					foreach (var i in new[] { 0, 2, 1, 0, 3, 2 })	// clockwise seen from outside
						w.Write((short)(face * 4 + i));

				w.Write7BitEncodedInt(6);	// BasicEffectReader
				w.Write("");	// no texture
				foreach (var f in new[] { 1f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 16f, 1f })	// diffuse, emissive, specular, power, alpha
					w.Write(f);
				w.Write(false);	// vertex colours
			}, 3);
		}

		static void WriteIdentity(BinaryWriter w)
		{
			for (var i = 0; i < 16; i++)
				w.Write(i % 5 == 0 ? 1f : 0f);
		}
	}
}
