// Namespaces that some files import without using anything from them.
namespace VeldaNix.LibCs.NamedRegisters
{
    internal static class NamespaceAnchor { }
}
