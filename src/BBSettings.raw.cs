/*
 * Serializable game settings: BBGameSettings holds three tunable values with defaults, and
 * BBSettings nests one of them in its game field on top of BaseSettings<BBSettings>.
 */
#pragma warning disable 1591

namespace BeastBreaker {
  using System;
  using UnityEngine;
  using Galnefen;

  [Serializable]
  public partial class BBGameSettings : SettingsState {
    [Tooltip("скорость камеры")]
    public float zoomIntensity = 3f;
    [Tooltip("Уровень затемнения в зависимости от таймера")]
    public float shakeIntensity = 2.5f;
    [Tooltip("Быстрый режим игры (количество оставшихся карт)")]
    public bool fastMode = false;
  }

  [Serializable]
  public partial class BBSettings : BaseSettings<BBSettings> {
    /// <summary>
    /// This field has no initializer, so it is null until it is assigned or filled by
    /// deserialization.
    /// </summary>
    public BBGameSettings game;
  }
}
