// Stand-in for IceCream's component system: behaviours attached to scene items, and the attributes
// that name components, their properties and effects. Only the members 011_Zenvozo calls.
using System;
using IceCream.SceneItems;

namespace IceCream.Components
{
    /// <summary>
    /// A behaviour attached to a scene item. The scene calls OnRegister when the item is registered,
    /// Update each frame while the component is Enabled, and OnUnRegister when the item leaves.
    /// </summary>
    public abstract class IceComponent
    {
        public SceneItem Owner { get; set; }

        public bool Enabled { get; set; }

        public virtual void OnRegister()
        {
        }

        public virtual void OnUnRegister()
        {
        }

        public abstract void Update(float elapsedTime);

        /// <summary>Copies this component's settings onto another one of its type.</summary>
        public virtual void CopyValuesTo(object target)
        {
            (target as IceComponent).Enabled = Enabled;
        }
    }
}

namespace IceCream.Attributes
{
    /// <summary>Names a component class for the scene files.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IceComponentAttribute : Attribute
    {
        public IceComponentAttribute(string name)
        {
        }
    }

    /// <summary>Names a component property for the scene files, with its default value.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IceComponentPropertyAttribute : Attribute
    {
        public IceComponentPropertyAttribute(string name)
        {
        }

        public IceComponentPropertyAttribute(string name, string defaultValue)
        {
        }
    }

    /// <summary>Names an effect class; a post-process item of that name draws through it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IceEffectAttribute : Attribute
    {
        public string Name { get; private set; }

        public IceEffectAttribute(string name)
        {
            Name = name;
        }
    }
}
