/*
 * Generic base for states that share a context object; each lifecycle hook does nothing by
 * default.
 */
namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class FsmState<TContext>
    {
        public TContext context { get; set; }

        public virtual void Enter(){}

        public virtual void Exit(){}

        public virtual void Update(){}

        public virtual void Cleanup(){}
    }
}
