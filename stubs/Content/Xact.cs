// XACT placeholders: the settings (.xgs), a wave bank of one silent wave (.xwb) and a sound bank whose
// cues all play it (.xsb), in the layouts MonoGame's AudioEngine, WaveBank and SoundBank read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ContentStub
{
	static partial class Program
	{
		const byte ZeroDecibels = 0xB4;

		static string[] List(string[] fields, string key)
		{
			var value = Option(fields, key);
			return value == null ? new string[0] : value.Split(',', StringSplitOptions.RemoveEmptyEntries);
		}

		static string WaveBankName(string[] entry)
		{
			return Option(entry.Skip(2).ToArray(), "name") ?? Path.GetFileNameWithoutExtension(entry[0]);
		}

		static void WriteAudioEngine(string path, string[] fields)
		{
			var categories = new[] { "Global", "Default", "Music" }.Concat(List(fields, "categories")).Distinct().ToList();
			// name, flags (1 public, 4 cue instance), initial value, minimum, maximum; XACT always has the first ones.
			var variables = new List<Tuple<string, byte, float, float, float>>
			{
				Tuple.Create("SpeedOfSound", (byte)1, 343.5f, 0f, 1000000f),
				Tuple.Create("Distance", (byte)5, 0f, 0f, 1000000f),
				Tuple.Create("DopplerPitchScalar", (byte)5, 1f, 0f, 4f),
				Tuple.Create("OrientationAngle", (byte)5, 0f, -180f, 180f),
				Tuple.Create("NumCueInstances", (byte)5, 0f, 0f, 1024f),
				Tuple.Create("AttackTime", (byte)5, 0f, 0f, 80000f),
				Tuple.Create("ReleaseTime", (byte)5, 0f, 0f, 80000f),
			};
			foreach (var v in List(fields, "variables"))
				variables.Add(Tuple.Create(v, (byte)1, 0f, -1000000f, 1000000f));
			foreach (var v in List(fields, "cuevariables"))
				variables.Add(Tuple.Create(v, (byte)5, 0f, -1000000f, 1000000f));

			const int header = 77;
			var catsOffset = header;
			var varsOffset = catsOffset + 10 * categories.Count;
			var catNamesOffset = varsOffset + 13 * variables.Count;
			var varNamesOffset = catNamesOffset + categories.Sum(c => Encoding.UTF8.GetByteCount(c) + 1);
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("XGSF"));
				w.Write((ushort)46);	// tool version
				w.Write((ushort)42);	// format version
				w.Write((ushort)0);	// crc
				w.Write(0L);	// last modified
				w.Write((byte)1);	// platform
				w.Write((ushort)categories.Count);
				w.Write((ushort)variables.Count);
				w.Write((ushort)0);
				w.Write((ushort)0);
				w.Write((ushort)0);	// RPC curves
				w.Write((ushort)0);	// DSP presets
				w.Write((ushort)0);	// DSP parameters
				w.Write(catsOffset);
				w.Write(varsOffset);
				w.Write(0);
				w.Write(0);	// category name index
				w.Write(0);
				w.Write(0);	// variable name index
				w.Write(catNamesOffset);
				w.Write(varNamesOffset);
				w.Write(0);	// RPC curves
				w.Write(0);	// DSP presets
				w.Write(0);	// DSP parameters
				foreach (var c in categories)
				{
					w.Write((byte)0xFF);	// no instance limit
					w.Write((ushort)0);	// fade in
					w.Write((ushort)0);	// fade out
					w.Write((byte)0);	// instance flags
					w.Write((ushort)0);
					w.Write(ZeroDecibels);
					w.Write((byte)(c == "Music" ? 3 : 2));	// public; background music
				}
				foreach (var v in variables)
				{
					w.Write(v.Item2);
					w.Write(v.Item3);
					w.Write(v.Item4);
					w.Write(v.Item5);
				}
				foreach (var name in categories.Concat(variables.Select(v => v.Item1)))
				{
					w.Write(Encoding.UTF8.GetBytes(name));
					w.Write((byte)0);
				}
			}
		}

		// One wave: 50 ms of silence, 16-bit mono PCM.
		static void WriteWaveBank(string path, string name)
		{
			var dataLength = SampleRate / 20 * 2;
			const int header = 52, bankData = 96, entry = 24;
			var dataOffset = header + bankData + entry;
			var format = 0 | (1 << 2) | (SampleRate << 5) | (2 << 23) | (1 << 31);	// PCM, mono, rate, block align 2, 16 bits
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("WBND"));
				w.Write(46);	// version
				w.Write(44);	// header version
				int[] segments = { header, bankData, header + bankData, entry, 0, 0, 0, 0, dataOffset, dataLength };
				foreach (var s in segments)
					w.Write(s);
				w.Write(0);	// flags
				w.Write(1);	// entries
				var bankName = new byte[64];
				Encoding.UTF8.GetBytes(name, 0, Math.Min(name.Length, 63), bankName, 0);
				w.Write(bankName);
				w.Write(entry);	// entry metadata size
				w.Write(0);	// entry name size
				w.Write(4);	// alignment
				w.Write(0);	// compact format
				w.Write(0L);	// build time
				w.Write(0);	// flags and duration
				w.Write(format);
				w.Write(0);	// offset in the wave data
				w.Write(dataLength);
				w.Write(0);	// loop start
				w.Write(0);	// loop length
				w.Write(new byte[dataLength]);
			}
		}

		static void WriteSoundBank(string path, string[] fields, string defaultWaveBank)
		{
			var cues = Bare(fields);
			if (cues.Length == 0)
				throw new FormatException("SoundBank needs its cue names");
			var waveBank = Option(fields, "wavebank") ?? defaultWaveBank;
			var cueNames = cues.SelectMany(c => Encoding.UTF8.GetBytes(c).Concat(new byte[] { 0 })).ToArray();
			const int header = 74, sound = 12;
			var waveBankNamesOffset = header;
			var cueNamesOffset = waveBankNamesOffset + 64;
			var cuesOffset = cueNamesOffset + cueNames.Length;
			var soundsOffset = cuesOffset + 5 * cues.Length;
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("SDBK"));
				w.Write((ushort)46);	// tool version
				w.Write((ushort)43);	// format version
				w.Write((ushort)0);	// crc
				w.Write(0L);	// last modified
				w.Write((byte)1);	// platform
				w.Write((ushort)cues.Length);	// simple cues
				w.Write((ushort)0);	// complex cues
				w.Write((ushort)0);
				w.Write((ushort)cues.Length);	// all cues
				w.Write((byte)1);	// wave banks
				w.Write((ushort)1);	// sounds
				w.Write((ushort)cueNames.Length);
				w.Write((ushort)0);
				w.Write(cuesOffset);
				w.Write(0);	// complex cues
				w.Write(cueNamesOffset);
				w.Write(0);
				w.Write(0);	// variation tables
				w.Write(0);
				w.Write(waveBankNamesOffset);
				w.Write(0);	// cue name hash table
				w.Write(0);	// cue name hash values
				w.Write(soundsOffset);
				var bankName = new byte[64];
				Encoding.UTF8.GetBytes(waveBank, 0, Math.Min(waveBank.Length, 63), bankName, 0);
				w.Write(bankName);
				w.Write(cueNames);
				foreach (var c in cues)
				{
					w.Write((byte)0);	// flags
					w.Write(soundsOffset);	// every cue plays the one sound
				}
				w.Write((byte)0);	// a simple sound: one wave, no RPC or DSP
				w.Write((ushort)1);	// category Default
				w.Write(ZeroDecibels);
				w.Write((short)0);	// pitch
				w.Write((byte)0);	// priority
				w.Write((ushort)0);	// filter
				w.Write((ushort)0);	// track
				w.Write((byte)0);	// wave bank
			}
		}
	}
}
