/*
 * Button tree for the profile login screen, holding the profile names and a text node that shows
 * the chosen profile.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class ProfileLoginButtons : MiveFen_ButtonNodeTree
    {
        private MiveFen_TextNode m_selectedProfile = new MiveFen_TextNode("No profiles found", "Content", "Fonts/MenuFont", 0, 0);
        private List<string> m_profiles;

        public ProfileLoginButtons(List<string> profiles)
        {
            m_profiles = profiles;

            // With an empty list the placeholder text stays; otherwise the first profile is shown.
            if (m_profiles.Count != 0)
                m_selectedProfile.Text = m_profiles.First();
        }

        public override void Init()
        {
        }
    }
}
