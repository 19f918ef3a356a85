namespace Rebound
{
    /// <summary>
    /// Sizes of a ragdoll's parts: ellipse radii in physics units, the gap of the shoulder and hip
    /// pins, and the parts' masses.
    /// </summary>
    public struct Dimensions
    {
        public int bodyXRadius, bodyYRadius;
        public int headXRadius, headYRadius;
        public int upperArmXRadius, upperArmYRadius;
        public int armXRadius, armYRadius;
        public int thighXRadius, thighYRadius;
        public int calfXRadius, calfYRadius;
        public float pinJointDistance;
        public float bodyWeight, headWeight, armWeight, legWeight;
    }
}
