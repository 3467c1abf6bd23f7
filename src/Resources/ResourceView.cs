/*
 * Base for components that display a resource; subclasses bind and unbind through SetResource and
 * ClearResource.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Resources
{
    public abstract class ResourceView : MonoBehaviour
    {
        public Action onResourceChange;

        Resource _resource;
        public Resource resource
        {
            get => _resource;
            // Every assignment, null included, raises onResourceChange so components such as
            // ResourceViewAnimator can rebind.
            protected set
            {
                _resource = value;
                onResourceChange?.Invoke();
            }
        }

        public virtual void Flash () { }
        public abstract void SetResource ( Resource resource );
        public abstract void ClearResource ();
        public virtual void DisplayUnknown ()
        {
            Debug.LogWarning("DisplayUnknown() is unimplemented.");
        }

    }
}
