/*
 * Scripts the opening story cutscene as an ordered list of actions: actor animations, dialogue
 * lines, post-process bloom, visibility swaps and a camera move. Initialize copies the Harold and
 * Zenvozo entities and two bloom animations, registers them with the scene, and fills Actors and
 * Actions. Only then does it call base.Initialize. The transformation happens in place: under the
 * bloom, the hidden Zenvozo copy is shown at Harold's spot and Harold is hidden. OnEnd flags every
 * copy for deletion.
 */
using System.Linq;
using Zenvozo.Gameplay.Actors;
using IceCream.Drawing;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using IceCream.Common;
namespace Zenvozo.Gameplay.Cutscenes
{
    public class CutsceneLevel1 :Cutscene
    {      
    
        /// <summary>
        /// The level id is passed straight to the base cutscene.
        /// </summary>
        public CutsceneLevel1(int levelID)
            :base(levelID)
        {
        }

        /// <summary>
        /// These copies are created in Initialize and flagged for deletion in OnEnd, so they are
        /// null until Initialize has run.
        /// </summary>
        private CompositeEntity zenvozo;
        private CompositeEntity harold;

        private PostProcessAnimation bloomStart;
        private PostProcessAnimation bloomStop;

        public override void Initialize()
        {
           
            // Moves the first active camera to X = -3000, near the -3246 where both actors stand,
            // well away from the (0,0) that the closing CameraAction targets.
            Vector2 cameraOffset = new Vector2(-3000,0);
            Level.Current.Scene.ActiveCameras[0].Position = cameraOffset;

            // Works on copies of the named scene items, which is what lets OnEnd delete them
            // afterwards.
            this.zenvozo = this.Scene.CreateCopy<CompositeEntity>("Zenvozo");
            // Clears the Zenvozo copy's components, so this entity is animated only by the script.
            this.zenvozo.Components.Clear();
    
            this.harold = this.Scene.CreateCopy<CompositeEntity>("Harold");

            this.bloomStart = this.Scene.CreateCopy<PostProcessAnimation>("TransformationBloomStart");
            this.bloomStop = this.Scene.CreateCopy<PostProcessAnimation>("TransformationBloomStop");
     
            // Harold and Zenvozo share one position, so swapping their visibility looks like a
            // change in place.
            harold.Position = new Vector2(-3246, 75);

            this.zenvozo.Position = new Vector2(-3246, 75);
            // The Zenvozo copy waits hidden in a crouched idle pose until the visibility swap
            // reveals it.
            this.zenvozo.Visible = false;
            this.zenvozo.PlayAnimation("CrouchedIdle");

            // All four copies are registered before the bloom animations are stopped and before
            // any action refers to them.
            this.Scene.RegisterSceneItem(this.harold);
            this.Scene.RegisterSceneItem(zenvozo);
            this.Scene.RegisterSceneItem(bloomStart);
            this.Scene.RegisterSceneItem(bloomStop);

            // Both bloom animations are stopped straight away, so neither plays until its PPAction
            // in the script.
            this.bloomStart.Stop();
            this.bloomStop.Stop();

            // Order matters: the script uses Actors[0] for Harold and Actors[1] for Zenvozo.
            this.Actors.Add(harold);
            this.Actors.Add(zenvozo);
         
            // SCRIPT ZENVOZO
            this.Actions.Add(new ActorAction(Actors[0], "Idle", 0, 10));
            this.Actions.Add(new DialogAction(@"Meet Harold, a gentleman spending a vacation on the Matterhorn mountain with his lovely wife"));
            this.Actions.Add(new ActorAction(Actors[0], "LookDownAndUp", 0, 60));
            this.Actions.Add(new DialogAction(@"""Darned! I am out of milk already! | I must not forget to buy some today."""));
            this.Actions.Add(new ActorAction(Actors[0], "Drink", 30, 120));
            this.Actions.Add(new DialogAction(@"""Oh! | What a shame, there's a hair in my tea cup."""));
            this.Actions.Add(new ActorAction(Actors[0], "LookDown", 0, 60, ""));
            this.Actions.Add(new ActorAction(Actors[0], "Transformation", 0, 80, ""));
            this.Actions.Add(new DialogAction(@"""Well now, this is quite disturbing, I am feeling excruciating pain."""));
            this.Actions.Add(new ActorAction(Actors[0], "Transformation2", 0, 60, ""));
            // The transformation runs in this order: start the bloom, swap which entity is
            // visible, hide the start bloom, then play the stop bloom.
            this.Actions.Add(new PPAction(bloomStart, 0, 10));
            // Zenvozo is shown before Harold is hidden so no frame has neither on screen.
            this.Actions.Add(new ItemVisibilityAction(this.zenvozo, true));
            this.Actions.Add(new ItemVisibilityAction(harold, false));
            this.Actions.Add(new ItemVisibilityAction(bloomStart, false));
            this.Actions.Add(new PPAction(bloomStop, 0, 0));
            // From here on every ActorAction targets Actors[1], the Zenvozo copy, which plays both
            // the talking and the spirit animations.
            this.Actions.Add(new ActorAction(Actors[1], "CutsceneA", 120, 60, ""));
            this.Actions.Add(new DialogAction(@"""Heavens! I have been rendered quite ugly! This is a disaster!"""));           
            this.Actions.Add(new ActorAction(Actors[1], "SpiritAppear", 1, 60, ""));
            this.Actions.Add(new ActorAction(Actors[1], "CutsceneB", 1, 1, ""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 1, 30, ""));
            this.Actions.Add(new DialogAction(@"""On the contrary, I find you quite manly."""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""A perfect combination of a gentleman and a hairy macho man!"""));
            this.Actions.Add(new DialogAction(@"""Therefore, I shall name you... Zenvozo!"""));
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""And who would you be? | May I know what business you have in my chest hairs?"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""I am the Spirit of Manliness, and I am now part of you, as you've guzzled me"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""But fear not! For I have given you super-human powers and heightened senses!"""));
            this.Actions.Add(new DialogAction(@"""You are now able to control and extend your body hairs as you please..."""));
            this.Actions.Add(new DialogAction(@"""and let me tell you my friend, with this body you are invincible! Nothing can hurt you!"""));  
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""That's all very well, but I cannot let my sweet Elizabeth see me like this!"""));
            this.Actions.Add(new DialogAction(@"""So if you please, revert me to my previous form at once"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""I'm afraid I can't do that, as there is only one way to get rid of me..."""));
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""What do I have to do?"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""Many, many years ago I was a human, and had founded my own company: 'LanvaVik' """));         
            this.Actions.Add(new DialogAction(@"""My goal was to bring the freshest scent to all the stinking people of our planet"""));
            this.Actions.Add(new DialogAction(@"""Unfortunately I was killed during this extremely noble mission"""));
            this.Actions.Add(new DialogAction(@"""And my spirit will never find rest until I've harvested all the scents..."""));
            this.Actions.Add(new DialogAction(@"""from the four freshest places in the world!"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""The first place is quite conviently here, the snowy Matterhorn mountain,"""));                                    
            this.Actions.Add(new DialogAction(@"""then there is the island paradise of Fiji, the wild lands of Denali,"""));
            this.Actions.Add(new DialogAction(@"""and finally, the mythical Cyprus"""));
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""And I assume that you would like me to find those scents for you?"""));
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""But what if I refuse? Maybe you will just go away!"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""Well, remember that I've mentioned heightened senses?"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));           
            this.Actions.Add(new DialogAction(@"""Your sense of smell is now so powerful, you could pick up any smell from miles away"""));
            this.Actions.Add(new DialogAction(@"""Unfortunately you now also suffer from super-human sweating..."""));
            this.Actions.Add(new DialogAction(@"""and while you can't exactly be hurt, you will soon pass out from your own vile stench!"""));
            this.Actions.Add(new ActorAction(Actors[1], "SpiritTalks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""I'm sorry Old Bean but you don't really have much of a choice"""));
            this.Actions.Add(new ActorAction(Actors[1], "Talks", 10, 60, ""));
            this.Actions.Add(new DialogAction(@"""Dagnabbit! You scoundrel! This is not a gift, it's a curse..."""));
            this.Actions.Add(new DialogAction(@"""I will help you, but let's depart before my sweet Elizabeth wakes up"""));
            // Targets the camera at (0,0), away from the -3000 start offset, before the closing
            // narration.
            this.Actions.Add(new CameraAction(new Vector2(0, 0), Scene));
            this.Actions.Add(new DialogAction(@"And so began the epic journey of our hairy gentleman..."));
      
            // The script ends on two narration lines with no actor action after them.
            this.Actions.Add(new DialogAction(@"For your convenience, the next parts of our tale have been colorized."));
        
           
            // base.Initialize is called last, after Actors and Actions are fully populated.
            base.Initialize();
        }

        public override void OnEnd()
        {
            // The chained assignment sets the deletion flag on all four scene copies before the
            // base cleanup runs.
            this.zenvozo.MarkForDelete = this.harold.MarkForDelete =
                this.bloomStart.MarkForDelete = this.bloomStop.MarkForDelete = true;
           
            base.OnEnd();
        }

    }
}
