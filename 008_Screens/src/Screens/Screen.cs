namespace Screens
{
    /// <summary>
    /// A screen on Game1's stack. Making one pushes it on top; the flags say whether the screen
    /// below it is still drawn, updated and given input.
    /// </summary>
    public abstract class Screen
    {
        private bool m_bDrawParent;
        private bool m_bUpdateParent;
        private bool m_bHandleInputParent;

        public Screen(bool drawParent, bool updateParent, bool handleInputParent)
        {
            m_bDrawParent = drawParent;
            m_bUpdateParent = updateParent;
            m_bHandleInputParent = handleInputParent;
            ChristmasCombo.Game1.PushScreen(this);
        }

        public bool DrawParent
        {
            get { return m_bDrawParent; }
        }

        public bool UpdateParent
        {
            get { return m_bUpdateParent; }
        }

        public bool HandleInputParent
        {
            get { return m_bHandleInputParent; }
        }

        public abstract void Draw(TimeTracker gameTime);
        public abstract void Update(TimeTracker gameTime);
        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>
        /// Called when the screen above is popped, with what that screen handed back.
        /// </summary>
        public virtual void OnRegainFocus(string applicatorInfo)
        {
        }
    }
}
