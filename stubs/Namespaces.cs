// Stand-in for namespaces the game's files import and use nothing from (plug-ins and own code not shipped).
namespace PQ { }
namespace Core { }
namespace Config { }
namespace IxmetorServer.Message { }
namespace LantaVio.Utils { }
namespace LantaVio.Avatar.LookAt { }
namespace LantaVio.Common { }
namespace LantaVio.Manager { }
namespace UnityEngine.UI { }
namespace RenderHeads.Media.AVProVideo { }
