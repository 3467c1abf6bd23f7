/*
 * Shared serializable settings: graphics values and audio levels, each a SettingsState with
 * defaults, grouped under BaseSettings.
 */
#pragma warning disable 1591

namespace Galnefen {
  using System;
  using UnityEngine;

  [Serializable]
  public partial class BaseGraphicsSettings : SettingsState {
    public float uiScale = 0.8f;
    public DisplayMode displayMode = DisplayMode.FullScreenWindow;
    public int resolutionX = 1920;
    public int resolutionY = 1080;
    public bool vsyncEnabled = true;
  }

  [Serializable]
  public partial class BaseAudioSettings : SettingsState {
    public float masterLevel = 1f;
    public float sfxLevel = 1f;
    public float musicLevel = 1f;
  }

  public partial class BaseSettings : SettingsState {
    /// <summary>
    /// Neither group has an initializer, so both stay null until they are assigned or filled in.
    /// </summary>
    public BaseGraphicsSettings graphics;
    public BaseAudioSettings audio;
  }
}
