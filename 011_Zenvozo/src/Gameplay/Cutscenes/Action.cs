/*
 * A base cutscene step whose Update reports completion. With a TimeCounter set, it returns true
 * when Decrement does; with none, it never finishes on its own.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using IceCream;
using IceCream.Framework;
using IceCream.Framework.Managers;

namespace Zenvozo.Gameplay.Cutscenes {
    public class Action {
        public IceCounter TimeCounter { get; set; }

        public Action() {
            TimeCounter = null;
        }
        public virtual bool Update() {
            bool animDone = false;             

            if (TimeCounter != null) {
                if (TimeCounter.Decrement()) {
                    animDone = true;
                }
            }

            return animDone;
        }
    }
}
