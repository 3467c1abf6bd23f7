/*
 * Drives the battle music from fight events. Awake hooks the fight manager's wake-up, about-to-die
 * and fight-end events, so the manager must exist by then, and OnDestroy removes them if it still
 * exists. The battle track starts when the beast wakes, with an element parameter chosen from the
 * beast's type. The tier's win or lose track replaces it when the fight resolves. Loading straight
 * from a save restarts the battle track through scene data instead.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Battle
{
    public class BattleMusicController : MonoBehaviour, ISceneDataReceiver
    {
        public MusicTrack musicTrack;

        /// <summary>
        /// Always true, so the win track starts at the about-to-die event and the fight-end handler
        /// skips the beast-defeated case.
        /// </summary>
        private bool doPlayWinMusicEarly => true;

        private void Awake()
        {
            FightManager.I.onBeastWakeUp += OnBeastWakeUp;
            FightManager.I.onBeastAboutToDie += OnBeastAboutToDie;
            FightManager.I.onFightEnd += OnFightEnd;
        }

        private void OnDestroy()
        {
            if (FightManager.I == null)
                return;

            FightManager.I.onBeastWakeUp -= OnBeastWakeUp;
            FightManager.I.onBeastAboutToDie -= OnBeastAboutToDie;
            FightManager.I.onFightEnd -= OnFightEnd;
        }

        public void OnReceivedData(SceneData data)
        {
            SceneTransitioner.SceneTransitionMetadata meta = data.GetData<SceneTransitioner.SceneTransitionMetadata>();

            // Only a scene loaded from a save does this; missing metadata or an ordinary
            // transition leaves the music alone, and all tracks are stopped before the battle
            // track starts.
            if (meta != null && meta.justLoadedSave)
            {
                SoundController.I.StopAllTracks();
                SoundController.I.PlayMusic(musicTrack);
            }
        }

        private async Task OnBeastWakeUp()
        {
            SoundController.I.PlayMusic(musicTrack);

            // One element parameter is set to 1 for each of the four listed element types; any
            // other type plays the track with no element parameter set here.
            switch (FightManager.I.beast.identity.element.type)
            {
                case BeastElementType.Shard:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.BattleShard, 1);
                    break;

                case BeastElementType.Growth:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.BattleGrowth, 1);
                    break;

                case BeastElementType.Forge:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.BattleForge, 1);
                    break;

                case BeastElementType.Arcane:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.BattleArcane, 1);
                    break;
            }
        }

        private async Task OnBeastAboutToDie()
        {
            if (doPlayWinMusicEarly)
            {
                SoundController.I.StopMusic(musicTrack);
                SoundController.I.PlayMusic(FightManager.I.tierData.winTrack);
            }
        }

        private async Task OnFightEnd(EndCondition endCondition)
        {
            // With early win music the beast-defeated case is already handled in
            // OnBeastAboutToDie, so the battle track is not stopped again and the win track is not
            // restarted.
            if (endCondition == EndCondition.BeastDefeated && doPlayWinMusicEarly)
                return;

            SoundController.I.StopMusic(musicTrack);

            switch (endCondition)
            {
                // Dying, quitting and the beast fleeing all count as a loss musically.
                case EndCondition.AvatarDied:
                case EndCondition.PlayerQuit:
                case EndCondition.BeastFlee:
                    SoundController.I.PlayMusic(FightManager.I.tierData.loseTrack);
                    break;

                // Reached only when doPlayWinMusicEarly is false; then the win track plays only if
                // the score screen will be shown, and otherwise nothing follows the stopped battle
                // track.
                case EndCondition.BeastDefeated:
                    if (FightManager.I.doShowScoreScreen)
                        SoundController.I.PlayMusic(FightManager.I.tierData.winTrack);
                    
                    break;
            }
        }
    }
}
