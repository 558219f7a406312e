// Namespaces that some files import without using anything from them.
namespace VeldaNix.SmartReader.NortaVexV1
{
	internal static class MultiConfNamespaceAnchor { }
}

namespace VeldaNix.SmartReader.Simulator
{
	internal static class MultiConfNamespaceAnchor { }
}
