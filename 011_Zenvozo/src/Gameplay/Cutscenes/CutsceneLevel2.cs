/*
 * Level 2's intro cutscene locks the camera and queues three dialog lines in display order; they
 * are added before base Initialize is called.
 */
using IceCream;

namespace Zenvozo.Gameplay.Cutscenes 
{
    public class CutsceneLevel2 : Cutscene
    {
        public CutsceneLevel2(int levelID) : base(levelID) { }

        public override void Initialize()
        {
            Level.Current.SetLockedCameraPosition();
            Actions.Add(new DialogAction("Our hairy hero has left the snow of the mountain for the much warmer Fiji.")); 
            Actions.Add(new DialogAction("How did he travel so far and so quickly? "));
            Actions.Add(new DialogAction("Some witnesses have later claimed that they saw him riding "+
                                         "a flying penny-farthing!"));
            base.Initialize();
        }  
    }
}
