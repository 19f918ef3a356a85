/*
 * Declares the highscore-change handler signature: the sending component and the highest score.
 */
namespace Highscores
{
	public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);
}
