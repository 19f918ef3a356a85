/*
 * Loads named sound samples from an XML file and hands them out by name. Read passes "Sound" to
 * the base reader, and each node reaches OnReadNode, which builds a CSample from its attributes
 * using the shared ContentManager. Samples that name the same group receive the same CGroup
 * instance, which is created on first use, so SetGroupVolume on that name reaches all of them.
 */
using Microsoft.Xna.Framework.Content;

namespace Framework.Audio {
	internal class CSampleDictionary : CXmlFile {
		//-----------------------------------------------------
		private CDictionary<string, CSample> mDict;//samples indexados por nombre
		private CDictionary<string, CGroup> mGroups;//grupos indexados por nombre
		private ContentManager mContent;
		//-----------------------------------------------------
		internal CSampleDictionary(string fileName, ContentManager content)
			: base(fileName) {
			
			mDict = new CDictionary<string,CSample>();
			mGroups = new CDictionary<string, CGroup>();
			mContent = content;
		}
		//-----------------------------------------------------
		internal void Read() {
			Read("Sound");
		}
		//-----------------------------------------------------
		protected override void OnReadNode() {
			string nodeName = GetStringAttrib("Name");
			CSample.TParams param;
			param.mFileName = GetStringAttrib("FileName");
			// Volume is clamped into 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
			param.mVolume = CMathUtils.Clamp(GetFloatAttrib("Volume"), 0f, 1f);
			param.mLoop = GetBoolAttrib("Loop", false);
			param.mGroup = GetGroup(GetStringAttrib("Group"));
			param.mRadius = GetFloatAttrib("Radius");
			mDict.Add(nodeName, new CSample(param, mContent));
		}
		//-----------------------------------------------------
		internal CSample GetSample(string key) {
			// Stays null when the key is absent, so callers get null for unknown names.
			CSample result = null;
			mDict.Get(key, out result);
			return result;
		}
		//-----------------------------------------------------
		private CGroup GetGroup(string name) {
			CGroup g = null;
			if (!mGroups.Get(name, out g)) {
				//no existe, lo creamos
				g = new CGroup();
				mGroups.Add(name, g);
			}
			return g;
		}
		//-----------------------------------------------------
		internal void SetGroupVolume(string name, float volume) {
			CGroup g = null;
			// A name that no sample used has no group, so the call does nothing for it.
			if (mGroups.Get(name, out g)) {
				g.SetVolume(volume);
			}
		}
	}
}
