#pragma warning disable 1591

namespace BeastBreaker {
  using UnityEngine;
  using Galnefen;

  public partial class BBSettings {
  }
}
