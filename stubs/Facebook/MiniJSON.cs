// Stand-in for Facebook.MiniJSON: src only imports the namespace (FacebookLoginManager.cs) and uses
// nothing from it, so an internal marker type is all that makes the namespace exist.
namespace Facebook.MiniJSON { internal static class NamespaceMarker { } }
