// Namespaces that src/ imports and does not use (Tobii XR, Tobii Research, CoreComponents,
// Unity Visual Scripting, Unity assertions, Tobii TGI initialization). A namespace exists in an
// assembly only through a type, so each holds one internal marker type.
namespace Tobii.XR { internal static class NamespaceMarker { } }
namespace Tobii.XR.Examples { internal static class NamespaceMarker { } }
namespace Tobii.Research { internal static class NamespaceMarker { } }
namespace CoreComponents.Utilities { internal static class NamespaceMarker { } }
namespace Unity.VisualScripting { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace Tobii.TGI.Initialization { internal static class NamespaceMarker { } }
