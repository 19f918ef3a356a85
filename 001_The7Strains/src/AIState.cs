using System;

namespace The7Strains
{
    /// <summary>
    /// Enum AIState
    /// </summary>
    public enum AIState
    {
        /// <summary>
        /// Movement modes of a live strain. FindingWanderingPoint lasts for one AI pass.
        /// </summary>
        Pursuit,
        FindingWanderingPoint,
        Wandering
    };
}
