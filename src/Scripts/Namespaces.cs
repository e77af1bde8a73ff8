// Namespaces that files import and nothing of which they use: ParadoxDecks.Network, Assets.Scripts, Google2u.
namespace ParadoxDecks.Network { }
namespace Assets.Scripts { }
namespace Google2u { }
