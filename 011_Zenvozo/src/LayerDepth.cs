namespace Zenvozo
{
    /// <summary>
    /// Drawing layers that GM_Game fixes to the screen (zero parallax) for every scene; the levels
    /// set the parallax of layers 3 to 10 themselves.
    /// </summary>
    public enum LayerDepth
    {
        Background,
        Parallax,
        Terrain
    }
}
