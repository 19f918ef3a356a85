/*
 * Generic base for states whose Enter, Update, Exit and Draw receive the caller of type T; Copy
 * returns null unless overridden.
 */
using Microsoft.Xna.Framework;

namespace MiveFen.States
{
    public abstract class MiveFen_BaseState<T>
    {
       public MiveFen_BaseState()
       {}
       public virtual MiveFen_BaseState<T> Copy()
       { return null; }
       public abstract void Enter(T caller);
       public abstract void Update(T caller, GameTime gameTime);
       public abstract void Exit(T caller);
       public virtual void Draw(T caller)
       { }
    }
}
