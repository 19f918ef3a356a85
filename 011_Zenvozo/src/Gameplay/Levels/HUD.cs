/*
 * Builds and updates the in-level HUD: vertical health and hair bars, a boss health bar shown only
 * in boss fights, and a lives counter. LoadContent copies each sprite from a scene template,
 * places it at Y -288 on the left or right edge of a 1024 by 576 area centred on the origin,
 * registers it and hides it. Each Update fills the bars by moving each fill sprite and cropping
 * its source rectangle by the same amount, reading the values from Level.Current. Show and Hide
 * toggle every item together with _visible, and _visible also gates the boss bar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IceCream;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Levels
{
    public class HUD
    {
        /// <summary>
        /// 1024 by 576, since 576 is 0.5625 of the width. LoadContent uses half of each, 512 and
        /// 288, as anchor offsets.
        /// </summary>
        public static Vector2 SAFE_ZONE = new Vector2(1024f * 1f, 1024f * 0.5625f);

        // Health
        private Sprite _healthBarOutline;
        private Sprite _healthBar;
        private Sprite _healthBarBackground;

        // Hair
        private Sprite _hairBarOutline;
        private Sprite _hairBar;
        private Sprite _hairBarBackground;

        // Boss diffusing stuff
        private Sprite _healthBarBossOutline;
        private Sprite _healthBarBoss;
        private Sprite _healthBarBossBackground;

        // LIVES!
        private Sprite _livesIcon;
        private TextItem _livesText;
        public string livesLeft;
        /// <summary>
        /// Last lives count shown. LoadContent sets it to -1, which forces the first Update to
        /// build the string.
        /// </summary>
        private int _lastLives;

        private bool _visible;

        public void LoadContent()
        {
            Level lvl = Level.Current;

            // Copiar los atributos de los layers
            _healthBar = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar");
            _healthBarBackground = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar_Background");
            _healthBarOutline = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar_Outline");

            _hairBar = lvl.Scene.CreateCopy<Sprite>("HUD_HairBar");
            _hairBarBackground = lvl.Scene.CreateCopy<Sprite>("HUD_HairBar_Background");
            _hairBarOutline = lvl.Scene.CreateCopy<Sprite>("HUD_HairBar_Outline");

            _healthBarBoss = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar_Boss");
            _healthBarBossBackground = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar_Boss_Background");
            _healthBarBossOutline = lvl.Scene.CreateCopy<Sprite>("HUD_HealthBar_Boss_Outline");

            _livesIcon = lvl.Scene.CreateCopy<Sprite>("HUD_Lives");
            _livesText = lvl.Scene.CreateCopy<TextItem>("HUD_LivesText");
            _livesText.Shadow = true;

            // Calcula el porcentaje de colocación inicial de las barras a partir de la posición de ambas imactones
            // Los valores originales para anclar son (-512, -288)
            Vector2 healthBarBottomLeft = new Vector2(-SAFE_ZONE.X / 2, -SAFE_ZONE.Y / 2);
            Vector2 hairBarBottomLeft = new Vector2(-SAFE_ZONE.X / 2 + 30, -SAFE_ZONE.Y / 2);
            Vector2 healthBarBossBottomRight = new Vector2(SAFE_ZONE.X / 2 - 26, -SAFE_ZONE.Y / 2);

            // establecer posiciones
            _healthBar.Position = _healthBarOutline.Position = _healthBarBackground.Position = healthBarBottomLeft;
            _hairBar.Position = _hairBarBackground.Position = _hairBarOutline.Position = hairBarBottomLeft;
            _healthBarBoss.Position = _healthBarBossBackground.Position = _healthBarBossOutline.Position = healthBarBossBottomRight;

            // The lives icon lands at (-452, -288), and its text at (44, 4) from the icon, which
            // is (-408, -284).
            _livesIcon.Position = _hairBarBackground.Position + new Vector2(30, 0);
            _livesText.Position = _livesIcon.Position + new Vector2(44, 4);

            // incorporar a la escena
            lvl.Scene.RegisterSceneItem(_healthBarBackground);
            lvl.Scene.RegisterSceneItem(_healthBar);
            lvl.Scene.RegisterSceneItem(_healthBarOutline);
            lvl.Scene.RegisterSceneItem(_hairBarBackground);
            lvl.Scene.RegisterSceneItem(_hairBar);
            lvl.Scene.RegisterSceneItem(_hairBarOutline);
            lvl.Scene.RegisterSceneItem(_healthBarBossBackground);
            lvl.Scene.RegisterSceneItem(_healthBarBoss);
            lvl.Scene.RegisterSceneItem(_healthBarBossOutline);

            lvl.Scene.RegisterSceneItem(_livesIcon);
            lvl.Scene.RegisterSceneItem(_livesText);

            // Refresh the item updated
            this._lastLives = -1;
            this._visible = false;

            // Start hidden
            this.Hide();
        }

        public void Update()
        {
            Level lvl = Level.Current;

            // Check for the lives
            if (this._lastLives != GM_Game.Instance.Lives || this.livesLeft == null)
            {
                // The string is rebuilt only when the count changes, or while it is still null
                // before the first build.
                this._lastLives = GM_Game.Instance.Lives;
                this.UpdateLivesString();
            }

            // Health is inverted like hair: hpx is the empty part, so full health gives 0 and
            // empty gives 150.
            int hpx = 150 - (int)(150 * ((float)lvl.Zenvozo.Health / (float)lvl.Zenvozo.MaxHealth));
            // Example: 30 of 40 hair energy gives 150 - 112 = 38, because the cast truncates
            // 112.5.
            int hpxHair = 150 - (int)(150 * ((float)lvl.Zenvozo.HairNergy / (float)lvl.Zenvozo.HairNergyMax));

            // La barra se tiene que ver de vez en cuando
            _healthBar.Opacity = 200;
            _hairBar.Opacity = 200;

            // Definir la posición de la barra
            int barPadding = 3; // expressed in pixels

            // The fill moves by the empty amount plus padding plus one. At the same time its
            // source rectangle starts hpx + 3 rows into the texture and is 156 - hpx rows tall, so
            // the drawn part stays aligned with the texture. At full health hpx is 0, giving 156
            // rows from row 3 drawn at background Y + 4. At half health hpx is 75, giving 81 rows
            // drawn at background Y + 79.
            _healthBar.Position = new Vector2(_healthBar.Position.X, _healthBarBackground.Position.Y + hpx + barPadding + 1);
            // El draw rect se mete entre (0, 151) - el valor entre HP de (0 a 151)
            _healthBar.SourceRectangle = new Rectangle(0, hpx + barPadding, 25, 156 - hpx);

            // Hair Bar Position
            _hairBar.Position = new Vector2(_hairBar.Position.X, _hairBarBackground.Position.Y + hpxHair + barPadding + 1);
            _hairBar.SourceRectangle = new Rectangle(0, hpxHair + barPadding, 25, 156 - hpxHair);

            // The lives that I got
            _livesText.Text = this.livesLeft;

            // Show sets the boss sprites visible, but this branch hides them again on every Update
            // outside a boss fight or while the HUD is hidden.
            if (_visible && GM_Game.Instance.StatesManager.GameState == GameState.BossFight)
            {
                barPadding = 5;
                // This bar is visible
                _healthBarBoss.Visible = _healthBarBossBackground.Visible = _healthBarBossOutline.Visible = true;

                _healthBarBoss.Opacity = 200;

                // The health bar boss changes inverted position
                // 0 means stopped, 374 means all lost
                int hpb = 374 - (int)(374 * ((float)lvl.Boss.Health / (float)lvl.Boss.MaxHealth));

                // Adjust that position
                _healthBarBoss.Position = new Vector2(_healthBarBoss.Position.X, _healthBarBossBackground.Position.Y + hpb + barPadding + 1);
                // The boss bar uses 374 steps and a padding of 5. At full boss health the source
                // rectangle is (0, 5, 25, 385); at half health hpb is 187, giving (0, 192, 25,
                // 198).
                _healthBarBoss.SourceRectangle = new Rectangle(0, barPadding + hpb, 25, 385 - hpb);
            }
            else
            {
                // This bar is Invisible
                _healthBarBoss.Visible = _healthBarBossBackground.Visible = _healthBarBossOutline.Visible = false;
            }
        }

        private void UpdateLivesString()
        {
            // The count is clamped to 0..99 so it fits two digits: 5 lives shows "x 05", 120 shows
            // "x 99" and a negative count shows "x 00".
            int livesZeroFrame = IceMath.Clamp(GM_Game.Instance.Lives, 0, 99);
            this.livesLeft = "x " + string.Format("{0:00}", livesZeroFrame);
        }

        public void Hide()
        {
            _visible = _healthBarBackground.Visible = _healthBar.Visible = _healthBarOutline.Visible =
                _hairBarBackground.Visible = _hairBar.Visible = _hairBarOutline.Visible =
                _healthBarBossBackground.Visible = _healthBarBoss.Visible = _healthBarBossOutline.Visible =
                _livesIcon.Visible = _livesText.Visible = false;
        }

        public void Show()
        {
            _visible = _healthBarBackground.Visible = _healthBar.Visible = _healthBarOutline.Visible =
                _hairBarBackground.Visible = _hairBar.Visible = _hairBarOutline.Visible =
                _healthBarBossBackground.Visible = _healthBarBoss.Visible = _healthBarBossOutline.Visible =
                _livesIcon.Visible = _livesText.Visible = true;

            // Runs Update at once so the bars, the lives text and the boss bar visibility are set
            // for the first frame shown, rather than waiting for the next Update.
            this.Update(); // To refresh values
        }
    }
}
