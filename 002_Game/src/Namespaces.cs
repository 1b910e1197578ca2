// Namespaces that files of both parts import, from libraries that are not part of this source.
// Nothing the files use is declared in them; they are declared here so that the imports bind.
namespace Centre.Serialization { }
namespace Game.SolveActions { }
namespace GeneralUtils { }
namespace Iteration { }
namespace Logic { }
namespace Obbetia.InputModule { }
namespace Obbetia.Missions { }
namespace Obbetia.Platform { }
namespace Obbetia.Tools { }
namespace Obbetia.UI { }
namespace Obbetia.Utilities { }
namespace Platforms.Unity { }
namespace Procedural.IEnum { }
namespace Torteren.CoreLTS.Serialisation { }
namespace Torteren.Platform.Unity.Serialisation { }
namespace Torteren.Platform.Unity.Types { }
namespace TournamentLoaderEntities { }
namespace VectorVectorTypes { }
namespace pru.managed { }
namespace SonyNP { }
