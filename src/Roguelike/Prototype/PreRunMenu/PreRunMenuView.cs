/*
 * Menu view that re-raises the start button's confirm as onClickStartRun. While enabled, it queues
 * focus for the button group at index 0 and listens to the start button; disabling undoes both.
 */
using System;
using BeastBreaker.Player.Title;
using BeastBreaker.ScriptableObjects;
using DG.Tweening;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype.PreRunMenu {
	public class PreRunMenuView : OpenCloseView{
		public ToggleButtonGroup buttonGroup;
		public ToggleButton startRunButton;
		public event Action onClickStartRun, onClickViewMindmap;
		protected override void OnEnable(){
			base.OnEnable();
			ToggleButtonGroup.RegisterPendingFocus(buttonGroup, 0);
			startRunButton.onConfirm += OnClickStartRun;
		}
		protected override void OnDisable(){
			base.OnDisable();
			ToggleButtonGroup.UnregisterPendingFocus(buttonGroup);
			startRunButton.onConfirm -= OnClickStartRun;
		}
        private void OnClickStartRun()=>onClickStartRun?.Invoke();
        private void OnClickViewMindmap()=>onClickViewMindmap?.Invoke();
    }
}
