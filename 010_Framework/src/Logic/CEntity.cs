/*
 * Holds an integer id and a set of properties keyed by each property's own id. Each call to Update
 * updates every enabled property.
 */
using System.Collections.Generic;

namespace Framework.Logic
{
    /// <summary>
    /// base entity
    /// </summary>
    public class CEntity
    {
        private int mId;

        private CDictionary<int, CProperty> mProperties;

        public CEntity(int id)
        {
            mId = id;
            mProperties = new CDictionary<int, CProperty>();
        }

        public int GetId()
        {
            return mId;
        }

        /// <summary>
        /// A null property is ignored here and in RemoveProperty.
        /// </summary>
        public void AddProperty(CProperty prop)
        {
            if (prop != null)
            {
                mProperties.Add(prop.GetId(), prop);
            }
        }

        public void RemoveProperty(CProperty prop)
        {
            if (prop != null)
            {
                mProperties.Remove(prop.GetId());
            }
        }

        public void RemoveAllProperties()
        {
            mProperties.Clear();
        }

        /// <summary>
        /// Returns null when no property has that id.
        /// </summary>
        public CProperty GetProperty(int id)
        {
            CProperty result = null;
            if (mProperties.Get(id, out result) == false)
                return null;
            return result;
        }

        /// <summary>
        /// Walks the properties using the dictionary's own enumeration state, which
        /// BeginEnumeration starts. Disabled properties are skipped but stay attached.
        /// </summary>
        public virtual void Update(TTime elapsed)
        {
            CProperty prop = null;
            mProperties.BeginEnumeration();
            while (mProperties.Enumerate(ref prop))
            {
                if (prop.IsEnabled() == true)
                {
                    prop.Update(elapsed);
                }
            }
        }
    }
}
