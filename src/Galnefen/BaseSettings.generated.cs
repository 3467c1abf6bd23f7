#pragma warning disable 1591

namespace Galnefen {
  using UnityEngine;
}
