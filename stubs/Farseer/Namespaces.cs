// A plain stand-in for Farseer Physics 2.x (no registry serves it): see README.md (stubs).
// Some part files name these namespaces in a using directive and take nothing from them (the
// later library's names among them); a namespace is seen from another assembly only through a
// type, so each holds one empty internal marker.
namespace FarseerGames.FarseerPhysics.Interfaces { internal static class NamespaceMarker { } }
namespace FarseerGames.FarseerPhysics.Mathematics { internal static class NamespaceMarker { } }
namespace FarseerGames.Factories { internal static class NamespaceMarker { } }
namespace FarseerPhysics { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Collision { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Collision.Shapes { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Common { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Common.Decomposition { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Common.PolygonManipulation { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Controllers { internal static class NamespaceMarker { } }
namespace FarseerPhysics.DebugViews { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Dynamics { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Dynamics.Contacts { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Dynamics.Joints { internal static class NamespaceMarker { } }
namespace FarseerPhysics.Factories { internal static class NamespaceMarker { } }
