namespace The7Strains
{
    /// <summary>
    /// Suggested Values Debriefing
    /// VerySlow = 0.5 * (default speeds below)
    /// Slow = 0.75 * (default speeds below)
    /// Normal = 1 * (default speeds below)
    /// Fast = 1.25 * (default speeds below)
    /// VeryFast = 1.5 * (default speeds below)
    /// </summary>
    public enum StrainSpeed
    {
        /// <summary>
        /// VerySlow to VeryFast multiply movement speed by 0.5, 0.75, 1, 1.25 and 1.5, and change
        /// animation delays the opposite way.
        /// </summary>
        VerySlow,
        Slow,
        Normal,
        Fast,
        VeryFast,
    }
}
