// The hero's rules: what the attacks cost, how damage and death come, and what a death costs.
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zenvozo;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Actors;
using Zenvozo.Gameplay.Collisions;

public class ActorTests
{
    [Fact]
    public void AnAttackBeyondTheHairEnergyHurtsTheHeroAndLocksHisInput()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel(floor: true);
        // Fifteen energy covers the X attack, which the next assert expects to cost 8 to 10 and
        // leave 5 to 7. That remainder is too little for the Y attack that follows.
        r.Do(g => hero.HairNergy = 15);

        r.Press(Buttons.X);
        Assert.InRange(hero.HairNergy, 5, 7);
        Assert.Equal(hero.MaxHealth, hero.Health);
        // Waits, for at most 60 frames, until the first attack gives input back, so that the Y
        // press lands on a hero who can act.
        Assert.True(r.StepUntil(g => hero.IsInputEnabled, 60));
        r.Press(Buttons.Y);

        // The overdrawn Y attack still starts. It costs one point of health, drains the energy to
        // 0 or 1, and leaves the hero locked and unhurtable.
        Assert.Equal(ActorStates.Attack2, hero.CurrentState);
        Assert.Equal(hero.MaxHealth - 1, hero.Health);
        Assert.InRange(hero.HairNergy, 0, 1);
        Assert.False(hero.IsInputEnabled);
        Assert.False(hero.CanBeHurt);
    }

    [Fact]
    public void AnEnemyTouchingTheHeroHurtsHimByItsCollisionPower()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel(floor: true);
        // The bear is made outside Do so that its CollisionPower can be read in the assert below.
        BearComponent bear = new BearComponent();

        r.Do(g =>
        {
            // Placed 60 units right of and 40 above the hero, so the two touch within the 120
            // frames allowed below.
            CompositeEntity enemy = new CompositeEntity { Name = "Bear", Position = hero.Owner.Position + new Vector2(60, -40) };
            enemy.Components.Add(bear);
            Level.Current.Scene.RegisterSceneItem(enemy);
        });

        // The check runs on the first frame health drops, so exactly one hit of CollisionPower is
        // expected.
        Assert.True(r.StepUntil(g => hero.Health < hero.MaxHealth, 120));
        Assert.Equal(hero.MaxHealth - bear.CollisionPower, hero.Health);
        Assert.False(hero.CanBeHurt);
        Assert.False(hero.IsInputEnabled);
    }

    [Fact]
    public void AHeroKilledInTheAirDiesAfterTheCountdownAndTheBlackFrameTakesALife()
    {
        using var r = Play.Start();
        // No floor is placed, so the hero is in the air when he is killed.
        ZenvozoActorComponent hero = r.ToLevel();
        // One life means this death brings Lives to 0 rather than below it, which would open the
        // continue menu instead.
        r.Do(g => g.Lives = 1);

        // Damage equal to MaxHealth is enough to kill.
        r.Do(g => hero.Hurt(hero.MaxHealth, 0));
        // The Death state must not arrive within the first 60 frames, but must arrive within the
        // next 60. This pins the countdown to between 61 and 120 frames.
        r.Step(60);
        Assert.NotEqual(ActorStates.Death, hero.CurrentState);
        Assert.True(r.StepUntil(g => hero.CurrentState == ActorStates.Death, 60));
        // The life is taken later, when the FadeDeath template that Play.Start registers passes
        // its "black" key frame.
        Assert.True(r.StepUntil(g => g.Lives == 0, 120));

        // After the lost life the hero is alive again at level 1's spawn point, and play returns
        // to InLevel.
        Assert.True(hero.IsAlive);
        Assert.Equal(Level.GetSpawnPos(1), hero.Owner.Position);
        Assert.True(r.Reach(GameState.InLevel));
    }

    [Fact]
    public void AHoleKillsTheHeroWithoutHisDeathMoan()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel();

        r.Do(g =>
        {
            // The hole lies 400 units below the hero and is scaled 2000 by 100, so the falling
            // hero meets it wherever he drifts.
            Sprite hole = new Sprite { Name = "Hole", Position = hero.Owner.Position + new Vector2(0, 400), Scale = new Vector2(2000, 100) };
            hole.Components.Add(new HoleComponent());
            Level.Current.Scene.RegisterSceneItem(hole);
        });

        Assert.True(r.StepUntil(g => !hero.IsAlive, 120));
        // A death by the hole is expected to set DisableDeathMoan.
        Assert.True(hero.DisableDeathMoan);
    }
}
