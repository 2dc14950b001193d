// Stand-in for the Photon Chat namespace: src only imports it (DoNotDestroy.cs) and uses nothing from
// it, so an internal marker type is all that makes the namespace exist.
namespace Photon.Chat { internal static class NamespaceMarker { } }
