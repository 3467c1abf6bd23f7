// Stand-in for the Unity engine: namespaces that src imports but takes nothing from. A namespace without a type does not reach
// the compiled assembly, so each holds an internal marker.
namespace UnityEngine.UIElements { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
namespace UnityEngine.Scripting.APIUpdating { internal static class NamespaceMarker { } }
