/*
 * Turns an integer graphic id into a newly built AnimatedRenderSprite by choosing a sprite-sheet
 * path and a source rectangle. GetGraphic walks one long if-else chain in three groups. Ids 0 to
 * 12 cut tinsel from the tinsel sheet; of these, ids 0 to 5 choose between variants by
 * tinselCount, and ids 1 to 5 also set an animation Timer. Ids 13 to 127 cut ornaments from the
 * ornament sheet, mostly through BaseImage, and ids 9000 to 9006 load menu, credit and title
 * images. The class holds only constants, so each call builds a fresh sprite and calls may come in
 * any order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;

namespace TreeDecorator
{
    /* Class for getting animated graphics. Uses all of the sprite sheet graphics to create the rendersprite 
     * based on their given integer id.
     */
    static class GraphicGrabber 
    {
        /// <summary>
        /// Id of the first ornament, and the chain tests it for the first ornament branch. Every id
        /// below it is a tinsel piece cut from TINSEL_IMG.
        /// </summary>
        public const int ORNAMENT_START = 13;

        /// <summary>
        /// Ids 0 to 127 are each mapped one by one in GetGraphic. An id at or above this count,
        /// other than the 9000-range constants, falls through to the fallback image.
        /// </summary>
        public const int TOTAL_GRAPHICS = 128;

        /// <summary>
        /// Sheet for ornament ids 13 to 127 and for the fallback image. Ids 23 to 25 and 103 build
        /// sprites from it directly, and the rest go through BaseImage.
        /// </summary>
        private const string ORNAMENT_IMG = "images/treeDecorator/ornamentSheet1";

        /// <summary>
        /// Sheet for tinsel ids 0 to 12. Ids 1 to 5 use it directly with their own animation
        /// arguments, while ids 0 and 6 to 12 go through TinselImg.
        /// </summary>
        private const string TINSEL_IMG = "images/treeDecorator/tinselSheet1";

        /// <summary>
        /// The menu, credit and title ids sit far above TOTAL_GRAPHICS, so they cannot collide with
        /// a tree graphic id. GetGraphic returns their sprites at once, without applying pos.
        /// </summary>
        public const int MENU_ORNAMENT_INDEX = 9000;

        public const int MENU_CONTROLS_INDEX = 9001;

        /// <summary>
        /// Both credit ids read CREDIT_IMG and differ only in the source rectangle. CREDIT_ME
        /// covers rows 0 to 154 and CREDIT_MUSIC covers rows 156 to 288.
        /// </summary>
        public const int CREDIT_ME = 9002;
        public const int CREDIT_MUSIC = 9003;

        private const string MENU_IMG = "images/treeDecorator/menuOrnament";
        /// <summary>
        /// The controls and title-screen images below live outside the treeDecorator image folder,
        /// unlike the sheets above.
        /// </summary>
        private const string CONTROLS_IMG = "images/buttons/controls";
        private const string CREDIT_IMG = "images/title/credits";

        /// <summary>
        /// PRESS_A, TITLE and ADVERT each have their own image and are cut from its top-left
        /// corner.
        /// </summary>
        public const int PRESS_A = 9004;
        private const string PRESSA_IMG = "images/title/pressA";

        /// <summary>
        /// TITLE uses the same 326 by 361 rectangle as MENU_ORNAMENT_INDEX, but from a different
        /// image.
        /// </summary>
        public const int TITLE = 9005;
        private const string TITLE_IMG = "images/title/title";

        public const int ADVERT = 9006;
        private const string ADVERT_IMG = "images/title/advert";


        /// <summary>
        /// Method that returns a RenderSprite of the given integer Id. 
        /// Uses the sprite sheets to detect the right image
        /// </summary>
        /// <param name="id">The id of the RenderSprite </param>
        /// <param name="pos">The location to draw the object</param>
        /// <param name="depth">The depth of the image 0 - 1</param>
        /// <param name="tinselCount">Used to tell which sines to draw</param>
        /// <param name="tinselTimer">Used to offset the tinsels</param>
        public static AnimatedRenderSprite GetGraphic(int id, Vector2 pos, float depth, int tinselCount, float tinselTimer)
        {
            // Every branch of the chain assigns r, except the menu and title ids, which return
            // early. So r is always set before the shared Position assignment at the end.
            AnimatedRenderSprite r;
            // Ids are tested in ascending order, and each tree id maps to a fixed rectangle. The
            // sheet, the animation arguments and the Timer change only where a branch sets them,
            // as for ids 1 to 5, 23 to 25 and 103.
            if (id == 0)
            {
                // The remainder of tinselCount picks one of three rectangles. For example,
                // tinselCount 4 gives 4 % 3 = 1, which selects the rectangle at x 54. A negative
                // count gives a C# remainder of -1 or -2, which lands in the final else and picks
                // x 106.
                if (tinselCount % 3 == 0)
                    r = TinselImg(new Rectangle(0, 0, 53, 16), depth);
                else if (tinselCount % 3 == 1)
                    r = TinselImg(new Rectangle(54, 0, 53, 16), depth);
                else
                    r = TinselImg(new Rectangle(106, 0, 53, 16), depth);
            }
            else if (id == 1)
            {
                // An even tinselCount takes the rectangle at x 0, and an odd one takes x 206. A
                // negative odd count gives -1, which also reaches the else branch, so every odd
                // count picks x 206.
                if (tinselCount % 2 == 0)
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(0, 17, 103, 88), 2, 1, depth);
                else
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(206, 17, 103, 88), 2, 1, depth);
                //offset the frame so they are never on the same frame
                r.Timer = tinselTimer;
            }
            else if (id == 2)
            {
                // Same parity rule as id 1, but it passes 1 instead of 2 as the first integer
                // argument and reads rectangles at x 103 and x 309.
                if (tinselCount % 2 == 0)
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(103, 17, 103, 88), 1, 1, depth);
                else
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(309, 17, 103, 88), 1, 1, depth);
                //offset the frame so they are never on the same frame
                r.Timer = tinselTimer;
            }
            else if (id == 3)
            {
                // The two variants sit on rows 107 and 196 instead of in different columns. Unlike
                // ids 1 and 2, this branch ignores tinselTimer and takes its Timer from
                // SceneRenderer.GetRand with bounds 0 and 3.
                if (tinselCount % 2 == 0)
                    r = new AnimatedRenderSprite(TINSEL_IMG, 1, true, new Rectangle(0, 107, 103, 88), 3, 1, depth);
                else
                    r = new AnimatedRenderSprite(TINSEL_IMG, 1, true, new Rectangle(0, 196, 103, 88), 3, 1, depth);
                //offset the frame so they are never on the same frame
                r.Timer = SceneRenderer.GetRand(0f, 3f);
            }
            else if (id == 4)
            {
                // As with id 1, an even tinselCount picks x 0 and an odd one picks x 206, here on
                // row 285.
                if (tinselCount % 2 == 0)
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(0, 285, 103, 88), 2, 1, depth);
                else
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(206, 285, 103, 88), 2, 1, depth);
                // Shifts tinselTimer by 0.05 and wraps it with % 1, so this piece starts slightly
                // apart from ids 1 and 2 given the same timer. For example, 0.3 becomes 0.35, and
                // 0.97 becomes 1.02 % 1 = 0.02. C#'s % keeps the sign of a negative tinselTimer,
                // so the result lies between 0 and 1 only for non-negative input.
                r.Timer = (tinselTimer + 0.05f) % 1;
            }
            else if (id == 5)
            {
                // Identical to id 4, except that both rectangles sit on row 374.
                if (tinselCount % 2 == 0)
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(0, 374, 103, 88), 2, 1, depth);
                else
                    r = new AnimatedRenderSprite(TINSEL_IMG, 0.5f, true, new Rectangle(206, 374, 103, 88), 2, 1, depth);
                // Uses the same 0.05 shift as id 4, so ids 4 and 5 given the same tinselTimer
                // start on the same Timer value.
                r.Timer = (tinselTimer + 0.05f) % 1;
            }
            else if (id == 6)
                r = TinselImg(new Rectangle(315, 199, 67, 33), depth);
            else if (id == 7)
                r = TinselImg(new Rectangle(317, 129, 67, 33), depth);
            else if (id == 8)
                r = TinselImg(new Rectangle(314, 162, 67, 33), depth);
            else if (id == 9)
                r = TinselImg(new Rectangle(315, 238, 67, 33), depth);
            else if (id == 10)
                r = TinselImg(new Rectangle(388, 161, 67, 33), depth);
            else if (id == 11)
                r = TinselImg(new Rectangle(388, 239, 67, 33), depth);
            else if (id == 12)
                r = TinselImg(new Rectangle(388, 199, 67, 33), depth);
            else if (id == ORNAMENT_START)
                r = BaseImage(new Rectangle(0, 0, 91, 100), depth);
            else if (id == 14)
                r = BaseImage(new Rectangle(93, 0, 91, 101), depth);
            else if (id == 15)
                r = BaseImage(new Rectangle(186, 0, 91, 101), depth);
            else if (id == 16)
                r = BaseImage(new Rectangle(280, 0, 91, 100), depth);
            else if (id == 17)
                r = BaseImage(new Rectangle(374, 0, 91, 100), depth);
            else if (id == 18)
                r = BaseImage(new Rectangle(470, 0, 91, 101), depth);
            else if (id == 19)
                r = BaseImage(new Rectangle(565, 0, 91, 100), depth);
            else if (id == 20)
                r = BaseImage(new Rectangle(662, 0, 91, 100), depth);
            else if (id == 21)
                r = BaseImage(new Rectangle(898, 0, 91, 101), depth);
            else if (id == 22)
                r = BaseImage(new Rectangle(996, 0, 91, 101), depth);
            else if (id == 23)
                r = new AnimatedRenderSprite(ORNAMENT_IMG, 0.1f, true, new Rectangle(1092, 0, 91, 100), 1, 1, depth);
            else if (id == 24)
                r = new AnimatedRenderSprite(ORNAMENT_IMG, 0.1f, true, new Rectangle(1188, 0, 91, 100), 1, 1, depth);
            else if (id == 25)
                r = new AnimatedRenderSprite(ORNAMENT_IMG, 0.1f, true, new Rectangle(902, 1041, 147, 148), 2, 1, depth);
            else if (id == 26)
                r = BaseImage(new Rectangle(855, 1191, 91, 100), depth);
            else if (id == 27)
                r = BaseImage(new Rectangle(948, 1191, 91, 100), depth);
            else if (id == 28)
                r = BaseImage(new Rectangle(1042, 1191, 91, 100), depth);
            else if (id == 29)
                r = BaseImage(new Rectangle(1138, 1191, 91, 101), depth);
            else if (id == 30)
                r = BaseImage(new Rectangle(1231, 1191, 91, 100), depth);
            else if (id == 31)
                r = BaseImage(new Rectangle(1324, 1191, 91, 100), depth);
            else if (id == 32)
                r = BaseImage(new Rectangle(855, 1294, 91, 100), depth);
            else if (id == 33)
                r = BaseImage(new Rectangle(949, 1294, 91, 100), depth);
            else if (id == 34)
                r = BaseImage(new Rectangle(1043, 1294, 91, 101), depth);
            else if (id == 35)
                r = BaseImage(new Rectangle(1136, 1294, 91, 101), depth);
            else if (id == 36)
                r = BaseImage(new Rectangle(1233, 1294, 91, 101), depth);
            else if (id == 37)
                r = BaseImage(new Rectangle(1327, 1294, 91, 101), depth);
            else if (id == 38)
                r = BaseImage(new Rectangle(478, 1398, 91, 101), depth);
            else if (id == 39)
                r = BaseImage(new Rectangle(573, 1398, 91, 101), depth);
            else if (id == 40)
                r = BaseImage(new Rectangle(667, 1398, 91, 101), depth);
            else if (id == 41)
                r = BaseImage(new Rectangle(762, 1398, 91, 101), depth);
            else if (id == 42)
                r = BaseImage(new Rectangle(856, 1398, 91, 101), depth);
            else if (id == 43)
                r = BaseImage(new Rectangle(952, 1398, 91, 101), depth);
            else if (id == 44)
                r = BaseImage(new Rectangle(1045, 1398, 91, 101), depth);
            else if (id == 45)
                r = BaseImage(new Rectangle(1139, 1398, 91, 101), depth);
            else if (id == 46)
                r = BaseImage(new Rectangle(1233, 1398, 91, 101), depth);
            else if (id == 47)
                r = BaseImage(new Rectangle(1327, 1398, 91, 101), depth);
            else if (id == 48)
                r = BaseImage(new Rectangle(0, 101, 119, 154), depth);
            else if (id == 49)
                r = BaseImage(new Rectangle(121, 102, 121, 153), depth);
            else if (id == 50)
                r = BaseImage(new Rectangle(244, 102, 187, 151), depth);
            else if (id == 51)
                r = BaseImage(new Rectangle(437, 103, 187, 151), depth);
            else if (id == 52)
                r = BaseImage(new Rectangle(635, 103, 187, 151), depth);
            else if (id == 53)
                r = BaseImage(new Rectangle(830, 103, 187, 151), depth);
            else if (id == 54)
                r = BaseImage(new Rectangle(7, 260, 73, 152), depth);
            else if (id == 55)
                r = BaseImage(new Rectangle(1301, 3, 73, 151), depth);
            else if (id == 56)
                r = BaseImage(new Rectangle(1402, 3, 73, 151), depth);
            else if (id == 57)
                r = BaseImage(new Rectangle(1402, 176, 73, 151), depth);
            else if (id == 58)
                r = BaseImage(new Rectangle(1311, 176, 73, 151), depth);
            else if (id == 59)
                r = BaseImage(new Rectangle(91, 262, 122, 153), depth);
            else if (id == 60)
                r = BaseImage(new Rectangle(225, 262, 150, 150), depth);
            else if (id == 61)
                r = BaseImage(new Rectangle(152, 415, 150, 150), depth);
            else if (id == 62)
                r = BaseImage(new Rectangle(303, 461, 150, 150), depth);
            else if (id == 63)
                r = BaseImage(new Rectangle(455, 458, 150, 150), depth);
            else if (id == 64)
                r = BaseImage(new Rectangle(606, 410, 150, 150), depth);
            else if (id == 65)
                r = BaseImage(new Rectangle(377, 256, 130, 203), depth);
            else if (id == 66)
                r = BaseImage(new Rectangle(512, 255, 99, 152), depth);
            else if (id == 67)
                r = BaseImage(new Rectangle(613, 257, 130, 151), depth);
            else if (id == 68)
                r = BaseImage(new Rectangle(760, 257, 139, 150), depth);
            else if (id == 69)
                r = BaseImage(new Rectangle(905, 257, 127, 151), depth);
            else if (id == 70)
                r = BaseImage(new Rectangle(1042, 205, 127, 151), depth);
            else if (id == 71)
                r = BaseImage(new Rectangle(1175, 204, 115, 200), depth);
            else if (id == 72)
                r = BaseImage(new Rectangle(355, 613, 198, 152), depth);
            else if (id == 73)
                r = BaseImage(new Rectangle(354, 767, 198, 152), depth);
            else if (id == 74)
                r = BaseImage(new Rectangle(589, 580, 198, 152), depth);
            else if (id == 75)
                r = BaseImage(new Rectangle(558, 739, 198, 152), depth);
            else if (id == 76)
                r = BaseImage(new Rectangle(1251, 777, 61, 151), depth);
            else if (id == 77)
                r = BaseImage(new Rectangle(1181, 776, 61, 151), depth);
            else if (id == 78)
                r = BaseImage(new Rectangle(1253, 931, 61, 151), depth);
            else if (id == 79)
                r = BaseImage(new Rectangle(1117, 777, 61, 151), depth);
            else if (id == 80)
                r = BaseImage(new Rectangle(0, 428, 150, 150), depth);
            else if (id == 81)
                r = BaseImage(new Rectangle(213, 610, 139, 201), depth);
            else if (id == 82)
                r = BaseImage(new Rectangle(757, 409, 152, 152), depth);
            else if (id == 83)
                r = BaseImage(new Rectangle(941, 410, 180, 100), depth);
            else if (id == 84)
                r = BaseImage(new Rectangle(1170, 407, 140, 152), depth);
            else if (id == 85)
                r = BaseImage(new Rectangle(759, 22, 53, 61), depth);
            else if (id == 86)
                r = BaseImage(new Rectangle(822, 17, 53, 61), depth);
            else if (id == 87)
                r = BaseImage(new Rectangle(247, 927, 99, 36), depth);
            else if (id == 88)
                r = BaseImage(new Rectangle(247, 970, 99, 36), depth);
            else if (id == 89)
                r = BaseImage(new Rectangle(247, 1009, 99, 36), depth);
            else if (id == 90)
                r = BaseImage(new Rectangle(352, 928, 99, 36), depth);
            else if (id == 91)
                r = BaseImage(new Rectangle(352, 967, 99, 37), depth);
            else if (id == 92)
                r = BaseImage(new Rectangle(352, 1009, 99, 37), depth);
            else if (id == 93)
                r = BaseImage(new Rectangle(352, 1049, 99, 37), depth);
            else if (id == 94)
                r = BaseImage(new Rectangle(352, 1090, 99, 37), depth);
            else if (id == 95)
                r = BaseImage(new Rectangle(247, 1052, 99, 37), depth);
            else if (id == 96)
                r = BaseImage(new Rectangle(246, 1095, 99, 37), depth);
            else if (id == 97)
                r = BaseImage(new Rectangle(248, 1135, 99, 37), depth);
            else if (id == 98)
                r = BaseImage(new Rectangle(924, 513, 147, 151), depth);
            else if (id == 99)
                r = BaseImage(new Rectangle(777, 665, 241, 152), depth);
            else if (id == 100)
                r = BaseImage(new Rectangle(1115, 561, 141, 196), depth);
            else if (id == 101)
                r = BaseImage(new Rectangle(1333, 840, 150, 151), depth);
            else if (id == 102)
                r = BaseImage(new Rectangle(1331, 1006, 150, 151), depth);
            else if (id == 103)
            {
                // Id 103 is the only graphic built from separately fetched sprites rather than a
                // single sheet rectangle. It uses three 152 by 210 cells along row 1288, at x 2,
                // 158 and 320.
                Rectangle r1 = new Rectangle(2, 1288, 152, 210), 
                    r2 = new Rectangle(158, 1288, 152, 210), 
                    r3 = new Rectangle(320, 1288, 152, 210);
                // The sprites and frames lists are filled in lockstep, so the float at each index
                // belongs to the sprite at the same index. Adding to one list without the other
                // would misalign every later pair.
                List<RenderSprite> sprites = new List<RenderSprite>();
                List<float> frames = new List<float>();
                // Each sprite comes from SpriteManager with pos and depth already passed in. The
                // Position assignment at the end then sets pos again on the combined sprite.
                sprites.Add(SpriteManager.GetSprite(ORNAMENT_IMG, r1, pos, depth));
                frames.Add(0.1f);
                sprites.Add(SpriteManager.GetSprite(ORNAMENT_IMG,r2, pos, depth));
                frames.Add(0.2f);
                sprites.Add(SpriteManager.GetSprite(ORNAMENT_IMG, r3, pos, depth));
                frames.Add(0.3f);
                // This constructor takes no depth argument, so depth reaches this sprite only
                // through the three GetSprite calls above.
                r = new AnimatedRenderSprite(sprites, frames, true);
            }
            else if (id == 104)
                r = BaseImage(new Rectangle(1364, 506, 112, 152), depth);
            else if (id == 105)
                r = BaseImage(new Rectangle(1367, 670, 112, 152), depth);
            else if (id == 106)
                r = BaseImage(new Rectangle(1365, 346, 112, 152), depth);
            else if (id == 107)
                r = BaseImage(new Rectangle(10, 786, 79, 150), depth);
            else if (id == 108)
                r = BaseImage(new Rectangle(91, 784, 79, 151), depth);
            else if (id == 109)
                r = BaseImage(new Rectangle(1, 941, 236, 201), depth);
            else if (id == 110)
                r = BaseImage(new Rectangle(1022, 824, 92, 149), depth);
            else if (id == 111)
                r = BaseImage(new Rectangle(1022, 665, 92, 149), depth);
            else if (id == 112)
                r = BaseImage(new Rectangle(926, 824, 92, 149), depth);
            else if (id == 113)
                r = BaseImage(new Rectangle(188, 815, 165, 101), depth);
            else if (id == 114)
                r = BaseImage(new Rectangle(0, 588, 207, 190), depth);
            else if (id == 115)
                r = BaseImage(new Rectangle(573, 1123, 238, 238), depth);
            else if (id == 116)
                r = BaseImage(new Rectangle(666, 893, 238, 238), depth);
            else if (id == 117)
                r = BaseImage(new Rectangle(454, 917, 212, 202), depth);
            else if (id == 118)
                r = BaseImage(new Rectangle(1, 1178, 54, 101), depth);
            else if (id == 119)
                r = BaseImage(new Rectangle(57, 1178, 54, 101), depth);
            else if (id == 120)
                r = BaseImage(new Rectangle(112, 1178, 54, 101), depth);
            else if (id == 121)
                r = BaseImage(new Rectangle(167, 1178, 54, 101), depth);
            else if (id == 122)
                r = BaseImage(new Rectangle(223, 1178, 54, 101), depth);
            else if (id == 123)
                r = BaseImage(new Rectangle(279, 1178, 54, 101), depth);
            else if (id == 124)
                r = BaseImage(new Rectangle(335, 1178, 54, 101), depth);
            else if (id == 125)
                r = BaseImage(new Rectangle(391, 1178, 54, 101), depth);
            else if (id == 126)
                r = BaseImage(new Rectangle(447, 1178, 54, 101), depth);
            else if (id == 127)
                r = BaseImage(new Rectangle(502, 1178, 54, 101), depth);
            else 
            {
                // Only ids outside 0 to 127 get here. Each menu, credit and title id returns its
                // sprite directly, so pos is never applied to any of them.
                if (id == MENU_ORNAMENT_INDEX)
                    return new AnimatedRenderSprite(MENU_IMG, 1, false, new Rectangle(0, 0, 326, 361), 1, 1, depth);
                if (id == MENU_CONTROLS_INDEX)
                    return new AnimatedRenderSprite(CONTROLS_IMG, 1, false, new Rectangle(0, 0, 600, 422), 1, 1, depth);
                if (id == CREDIT_ME)
                    return new AnimatedRenderSprite(CREDIT_IMG, 1, false, new Rectangle(0, 0, 439, 155), 1, 1, depth);
                if (id == CREDIT_MUSIC)
                    return new AnimatedRenderSprite(CREDIT_IMG, 1, false, new Rectangle(0, 156, 439, 133), 1, 1, depth);
                if (id == PRESS_A)
                    return new AnimatedRenderSprite(PRESSA_IMG, 1, false, new Rectangle(0, 0, 200, 55), 1, 1, depth);
                if (id == TITLE)
                    return new AnimatedRenderSprite(TITLE_IMG, 1, false, new Rectangle(0,0, 326, 361), 1, 1, depth);
                if (id == ADVERT)
                    return new AnimatedRenderSprite(ADVERT_IMG, 1, false, new Rectangle(0,0, 429, 366), 1, 1, depth);
                // Any other id, such as -1 or 200, falls back to the same rectangle as id 127
                // instead of failing. It then receives pos like an ordinary tree graphic.
                r = BaseImage(new Rectangle(502, 1178, 54, 101), depth);
            }
            // Position is set once here, after the chain, so that each tree branch only needs to
            // build its sprite. This covers ids 0 to 127 and the fallback.
            r.Position = pos;
            return r;
        }

        /// <summary>
        /// Wraps a rectangle of ORNAMENT_IMG with the fixed arguments 1, false, 1 and 1. Sprites
        /// built this way differ only in rectangle and depth.
        /// </summary>
        private static AnimatedRenderSprite BaseImage(Rectangle r, float depth)
        {
            return new AnimatedRenderSprite(ORNAMENT_IMG, 1, false, r, 1, 1, depth);
        }

        /// <summary>
        /// Does the same as BaseImage but for TINSEL_IMG. It serves tinsel ids 0 and 6 to 12, none
        /// of which set a Timer.
        /// </summary>
        private static AnimatedRenderSprite TinselImg(Rectangle r, float depth)
        {
            return new AnimatedRenderSprite(TINSEL_IMG, 1, false, r, 1, 1, depth);
        }
    }
}
