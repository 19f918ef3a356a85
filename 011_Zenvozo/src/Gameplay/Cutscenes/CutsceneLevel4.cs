/*
 * Scripts a two-line narration cutscene: the camera is locked at the level's position, two dialog
 * steps are queued, and the base class sets them up and runs them.
 */
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
    public class CutsceneLevel4 : Cutscene
    {
        public CutsceneLevel4( int levelID )
            : base( levelID )
        {
        }

        public override void Initialize()
        {
            Level.Current.SetLockedCameraPosition();
            Actions.Add( new DialogAction( "Zenvozo just set foot on his final destination, Cyprus." ) );
            Actions.Add( new DialogAction( "The air is heavy around him, as if a big fight was coming..." ) );
            
            base.Initialize();
        }
    }
}
