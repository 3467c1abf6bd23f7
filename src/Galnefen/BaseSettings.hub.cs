#pragma warning disable 1591

namespace Galnefen {
  using UnityEngine;

  public partial class BaseGraphicsSettings {
  }

  public partial class BaseAudioSettings {
  }

  public partial class BaseSettings {
  }
}
