/**
 * Music
 */
public enum EMusic
{
	MENU,
	RACE,
};
