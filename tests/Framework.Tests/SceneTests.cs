using Framework;
using Framework.Gfx;
using Framework.Logic;
using Games.Tests;
using Xunit;

namespace FrameworkTests
{
    public class SceneTests
    {
        [Fact]
        public void TerrainBuildsWithABlendMapOfTheHeightMapsSize()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            CTerrain terrain = null;
            r.Do(g =>
            {
                // The track's maps, with its 33x33 light map as the blend map: the last sectors end
                // on the maps' last texel.
                CTerrain.TParams param = new CTerrain.TParams();
                param.mHeightMap = "tracks/11/heightmap";
                param.mLightMap = "tracks/11/lightmap";
                param.mBlendMap = "tracks/11/lightmap";
                param.mLengthX = 3000;
                param.mLengthZ = 3000;
                param.mMaxHeight = 100;
                param.mTexture0 = "textures/grass";
                param.mTextureRepeat = 64;
                param.mShader = "shaders/Terrain";
                terrain = CEngine.GetScene(0).CreateTerrain(param);
            });
            r.Step();
            Assert.Equal(0f, terrain.GetMinHeight());
        }

        [Fact]
        public void EmitterFasterThanOneParticleAMillisecondEmits()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            r.Do(g =>
            {
                // 2000 a second: an emission interval under a millisecond.
                CParticleEmitter.TParams param = new CParticleEmitter.TParams();
                param.mShader = "shaders/Particle";
                param.mTexture = "textures/smoke";
                param.mAlphaBlend = true;
                param.mMaxParticles = 64;
                param.mParticlesPerSecond = 2000;
                param.mParticleDuration = 1.5f;
                param.mParticleDimensions = new TVector2(1, 1);
                param.mScale = 1;
                CParticleEmitter emitter = new CParticleEmitter(1, param);
                emitter.Enable(true);
                emitter.Update(new TTime(16));
                emitter.Update(new TTime(16));
            });
            r.Step();
        }

        [Fact]
        public void PhysicsLoopsDivideTheTimeStepAmongThem()
        {
            // Four passes a step: a body at 10 units a second moves 16 ms' worth in a 16 ms update.
            Framework.Phys.CEngine.Init(new TTime(16), 4);
            Framework.Phys.CBody.TParams param = new Framework.Phys.CBody.TParams();
            param.mShape = Framework.Phys.CBody.EShape.BOX;
            param.mSize = new TVector3(1, 1, 1);
            param.mMass = 1;
            Framework.Phys.CBody body = Framework.Phys.CEngine.CreateBody(param, new TVector3(0, 0, 0), TAngle.Zero());
            body.ApplyImpulse(new TVector3(10, 0, 0));
            // As the game steps it: wait for the last step, start one, wait for it.
            Framework.Phys.CEngine.EndUpdate();
            Framework.Phys.CEngine.BeginUpdate(new TTime(16));
            Framework.Phys.CEngine.EndUpdate();
            Assert.Equal(0.16f, body.GetPosition().mX, 3);
        }
    }
}
