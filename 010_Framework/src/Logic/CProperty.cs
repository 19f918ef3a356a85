/*
 * Holds an integer id and an enabled flag that starts true; Enable and Disable toggle the flag,
 * and Update is an empty virtual hook that subclasses override to act on elapsed time.
 */
namespace Framework.Logic
{
    public class CProperty
    {
        // Member variables
        int mId;
        bool mEnabled;

        // Constructor
        public CProperty(int id)
        {
            mId = id;
            mEnabled = true;
        }

        // Public functions
        public int GetId()
        {
            return mId;
        }

        public void Enable()
        {
            mEnabled = true;
        }

        public void Disable()
        {
            mEnabled = false;
        }

        public bool IsEnabled()
        {
            return mEnabled;
        }

        // Can be overloaded
        public virtual void Update(TTime elapsed)
        {
        }
    }
}
