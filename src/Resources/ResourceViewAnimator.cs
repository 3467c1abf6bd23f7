/*
 * Feeds the amount of the sibling ResourceView's resource into an Animator. It sets the integer
 * "Amount" and fires a "Gain" or "Lose" trigger on each change. When the view's resource is
 * replaced, it rebinds to the new one.
 */
using UnityEngine;

namespace BeastBreaker.Resources
{
    [RequireComponent(typeof(ResourceView))]
    public class ResourceViewAnimator : MonoBehaviour
    {
        public ResourceView resourceView { get; private set; }
        /// <summary>
        /// Holds the resource actually subscribed to, so StopListening can unsubscribe it after the
        /// view has moved on.
        /// </summary>
        public Resource resource { get; private set; }
        public Animator animator;

        private void Awake ()
        {
            resourceView = GetComponent<ResourceView>();
        }

        void OnEnable ()
        {
            resourceView.onResourceChange += OnResourceChange;
            StartListening();
        }

        void OnDisable ()
        {
            resourceView.onResourceChange -= OnResourceChange;
            StopListening();
        }

        /// <summary>
        /// Unbinds from the old resource, then binds to the view's new one.
        /// </summary>
        void OnResourceChange ()
        {
            StopListening();
            StartListening();
        }

        void StartListening ()
        {
            if( resourceView.resource == null )
                return;

            resource = resourceView.resource;
            resource.onChangeAmount += OnChangeAmount;

            // Syncs the current amount right away, without firing a trigger.
            animator.SetInteger("Amount", resource.amount);
        }

        void StopListening ()
        {
            if( resource == null )
                return;

            resource.onChangeAmount -= OnChangeAmount;
            resource = null;
        }

        void OnChangeAmount ( ResourceChangeRecord record )
        {
            animator.SetInteger("Amount", record.resultAmount);

            // Equal start and result amounts fire neither trigger.
            if( record.resultAmount > record.startAmount )
            {
                animator.SetTrigger("Gain");
            }
            else if( record.resultAmount < record.startAmount )
            {
                animator.SetTrigger("Lose");
            }
        }
    }
}
