// Namespaces that the files import but take nothing from.
namespace Sensors { }
namespace Particles { }
namespace LevelGeneration { }
namespace Graphics { }
