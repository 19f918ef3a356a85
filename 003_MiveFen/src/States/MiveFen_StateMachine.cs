using System;
using Microsoft.Xna.Framework;

namespace MiveFen.States
{
    /// <summary>
    /// Base for all state machines. T is the class that owns the
    /// state machine
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MiveFen_StateMachine<T>
    {
        /// <summary>
        /// Holds the one active state. It stays null until the first ChangeState, and Update does
        /// nothing until then.
        /// </summary>
        private MiveFen_BaseState<T> m_currentState;
        private T m_owner;

        public MiveFen_BaseState<T> CurrentState
        {
            get { return m_currentState; }
        }

        public T Owner 
        {
            get { return m_owner; }
        }


        public MiveFen_StateMachine(T owner)
        {
            m_owner = owner;
        }
        /// <summary>
        /// Calls the update method on the current state
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if(m_currentState != null)
            {
                m_currentState.Update(Owner, gameTime);
            }
        }
        public virtual void ChangeState(MiveFen_BaseState<T> newState)
        {
            // A null state is refused before the old state exits, so a failed call leaves the
            // current state running.
            if(newState == null)
            {
                throw new Exception("newState == null in stateMachine");
            }
            //call exit method of old state
            if(m_currentState != null)
            {
                // Exit runs before the new state is assigned and Enter runs after. This holds even
                // when the new state is the same as the current one.
                m_currentState.Exit(Owner);
            }
            //change state to the new state
            m_currentState = newState;
            //call entry method
            m_currentState.Enter(Owner);
  
        }
       

    }
}
