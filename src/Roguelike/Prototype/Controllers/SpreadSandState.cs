/*
 * Spreads sand once on entering, then buries the player if their current cell became sand, or
 * otherwise hands control back through the done callback.
 */
using System;
using UnityEngine;
namespace BeastBreaker.Roguelike.Prototype.Controllers{
    public class SpreadSandState : MonoBehaviourFsmState<PrototypeController>{
		private Action doneCallback;
		public void Init(Action doneCallback){
			this.doneCallback = doneCallback;
		}
		public override void Enter(){
			context.runState.sandController.Spread(context);
			if(context.runState.curCell.isSand){
				context.OnPlayerBuried();
			}else{
				doneCallback?.Invoke();
			}
		}
    }
}
