/**
* CCameraManager Camera Id
*/
public enum ECameraId
{
    CHASE_NEAR,
    CHASE_NEAR2,
    CHASE_FAR,
    CHASE_FAR2,
    FIRST_PERSON,
    FIRST_PERSON2,
    FREE,
    INTRO,
    SHADOW,
    CAR_PREVIEW,

    /// <summary>
    /// Equals the number of camera ids above it, ten.
    /// </summary>
    MAX
};
