// Galnefen namespaces that files import but that hold no type used by them: declared so the
// using directives resolve.
namespace Galnefen.Anim { }
namespace Galnefen.Audio { }
namespace Galnefen.Collision { }
namespace Galnefen.Dialogue { }
namespace Galnefen.Ext { }
namespace Galnefen.Extensions { }
namespace Galnefen.Framework { }
namespace Galnefen.Roguelike { }
namespace Galnefen.SceneManagement { }
namespace Galnefen.SharedAssets { }
namespace Galnefen.Shop { }
namespace Galnefen.UI { }
namespace Galnefen.UISystem.Views { }
namespace Galnefen.Utils { }
namespace Galnefen.VFX { }
