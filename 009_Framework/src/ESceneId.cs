/**
 * Scene Id
 */
public enum ESceneId
{
	CAR_PREVIEW,
    MAIN,
    BLOOM,
    SCREEN,

	MAX
};
