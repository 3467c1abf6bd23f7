/*
 * Shows the frame rate, taken from the last frame's delta time, above the screen resolution in a
 * text label and refreshes it every frame. The resolution string is cached and rebuilt only when
 * the platform reports a change in screen size.
 */
using TMPro;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.DebugTools
{
    public class DebugFpsResolutionView : MonoBehaviour
    {
        [SerializeField, Cached]
        private TMP_Text text;

        private string resolution;

        private void Awake()
        {
            PlatformState.onChangeScreenSize += OnChangeScreenSize;
            OnChangeScreenSize();
        }


        private void OnDestroy()
        {
            PlatformState.onChangeScreenSize -= OnChangeScreenSize;
        }

        private void Update()
        {
            Refresh();
        }

        private void Refresh()
        {
            text.text = $"{1f / Time.deltaTime:00}\n{resolution}";
        }

        private void OnChangeScreenSize()
        {
            resolution = Screen.currentResolution.ToString();
            Refresh();
        }
    }
}
