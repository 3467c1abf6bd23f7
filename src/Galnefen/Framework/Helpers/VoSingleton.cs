using UnityEngine;

/// <summary>
/// Base of a scene singleton: the instance registers itself as I when it wakes and clears it when
/// destroyed. I is null while none is awake; nothing is created on access (compare
/// SingletonManager). Global, since its users do not all import Galnefen.
/// </summary>
public class VoSingleton<T> : MonoBehaviour where T : VoSingleton<T>
{
    public static T I { get; private set; }

    public virtual void Awake()
    {
        I = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }
}
