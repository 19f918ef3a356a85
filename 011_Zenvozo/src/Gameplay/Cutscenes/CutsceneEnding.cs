/*
 * Scripts the closing cutscene. The camera starts at X 768, where zenvozo talks. A bloom covers
 * swapping zenvozo for harold2 at the same spot, and the camera then moves to harold at X -3246
 * for the final lines. Scene items are copied, positioned and registered, and both bloom
 * animations are stopped at once, before the steps are queued.
 */
using Microsoft.Xna.Framework;
using IceCream;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
    public class CutsceneEnding : Cutscene
    {
        public CutsceneEnding( int levelID )
            : base( levelID )
        {
        }

        CompositeEntity zenvozo;
        CompositeEntity harold;
        CompositeEntity harold2;
        PostProcessAnimation bloomStart;
        PostProcessAnimation bloomStop;

        public override void Initialize()
        {
            var corner = new Vector2( 768, 0 );
            Level.Current.Scene.ActiveCameras[0].Position = corner;

            zenvozo = Scene.CreateCopy<CompositeEntity>( "Zenvozo" );
            // The copy keeps its visuals but none of the template's components, so only the
            // cutscene steps drive it.
            zenvozo.Components.Clear();
            harold = Scene.CreateCopy<CompositeEntity>( "Harold" );
            harold2 = Scene.CreateCopy<CompositeEntity>( "Harold" );
            bloomStart = Scene.CreateCopy<PostProcessAnimation>( "TransformationBloomStart" );
            bloomStop = Scene.CreateCopy<PostProcessAnimation>( "TransformationBloomStop" );

            harold.Position          = new Vector2( -3246 , 75 );
            harold2.Position         = new Vector2( 600 , 54 );
            // harold2 shares zenvozo's position so that swapping their visibility reads as a
            // transformation.
            harold2.Visible = false;
            zenvozo.Position     = new Vector2( 600 , 54 );       

            Scene.RegisterSceneItem( harold );
            Scene.RegisterSceneItem( harold2 );
            Scene.RegisterSceneItem( zenvozo );
            Scene.RegisterSceneItem( bloomStart );
            Scene.RegisterSceneItem( bloomStop );

            // Both blooms are stopped right after registration; from here on, only the PPAction
            // steps refer to them.
            bloomStart.Stop();
            bloomStop.Stop();

            // The order of Actors matters: the actions below use index 0 for harold, 1 for
            // zenvozo and 2 for harold2.
            Actors.Add( harold );
            Actors.Add( zenvozo );
            Actors.Add( harold2 );

            // The first two steps put both Harolds into Idle2 before the dialog begins.
            Actions.Add( new ActorAction( Actors[2], "Idle2", 0, 1, "Idle2" ) );
            Actions.Add( new ActorAction( Actors[0], "Idle2", 0, 1, "Idle2" ) );
            Actions.Add( new ActorAction( Actors[1], "Idle", 0, 60 ) );
            Actions.Add( new ActorAction( Actors[1], "SpiritAppear2", 0, 60 ) );
            Actions.Add( new ActorAction( Actors[1], "SpiritTalks", 1, 30, "" ) );
            Actions.Add( new DialogAction( "\"You did it! You've found all the Dapper Musk scents!\"" ) );
            Actions.Add( new ActorAction( Actors[1], "SpiritTalks", 1, 30, "" ) );
            Actions.Add( new DialogAction( "\"Mmmmmh this smell... It's the smell of freedom!\"" ) );
            Actions.Add( new DialogAction( "\"So long Zenvozo, and thanks for all the deodorants!\"" ) );
            Actions.Add( new ActorAction( Actors[1], "SpiritTalks", 1, 30, "" ) );
            // From here the bloom starts, harold2 appears as zenvozo hides, the start bloom is
            // hidden and the stop bloom runs. Cutscene.Update runs the visibility steps back to
            // back so the swap happens within a frame.
            Actions.Add( new PPAction( bloomStart , 0 , 10 ) );
            Actions.Add( new ItemVisibilityAction( harold2 , true ) );
            Actions.Add( new ItemVisibilityAction( zenvozo , false ) );
            Actions.Add( new ItemVisibilityAction( bloomStart , false ) );
            Actions.Add( new PPAction( bloomStop , 0 , 0 ) );
            Actions.Add( new ActorAction(Actors[2], "CutsceneC", 60, 60, "Idle2" ) );
            Actions.Add( new DialogAction( "\"Finally, I'm back to my old self. What a relief.\"" ) );
            Actions.Add( new DialogAction( "\"Now I must hurry back to our chalet, before my sweet Elizabeth begins to worry.\"" ) );
            Actions.Add( new ActorAction( Actors[2], "Idle2", 0, 60, "Idle2" ) );
            // The camera moves to X -3000, near harold at -3246, for the remaining steps.
            Actions.Add( new CameraAction( new Vector2( -3000, 0 ), Scene ) );
            Actions.Add( new DialogAction( "\"Darling? I'm home!\"" ) );
            Actions.Add( new ActorAction( Actors[0], "Idle2", 0, 60, "Idle2" ) );
            Actions.Add( new ActorAction( Actors[0], "Surprised", 0, 160, "Surprised" ) );
            Actions.Add( new DialogAction( "\"HEAVENS !!!\"" ) );
            Actions.Add( new ActorAction( Actors[0], "Surprised", 0, 100, "Surprised" ) );
            Actions.Add( new DialogAction( "\"My sweet Elizabeth, you must forgive me...\"" ) );
            Actions.Add( new DialogAction( "\"as I have forgotten to buy milk for our tea!\"" ) );
            Actions.Add( new ActorAction( Actors[0], "Idle2", 0, 200, "Idle2" ) );
            Actions.Add( new DialogAction( "FIN" ) );

            // Runs after the script is built; it sets up the dialog items, the old-movie effect
            // and the audio.
            base.Initialize();
        }
    }
}
