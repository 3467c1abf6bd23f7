/*
 * Base for controller states: empty virtual Enter, Exit, Tick and Cleanup hooks plus a settable
 * context that states read from Enter onward.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public abstract class MonoBehaviourFsmState<T> : MonoBehaviour, IFsmState<T> {
		public T context { get; set; }

		public virtual void Enter() { }

		public virtual void Exit() { }

		public virtual void Tick() { }

		public virtual void Cleanup() { }
	}
}
