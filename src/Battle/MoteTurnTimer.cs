/*
 * Counts player turns down on a mote and removes it after turnsBeforeDestroy turns. It subscribes
 * to FightManager's player-turn-start event in Awake and unsubscribes in OnDestroy. With one turn
 * left it starts a looping white flash and shows the outer ring. On the last turn it detaches the
 * ring, lets its particles play one final non-looping cycle, and destroys both the ring and the
 * mote.
 */
using System.Threading.Tasks;
using BeastBreaker;
using DG.Tweening;
using UnityEngine;

namespace Battle
{
    public class MoteTurnTimer : MonoBehaviour
    {
        [SerializeField]
        private int turnsBeforeDestroy = 3;
        [SerializeField]
        private GameObject outerRing;

        [Header("Flash")]
        [SerializeField]
        [Galnefen.Attributes.Cached]
        private SpriteRenderer sprite;
        [SerializeField]
        private float flashDuration = 0.2f;
        [SerializeField]
        private float delayBetweenFlash = 1f;
        [SerializeField]
        private Ease flashEase;

        private int turnsLeft;

        private void Awake()
        {
            turnsLeft = turnsBeforeDestroy;
            VoSingleton<FightManager>.I.onPlayerTurnStart += OnTurn;
        }

        private void OnDestroy()
        {
            if (VoSingleton<FightManager>.I != null)
            {
                VoSingleton<FightManager>.I.onPlayerTurnStart -= OnTurn;
            }
        }

        private async Task OnTurn()
        {
            turnsLeft--;

            if (turnsLeft == 0)
            {
                outerRing.transform.SetParent(null);
                ParticleSystem ringParticles = outerRing.GetComponent<ParticleSystem>();
                ringParticles.Stop();
                ParticleSystem.MainModule main = ringParticles.main;
                main.loop = false;
                ringParticles.Play();
                Destroy(outerRing, main.duration);
                Destroy(gameObject);
            }
            else if (turnsLeft == 1)
            {
                Sequence flash = DOTween.Sequence();
                flash.Append(sprite.DOColor(Color.white, flashDuration).From().SetEase(flashEase));
                // Each loop lasts flashDuration, then delayBetweenFlash plus (1 - flashDuration);
                // with the defaults that is 0.2 + 1 + 0.8 = 2 seconds.
                flash.AppendInterval(delayBetweenFlash + (1f - flashDuration));
                flash.SetLink(gameObject);
                flash.SetLoops(-1);
                flash.Play();
                outerRing.SetActive(true);
            }
        }
    }
}
