// Stand-in for IceCream namespaces that 011_Zenvozo names in its usings but takes no type from.
// A namespace exists for a referencing assembly only when it holds a type, so each holds a marker.
namespace IceCream.Collections { internal static class NamespaceMarker { } }
namespace IceCream.Common { internal static class NamespaceMarker { } }
namespace IceCream.ComponentSystem { internal static class NamespaceMarker { } }
namespace IceCream.Debugging { internal static class NamespaceMarker { } }
namespace IceCream.Exceptions { internal static class NamespaceMarker { } }
namespace IceCream.Farseer.Collision { internal static class NamespaceMarker { } }
namespace IceCream.Farseer.Collision.Shapes { internal static class NamespaceMarker { } }
namespace IceCream.Framework { internal static class NamespaceMarker { } }
namespace IceCream.Framework.Managers { internal static class NamespaceMarker { } }
namespace IceCream.Helpers { internal static class NamespaceMarker { } }
namespace IceCream.SceneItems.Controllers { internal static class NamespaceMarker { } }
namespace IceCream.SceneItems.Physics { internal static class NamespaceMarker { } }
namespace IceCream.Serialization { internal static class NamespaceMarker { } }
namespace IceCream.Sounds { internal static class NamespaceMarker { } }
namespace IceCream.Tweening { internal static class NamespaceMarker { } }
namespace IceCream.Tweening.Cameras { internal static class NamespaceMarker { } }
namespace IceCream.Xml { internal static class NamespaceMarker { } }
