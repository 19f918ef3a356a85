// Effect placeholders: an .xnb holding MonoGame's MGFX (version 10, OpenGL profile) with the listed
// parameters and pass-through GLSL shaders (see Program.cs for the line form).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ContentStub
{
	static partial class Program
	{
		class Parameter
		{
			public string Name;
			public byte Class, Type, Rows, Columns;	// EffectParameterClass, EffectParameterType
			public int Elements;	// 0: not an array
		}

		static Parameter ParseParameter(string field)
		{
			var colon = field.LastIndexOf(':');
			if (colon <= 0)
				throw new FormatException("an Effect parameter is <name>:<type>, found " + field);
			var p = new Parameter { Name = field.Substring(0, colon) };
			var type = field.Substring(colon + 1).ToLowerInvariant();
			var bracket = type.IndexOf('[');
			if (bracket >= 0)
			{
				if (!type.EndsWith("]") || !int.TryParse(type.Substring(bracket + 1, type.Length - bracket - 2), out p.Elements) || p.Elements <= 0)
					throw new FormatException("bad array size in " + field);
				type = type.Substring(0, bracket);
			}
			p.Rows = p.Columns = 1;
			switch (type)
			{
				case "float": p.Class = 0; p.Type = 3; break;
				case "bool": p.Class = 0; p.Type = 1; break;
				case "int": p.Class = 0; p.Type = 2; break;
				case "texture": case "texture2d": p.Class = 3; p.Type = 7; p.Rows = p.Columns = 0; break;
				case "texture3d": p.Class = 3; p.Type = 8; p.Rows = p.Columns = 0; break;
				case "texturecube": p.Class = 3; p.Type = 9; p.Rows = p.Columns = 0; break;
				case "matrix": p.Class = 2; p.Type = 3; p.Rows = p.Columns = 4; break;
				default:
					if (type.Length == 6 && type.StartsWith("float") && type[5] >= '2' && type[5] <= '4')
					{
						p.Class = 1; p.Type = 3; p.Columns = (byte)(type[5] - '0');
					}
					else if (type.Length == 8 && type.StartsWith("float") && type[6] == 'x'
						&& type[5] >= '1' && type[5] <= '4' && type[7] >= '1' && type[7] <= '4')
					{
						p.Class = 2; p.Type = 3; p.Rows = (byte)(type[5] - '0'); p.Columns = (byte)(type[7] - '0');
					}
					else
						throw new FormatException("unknown Effect parameter type " + type);
					break;
			}
			return p;
		}

		static void WriteEffect(string path, string[] fields)
		{
			// "untinted": the pixel shader leaves out the vertex colour (for an effect whose real
			// shader uses that colour only in part of what it draws).
			var untinted = fields.Contains("untinted");
			var parameters = Bare(fields).Where(f => f != "untinted").Select(ParseParameter).ToList();
			var techniques = fields.Where(f => f.StartsWith("technique=")).Select(f => f.Substring(10).Split('/')).ToList();
			if (techniques.Count == 0)
				techniques.Add(new[] { "Technique1", "Pass1" });

			// The pixel shader samples texture unit 0 through the first 2D texture parameter (one named
			// Texture is added when none is listed); SpriteBatch puts the sprite's texture there.
			var sampled = parameters.FindIndex(p => p.Type == 7 && p.Elements == 0);
			if (sampled < 0)
			{
				parameters.Add(new Parameter { Name = "Texture", Class = 3, Type = 7 });
				sampled = parameters.Count - 1;
			}
			var matrices = Enumerable.Range(0, parameters.Count)
				.Where(i => parameters[i].Class == 2 && parameters[i].Rows == 4 && parameters[i].Columns == 4 && parameters[i].Elements == 0).ToList();

			var mgfx = new MemoryStream();
			using (var w = new BinaryWriter(mgfx, Encoding.UTF8, true))
			{
				// Constant buffers: the vertex shader's matrices, four registers each.
				if (matrices.Count == 0)
					w.Write(0);
				else
				{
					w.Write(1);
					w.Write("vs_uniforms_vec4");
					w.Write((short)(64 * matrices.Count));
					w.Write(matrices.Count);
					for (var i = 0; i < matrices.Count; i++)
					{
						w.Write(matrices[i]);
						w.Write((ushort)(64 * i));
					}
				}

				// Shaders: 0 the pixel shader, 1 the vertex shader when there is one.
				w.Write(matrices.Count == 0 ? 1 : 2);
				// Each effect's shaders end in its own name: MonoGame keeps one GL program for equal
				// shader code, and a second effect would find it linked without its own attributes.
				WriteShader(w, false, PixelShader(untinted) + "// " + path + "\n");
				w.Write((byte)1);	// samplers
				w.Write((byte)0);	// 2D
				w.Write((byte)0);	// texture slot
				w.Write((byte)0);	// sampler slot
				w.Write(false);	// no sampler state of its own
				w.Write("ps_s0");
				w.Write((byte)sampled);
				w.Write((byte)0);	// constant buffers
				w.Write((byte)0);	// attributes
				if (matrices.Count > 0)
				{
					WriteShader(w, true, VertexShader(matrices.Count) + "// " + path + "\n");
					w.Write((byte)0);	// samplers
					w.Write((byte)1);	// constant buffers
					w.Write((byte)0);
					var attributes = new[] { "vs_v0", "vs_v1", "vs_v2" };	// Position, Color, TextureCoordinate
					w.Write((byte)attributes.Length);
					for (var a = 0; a < attributes.Length; a++)
					{
						w.Write(attributes[a]);
						w.Write((byte)a);	// VertexElementUsage
						w.Write((byte)0);	// usage index
						w.Write((short)0);
					}
				}

				w.Write(parameters.Count);
				foreach (var p in parameters)
					WriteParameter(w, p, p.Name, p.Elements);

				w.Write(techniques.Count);
				foreach (var t in techniques)
				{
					w.Write(t[0]);
					w.Write(0);	// annotations
					var passes = t.Length > 1 ? t[1].Split(',') : new[] { "Pass1" };
					w.Write(passes.Length);
					foreach (var pass in passes)
					{
						w.Write(pass);
						w.Write(0);	// annotations
						w.Write(matrices.Count == 0 ? -1 : 1);	// vertex shader; none keeps the device's
						w.Write(0);	// pixel shader
						w.Write(false);	// no blend, depth or rasterizer state of its own
						w.Write(false);
						w.Write(false);
					}
				}
				w.Write(Encoding.ASCII.GetBytes("MGFX"));	// tail
			}

			var body = mgfx.ToArray();
			uint key = 2166136261;	// FNV-1a: MonoGame caches effects by this key
			foreach (var b in body)
				key = (key ^ b) * 16777619;
			var code = new MemoryStream();
			using (var w = new BinaryWriter(code, Encoding.UTF8, true))
			{
				w.Write(Encoding.ASCII.GetBytes("MGFX"));
				w.Write((byte)10);	// format version
				w.Write((byte)0);	// OpenGL profile
				w.Write(key);
				w.Write(body);
			}
			WriteXnb(path, new[] { Readers + "EffectReader" }, w =>
			{
				w.Write((int)code.Length);
				code.WriteTo(w.BaseStream);
			});
		}

		static void WriteParameter(BinaryWriter w, Parameter p, string name, int elements)
		{
			w.Write(p.Class);
			w.Write(p.Type);
			w.Write(name);
			w.Write("");	// semantic
			w.Write(0);	// annotations
			w.Write(p.Rows);
			w.Write(p.Columns);
			w.Write(elements);
			for (var i = 0; i < elements; i++)
				WriteParameter(w, p, "", 0);
			w.Write(0);	// struct members
			if (elements == 0 && p.Class != 3)
				for (var i = 0; i < p.Rows * p.Columns; i++)
					w.Write(0f);	// OpenGL keeps bool and int as floats too
		}

		static void WriteShader(BinaryWriter w, bool vertex, string glsl)
		{
			var bytes = Encoding.ASCII.GetBytes(glsl);
			w.Write(vertex);
			w.Write(bytes.Length);
			w.Write(bytes);
		}

		static string PixelShader(bool untinted)
		{
			return @"#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy)" + (untinted ? "" : " * vFrontColor") + @";
}
";
		}

		static string VertexShader(int matrices)
		{
			var s = new StringBuilder(@"#ifdef GL_ES
precision highp float;
precision mediump int;
#endif
uniform vec4 vs_uniforms_vec4[" + 4 * matrices + @"];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	vec4 p = vs_v0;
");
			for (var m = 0; m < matrices; m++)
				s.AppendFormat("\tp = vec4(dot(p, vs_uniforms_vec4[{0}]), dot(p, vs_uniforms_vec4[{1}]), dot(p, vs_uniforms_vec4[{2}]), dot(p, vs_uniforms_vec4[{3}]));\n",
					4 * m, 4 * m + 1, 4 * m + 2, 4 * m + 3);
			s.Append(@"	gl_Position = p;
	vFrontColor = vs_v1;
	vTexCoord0 = vs_v2;
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
");
			return s.ToString();
		}
	}
}
