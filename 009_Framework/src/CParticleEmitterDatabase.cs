/*
 * Loads particle emitter presets from an XML file into a dictionary keyed by name, and hands them
 * out as emitter parameters. Read walks the nodes named ParticleEmitter and the base reader calls
 * OnReadNode for each one, which builds a record from that node's attributes. Callers fetch a
 * record with GetRecord and then call CopyToEmitterParams to fill an emitter's settings.
 */
using Framework;

public class CParticleEmitterDatabase : CXmlFile
{
	#region [ Nested Types ]

	public struct TRecord
	{
		public string mShader;
		public string mTexture;
		public bool mAlphaBlend;
		public int mMaxParticles;
		public int mParticlesPerSecond;
		public float mParticleDuration;
		public float mParticleWidth;
		public float mParticleHeight;
		public float mGravity;
		public float mRadius;
		public float mScale;

		public void CopyToEmitterParams(ref Framework.Logic.CParticleEmitter.TParams param)
		{
			param.mShader = mShader;
			param.mTexture = mTexture;
			param.mAlphaBlend = mAlphaBlend;
			param.mMaxParticles = mMaxParticles;
			param.mParticlesPerSecond = mParticlesPerSecond;
			param.mParticleDuration = mParticleDuration;
			// The record keeps width and height as separate floats, and they are joined into one
			// two-component size only here.
			param.mParticleDimensions = new TVector2(mParticleWidth, mParticleHeight);
			param.mGravity = mGravity;
			param.mRadius = mRadius;
			param.mScale = mScale;
		}
	}

	#endregion

	#region [ Fields ]

	private CDictionary<string, TRecord> mDB;

	#endregion

	#region [ Creation and Destruction ]

	public CParticleEmitterDatabase(string fileName)
		: base(fileName)
	{
		mDB = new CDictionary<string, TRecord>();
	}

	#endregion

	#region [ Setters and Getters ]

	public void Read()
	{
		// The dictionary stays empty until this runs, so it must come before any GetRecord call.
		base.Read("ParticleEmitter");
	}

	#endregion

	#region [ Actions ]

	protected override void OnReadNode()
	{
		TRecord rec = new TRecord();

		// Name becomes the lookup key, as in the car's "Smoke" request.
		string identifier = GetStringAttrib("Name");
		rec.mShader = GetStringAttrib("Shader");
		rec.mTexture = GetStringAttrib("Texture");
		// AlphaBlend is the only attribute read with an explicit fallback value, which is false.
		rec.mAlphaBlend = GetBoolAttrib("AlphaBlend", false);
		rec.mMaxParticles = GetIntAttrib("MaxParticles");
		rec.mParticlesPerSecond = GetIntAttrib("ParticlesPerSecond");
		rec.mParticleDuration = GetFloatAttrib("ParticleDuration");
		rec.mParticleWidth = GetFloatAttrib("ParticleWidth");
		rec.mParticleHeight = GetFloatAttrib("ParticleHeight");
		rec.mGravity = GetFloatAttrib("Gravity");
		rec.mRadius = GetFloatAttrib("Radius");
		rec.mScale = GetFloatAttrib("Scale");

		mDB.Add(identifier, rec);
	}

	public TRecord GetRecord(string key)
	{
		TRecord rec;
		mDB.Get(key, out rec);
		return rec;
	}
	#endregion
}
