/*
 * Draws a debug overlay with a frame counter, a caller-set text line, and the largest time
 * recorded so far for each of five timer slots. Each slot measures the span from StartTimer to
 * EndTimer for the same id, keeping only its maximum until ResetTimers clears all slots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
namespace Rebound
{
    class Debug
	{
		Main main;
	    SpriteFont font;
		public string debug;
		int fps, fps_cnt;
		float fps_time;
	    int nTimers = 5;
		TimeSpan[] timer;
		float[] maxTimer;
	    public Debug(Main main)
	    {
	        this.main = main;
			debug = "";
			font = main.Content.Load<SpriteFont>("Fonts/debug");
			timer = new TimeSpan[nTimers];
			maxTimer = new float[nTimers];
	    }
		public void Text(string text)
	    {
		    debug = text;
	    }
		public void ResetTimers()
	    {
		    for(int i =0; i < nTimers; i++)
			{
				maxTimer[i] = 0;
			}
	    }
	    public void StartTimer(int id)
	    {
			timer[id] = System.DateTime.Now.TimeOfDay;
	    }
	    public void EndTimer(int id)
	    {
			// The same slot holds the start time and is then replaced by the elapsed span, so
			// StartTimer must come first for that id; an id outside 0–4 throws.
			timer[id] = System.DateTime.Now.TimeOfDay - timer[id];
		    if (timer[id].TotalMilliseconds > maxTimer[id])
		    {
				maxTimer[id] = (float)timer[id].TotalMilliseconds;
		    }
	    }
		public void Draw(GameTime gameTime)
	    {
			fps_cnt++;
			fps_time +=(float) gameTime.ElapsedGameTime.TotalSeconds;
	        // Counts Draw calls until at least one second of game time has accumulated, so the
	        // figure shown is the count for the previous window.
	        if (fps_time >= 1)
	        {
				fps = fps_cnt;
	            fps_cnt = 0;
	            fps_time = 0;
	        }
            main.DrawText(font, fps.ToString(), new Vector2(100,180));
            string text = debug + "\n";
		    for (int i = 0; i < nTimers; i++)
		    {
				text = text + "t" + i +": "+ maxTimer[i]+"\n";
		    }
			main.DrawText(font,text, new Vector2(100, 200));
	    }
	}
}
