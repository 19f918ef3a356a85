// Stand-in for IceCream's scenes and scene manager, with only the members 011_Zenvozo calls.
// Scene files (.icescene) are not read: their content is missing, so every scene starts empty, and
// an item the code asks for by name (GetSceneItem, CreateCopy, TemplateItems) that no template
// holds is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.Linq;
using IceCream.Attributes;
using IceCream.Components;
using IceCream.Drawing;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace IceCream
{
    /// <summary>
    /// The loaded scenes. Only the active scene updates. A loaded scene does not take over an active
    /// one; unloading the active scene makes the last scene still loaded the active one.
    /// </summary>
    public static class SceneManager
    {
        private static List<IceScene> _scenes = new List<IceScene>();
        private static IceScene _activeScene;

        public static GlobalDataHolder GlobalDataHolder { get; private set; }

        public static IceScene ActiveScene
        {
            get { return _activeScene; }
            set
            {
                if (value != _activeScene)
                    Changed();
                _activeScene = value;
            }
        }

        /// <summary>How many times the scenes have changed (see CompositeAnimation).</summary>
        internal static int Changes { get; private set; }

        internal static void Changed()
        {
            Changes++;
        }

        internal static IEnumerable<IceScene> Scenes
        {
            get { return _scenes; }
        }

        static SceneManager()
        {
            GlobalDataHolder = new GlobalDataHolder();
        }

        internal static void Reset()
        {
            _scenes.Clear();
            ActiveScene = null;
            GlobalDataHolder = new GlobalDataHolder();
        }

        public static IceScene LoadScene(string fileName)
        {
            IceScene scene = new IceScene();
            _scenes.Add(scene);
            Changed();
            if (ActiveScene == null)
                ActiveScene = scene;
            return scene;
        }

        public static void UnLoadScene(IceScene scene)
        {
            if (!_scenes.Remove(scene))
                return;
            Changed();
            scene.Unload();
            if (ActiveScene == scene)
                ActiveScene = _scenes.LastOrDefault();
        }

        internal static void Update(float elapsedTime)
        {
            if (ActiveScene != null)
                ActiveScene.Update(elapsedTime);
        }
    }

    /// <summary>What all scenes share: the content manager and the global templates.</summary>
    public class GlobalDataHolder
    {
        public ContentManager ContentManager { get; set; }
        public List<SceneItem> TemplateItems { get; private set; }

        public GlobalDataHolder()
        {
            TemplateItems = new List<SceneItem>();
        }
    }

    public class Camera
    {
        public Vector2 Position { get; set; }

        /// <summary>World to screen: the camera's position is drawn at the middle of the screen.</summary>
        public Matrix Matrix
        {
            get { return DrawingManager.CameraMatrix(Position, Vector3.One); }
        }
    }

    public class IceScene
    {
        private bool _loaded = true;

        public Color ClearColor { get; set; }
        /// <summary>Whether the scene is drawn (beneath the active one) while it is not active.</summary>
        public bool WillRenderNotActive { get; set; }
        public List<SceneItem> SceneItems { get; private set; }
        public PlaceholderList<SceneItem> TemplateItems { get; private set; }
        public List<Camera> ActiveCameras { get; private set; }

        public IceScene()
        {
            WillRenderNotActive = true;
            SceneItems = new List<SceneItem>();
            TemplateItems = new PlaceholderList<SceneItem>(() => new SceneItem { IsTemplate = true, IsPlaceholder = true });
            ActiveCameras = new List<Camera> { new Camera() };
        }

        /// <summary>A new, unregistered copy of the template of that name (this scene's, then the global ones).</summary>
        public T CreateCopy<T>(string name) where T : SceneItem, new()
        {
            SceneItem template = TemplateItems.Concat(SceneManager.GlobalDataHolder.TemplateItems)
                .FirstOrDefault(t => t.Name == name && t is T);
            T copy = template != null ? (T)template.Copy() : Placeholder<T>(name);
            copy.SceneParent = this;
            return copy;
        }

        /// <summary>The registered item of that name; a placeholder joins the scene when none is.</summary>
        public T GetSceneItem<T>(string name) where T : SceneItem, new()
        {
            T item = SceneItems.OfType<T>().FirstOrDefault(i => i.Name == name);
            if (item == null)
            {
                item = Placeholder<T>(name);
                RegisterSceneItem(item);
            }
            return item;
        }

        public SceneItem GetSceneItem(string name)
        {
            return GetSceneItem<SceneItem>(name);
        }

        /// <summary>Adds the item to the scene and registers its components.</summary>
        public void RegisterSceneItem(SceneItem item)
        {
            if (item.IsRegistered)
                return;
            SceneManager.Changed();
            item.SceneParent = this;
            item.IsRegistered = true;
            item.MarkForDelete = false;
            SceneItems.Add(item);
            foreach (IceComponent component in item.Components.ToArray())
            {
                component.Owner = item;
                component.OnRegister();
            }
        }

        private static T Placeholder<T>(string name) where T : SceneItem, new()
        {
            T item = new T { Name = name, IsPlaceholder = true };
            PostProcessAnimation postProcess = item as PostProcessAnimation;
            if (postProcess != null)
                postProcess.IceEffect = CreateEffect(name);
            return item;
        }

        /// <summary>A new instance of the effect class named so by its IceEffect attribute, if any.</summary>
        private static IceEffect CreateEffect(string name)
        {
            Type effectType = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(IceEffect).Assembly.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(IceEffect).IsAssignableFrom(t)
                    && (Attribute.GetCustomAttribute(t, typeof(IceEffectAttribute)) as IceEffectAttribute)?.Name == name);
            return effectType != null ? (IceEffect)Activator.CreateInstance(effectType) : null;
        }

        private void UnRegister(SceneItem item)
        {
            SceneManager.Changed();
            item.IsRegistered = false;
            SceneItems.Remove(item);
            foreach (IceComponent component in item.Components.ToArray())
                component.OnUnRegister();
        }

        /// <summary>
        /// Updates each registered item and its enabled components, then drops the items marked for
        /// delete. An event may unload the scene or register items on the way; both are safe.
        /// </summary>
        internal void Update(float elapsedTime)
        {
            for (int i = 0; i < SceneItems.Count && _loaded; i++)
            {
                SceneItem item = SceneItems[i];
                item.Update(elapsedTime);
                foreach (IceComponent component in item.Components.ToArray())
                    if (_loaded && item.IsRegistered && component.Enabled)
                        component.Update(elapsedTime);
            }
            foreach (SceneItem item in SceneItems.Where(i => i.MarkForDelete).ToArray())
                UnRegister(item);
        }

        internal void Unload()
        {
            _loaded = false;
            foreach (SceneItem item in SceneItems.ToArray())
                UnRegister(item);
        }
    }
}
