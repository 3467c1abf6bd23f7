/*
 * Wraps every ParticleSystem under this object and reports when a played effect has died out. Play
 * turns emission on and StopEmitting turns it off, while Update polls isAlive during play, invokes
 * onFinish once and optionally destroys the object.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Battle
{
// A ParticleEffect is a loose particle wrapper that finishes playing
// when its last particle is destroyed
// It can be used for one-shot effects

[RequireComponent(typeof(ParticleSystem))]
public class ParticleEffect : MonoBehaviour
{

    #region SerializeFields
    [SerializeField]
    bool disableLoopingInGame = false;

    [SerializeField]
    bool removeAnimatorInGame = false;

    [SerializeField]
    bool selfDestruct = false;
    #endregion

    #region Data
    public Action onFinish;
    ParticleSystem[] particleSystems;

    bool isPlaying = false;
    bool isEmitting = false;
    #endregion

    #region Properties
    /// <summary>
    /// True while any system is alive and either emission is still on or it still has particles, so
    /// after StopEmitting the effect lives until its last particle is gone. Before Awake it is
    /// false.
    /// </summary>
    public bool isAlive
    {
        get
        {
            if (particleSystems == null)
                return false;
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].IsAlive())
                {
                    if (isEmitting || particleSystems[i].particleCount > 0)
                        return true;
                }
            }
            return false;
        }
    }
    #endregion

    #region Methods
    public void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        isPlaying = false;
        isEmitting = false;

        // Turning looping off lets each system stop after its duration, so isAlive can become
        // false without StopEmitting being called.
        if (disableLoopingInGame)
        {
            foreach (ParticleSystem ps in particleSystems)
            {
                var main = ps.main;
                main.loop = false;
            }
        }

        if (removeAnimatorInGame)
        {
            Animator animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                Destroy(animator);
            }
        }
    }

    void Update()
    {
        if (isPlaying && !isAlive)
        {
            // Clearing the flag first means onFinish fires once per Play call.
            isPlaying = false;
            onFinish?.Invoke();
            if (selfDestruct)
                Destroy(gameObject);
        }
    }

    public void Play()
    {
        // Only the emission modules are switched; ParticleSystem.Play is not called here.
        foreach (ParticleSystem ps in particleSystems)
        {
            var em = ps.emission;
            em.enabled = true;
        }
        isPlaying = true;
        isEmitting = true;
    }

    public void StopEmitting()
    {
        isEmitting = false;
        foreach (ParticleSystem ps in particleSystems)
        {
            var em = ps.emission;
            em.enabled = false;
        }
    }
    #endregion

}
}
