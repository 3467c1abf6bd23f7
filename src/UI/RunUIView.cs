using Galnefen;
using UnityEngine;

namespace BeastBreaker.UI
{
    /// <summary>
    /// The run's top-level canvas. The battle view places its world-space UI through
    /// canvasTransform and fits the arena to playfield.
    /// </summary>
    public class RunUIView : OpenCloseView
    {
        public RectTransform canvasTransform;
        public RectTransform playfield;
    }
}
