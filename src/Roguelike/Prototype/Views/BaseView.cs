/*
 * Generic base for views that hold one data value and redraw through OnDataChanged on every
 * SetData. Show(newData) stores and redraws before activating the GameObject, while Show and Hide
 * toggle only its active state.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public abstract class BaseView<T> : MonoBehaviour
    {
        protected T data;

        protected abstract void OnDataChanged();
        
        public void SetData(T newData)
        {
            data = newData;
            OnDataChanged();
        }
        
        public void Show(T newData)
        {
            SetData(newData);
            Show();
        }
        
        public virtual void Show()
        {
            this.gameObject.SetActive(true);
        }
        public virtual void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
