/*
 * Steps for playing, fading out, pausing, setting and fading in songs.
 */
namespace The7Strains
{
    enum AutoPlayStep
    {
        PlaySong,
        FadeSongOut,
        Pause,
        SetSong,
        FadeSongIn
    }
}
