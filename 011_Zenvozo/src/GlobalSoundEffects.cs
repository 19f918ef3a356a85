/*
 * Sound effects played through GM_Game.PlaySound, grouped into menu, intro, player, boss, animal
 * and miscellaneous sounds. Bosses play theirs from animation keyframes or attack patterns.
 */
namespace Zenvozo
{
    public enum GlobalSoundEffects
    {
        // MENU STUFF
        MenuHighlight,
        MenuSelection,
        CountdownBeep,
        CountdownLongBeep,
        ProjectorOff,
        ProjectorRunning,
    
        // LANVAVIK SOUNDS
        LanvaVik,
        LanvaVikFull,
        ProductWoosh,
        LabelFadeIn,
   
        //ZENVOZO SOUNDS
        GM_ArmpitEvasion,
        GM_MustacheWhip,
        GM_HairsAttack,
        GM_HairImpact,
        GM_FootStep1,
        GM_FootStep2,
        GM_Landing,
        GM_FootStepSnow1,
        GM_FootStepSnow2,
        GM_LandingSnow,
        GM_DeathMusic,
        GM_Death,
        GM_Hurt1,
        GM_Hurt2,
        GM_Hurt3,

        // BOSS STUFF
        YetiLanding,
        YetiIntro,
        YetiAttack,
        YetiDeath,

        SkunkIntro,
        SkunkDeath,
        SkunkAttack,
        SkunkShout,

        SharkAttack,
        SharkIntro,
        /// <summary>
        /// The shark plays this with an extra 0.7 argument on its death keyframe and with no extra
        /// argument when it dives in patterns 2 and 3.
        /// </summary>
        SharkShout,

        MinotaurAttack,
        MinotaurDeath,
        MinotaurIntro,

        // ANIMAL SOUNDS
        EagleActivation,
        ParrotActivation,
        MountainGoatActivation,

        //MISC
        BearAttack,
        BearDeath,

        Falling,
        AirWave,
        Error
    }
}
