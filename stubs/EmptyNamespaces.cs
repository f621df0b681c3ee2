// Stand-ins for plug-ins src/ only imports (JSON, localisation and OK libraries): each namespace holds one internal marker so it exists in the built assembly.
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace NPAJson { internal static class NamespaceMarker { } }
namespace I2.Loc { internal static class NamespaceMarker { } }
namespace OK { internal static class NamespaceMarker { } }
