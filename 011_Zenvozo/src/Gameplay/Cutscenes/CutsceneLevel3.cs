/*
 * Level 3's intro cutscene locks the camera and queues two dialog lines, added before base
 * Initialize is called.
 */
using IceCream;

namespace Zenvozo.Gameplay.Cutscenes 
{
    public class CutsceneLevel3 : Cutscene
    {
        public CutsceneLevel3(int levelID) : base(levelID) { }

        public override void Initialize()
        {
            Level.Current.SetLockedCameraPosition();
            Actions.Add(new DialogAction("After his adventure on the island, Zenvozo has now arrived "+
"in Denali."));
            Actions.Add(new DialogAction("It seems he traveled there by tying his hairs around a "+ 
"sea turtle and using it as a raft."));
            base.Initialize();
        }  
    }
}
