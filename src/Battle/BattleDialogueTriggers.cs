/*
 * Plays battle dialogue scripts through an overlay prefab and holds back beast-related battle
 * events while it does so. Start hooks the fight-start event, and that handler then hooks the
 * beast's core-death and condition events and the avatar's attacked event; OnDestroy removes all
 * of these. PlayDialogue keeps isPlayingDialogue set for its whole run, and each hooked handler
 * returns a task that cannot finish while that flag is set.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.Records;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityAsync;
using Promises;

namespace BeastBreaker.Battle
{
    public class BattleDialogueTriggers : MonoBehaviour
    {
        [SerializeField]
        private AssetReferenceGameObject dialogueOverlay;

        /// <summary>
        /// Set by PlayDialogue from start to end; the event handlers below poll it to know when
        /// they may finish.
        /// </summary>
        private bool isPlayingDialogue = false;

        private void Start()
        {
            FightManager.I.onFightStart += OnFightStart;
        }

        private void OnDestroy()
        {
            // Each source is null-checked before unhooking, so teardown still works when the fight
            // manager, beast or avatar is already gone.
            if (FightManager.I != null)
            {
                FightManager.I.onFightStart -= OnFightStart;

                if (FightManager.I.beast != null)
                {
                    FightManager.I.beast.onCoreDie -= OnCoreDie;
                    FightManager.I.beast.onGainCondition -= OnGainCondition;
                }

                if (FightManager.I.avatar != null)
                    FightManager.I.avatar.entity.onAttacked -= OnAttacked;
            }
        }

        /// <summary>
        /// Runs the scripts one after another in a single overlay instance; with no scripts the
        /// overlay is still loaded, created and destroyed. At the end the whole Dialogue asset
        /// group is unloaded, which covers the overlay prefab and every dialogue data object loaded
        /// here.
        /// </summary>
        public async Task PlayDialogue(params DialogueScriptMetadata[] scripts)
        {
            isPlayingDialogue = true;

            DialogueOverlayController overlay = Instantiate(await BBAssetManager.I.Load<GameObject>(dialogueOverlay, BBAssetGroup.Dialogue, "dialogue overlay")).GetComponent<DialogueOverlayController>();

            int scriptIndex = 0;

            foreach (DialogueScriptMetadata script in scripts)
            {
                DialogueDataObj data = await BBAssetManager.I.Load<DialogueDataObj>(script.dialogueData, BBAssetGroup.Dialogue, "dialogue data scriptable object");

                MusicTrack currentTrack = MusicTrack.None;

                // After the fight, the current track is captured unless the first effect of the
                // script's first line plays its own music; only the first line and first effect
                // are read, and a first line with no effects counts as not playing music.
                if (FightManager.I.isFightOver && (!data.data.lines[0].effects.Any() || data.data.lines[0].effects[0].type != DialogueEffectType.PlayMusic))
                {
                    // The captured track is replayed unless the background is outside, and it is
                    // stopped after the conversation below whether or not it was replayed here.
                    currentTrack = SoundController.I.GetCurrentMusicTrack();

                    if (script.background != DialogueBackground.Outside)
                        SoundController.I.PlayMusic(currentTrack);
                }

                // The last argument is true only for the final script once the fight is over; with
                // three scripts after the fight, only the one at index 2 (3 - 1) gets true.
                await overlay.PlayConversation(data, script.background, FightManager.I.isFightOver && scriptIndex == scripts.Length - 1);

                if (currentTrack != MusicTrack.None)
                    SoundController.I.StopMusic(currentTrack);

                scriptIndex++;
            }

            Destroy(overlay.gameObject);
            BBAssetManager.I.Unload(BBAssetGroup.Dialogue);
            isPlayingDialogue = false;
        }

        private async Task OnFightStart()
        {
            // Beast and avatar are read from the fight manager at fight start, so the hooks follow
            // whichever beast and avatar it holds at that point.
            FightManager.I.beast.onCoreDie += OnCoreDie;
            FightManager.I.beast.onGainCondition += OnGainCondition;
            FightManager.I.avatar.entity.onAttacked += OnAttacked;
        }

        private async Task OnAttacked(AttackRecord record)
        {
            // Only attacks from a beast component are held back; any other attacker, or none, lets
            // the task finish at once.
            if (record.attackingEntity != null && record.attackingEntity.isBeastComponent)
            {
                // Waiting one frame first means a dialogue that begins within the current frame is
                // already flagged when the wait below checks.
                await Await.NextUpdate();

                await Await.Until(() => !isPlayingDialogue);
            }
        }

        private async Task OnGainCondition(BeastCondition condition)
        {
            // The same one-frame yield and dialogue wait as OnAttacked, applied to every condition
            // the beast gains.
            await Await.NextUpdate();

            await Await.Until(() => !isPlayingDialogue);
        }

        private async Task OnCoreDie(BeastCore core)
        {
            // Once the beast's death animation has begun, the task finishes at once instead of
            // waiting for dialogue.
            if (!FightManager.I.beast.deathEffect.hasBegunDeathAnimation)
            {
                await Await.NextUpdate();

                await Await.Until(() => !isPlayingDialogue);
            }
        }
    }
}
