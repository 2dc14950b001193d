// Stand-in for the Beebyte Obfuscator namespace: src only imports it (StoreManager.cs) and uses none of
// its attributes, so an internal marker type is all that makes the namespace exist.
namespace Beebyte.Obfuscator { internal static class NamespaceMarker { } }
