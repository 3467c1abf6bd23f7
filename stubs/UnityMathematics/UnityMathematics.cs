// Stand-in for Unity.Mathematics and Unity.Collections: src/ imports both and uses nothing from them; a namespace exists in an assembly only through a type in it.
namespace Unity.Mathematics { internal static class NamespaceMarker { } }
namespace Unity.Collections { internal static class NamespaceMarker { } }
