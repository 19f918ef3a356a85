/*
 * Wraps dialog text into lines at construction, then finishes on a fresh A press from the active
 * player, after a short delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IceCream.SceneItems;
using IceCream;
using IceCream.Input;
using Microsoft.Xna.Framework.Input;

namespace Zenvozo.Gameplay.Cutscenes {
    /// <summary>
    /// Cette action permet d'afficher un texte. 
    /// Le texte est découpé en lignes de 24 caractères maximum, un mot "|" force un saut de ligne.
    /// </summary>
    public class DialogAction : Action {
        public String[] Text;
        int _delay;

        public DialogAction(String text) {
            _delay = 5;

            List<String> Lines = new List<String>();
            String[] Words = text.Split(' ');
            int currentWidth = 0;
            String currentLine = "";

            foreach (String word in Words) {
				if (currentWidth > 0){
					// currentWidth counts each word plus one space. For example, "aaaaaaaaaa
					// bbbbbbbbbb cccc" reaches 22 after two words, and 22 + 4 > 24 sends "cccc" to
					// a new line.
					if ((currentWidth + word.Length) > 24 || word == "|"){
						Lines.Add(currentLine);
						// A "|" word closes the current line and is itself dropped.
						if (word == "|"){
							//Remove current Line
							currentLine = "";
							currentWidth = 0;
							continue;
						} else {
							//Backup word on the next line
							currentLine = word;
							currentWidth = word.Length;
							continue;
						}
					} 
				}
				
				if (currentWidth > 0) {
					currentLine += " ";
				}

				currentLine += word;
				currentWidth += 1 + word.Length;                
            }
			
			Lines.Add(currentLine);
			currentLine = "";
			
			// More than four wrapped lines throws, so dialog text must fit four lines.
			if (Lines.Count > 4) {
                Console.WriteLine("----------- ERROR -------------- " + text);
                throw new Exception("ERROR, TEXT TOO LONG"); 
            }
            
            Text = Lines.ToArray();
        }

        public override bool Update() {
            // The first five Update calls only count down, so button presses during them are
            // ignored.
            if (_delay == 0) {
                if (InputCore.IsNewButtonPress(GM_Game.Instance.ActivePlayerIndex, Buttons.A)) {
                    return true;
                }
            }
            else {
                _delay--;
            }
            return false;
        }
    }
}
