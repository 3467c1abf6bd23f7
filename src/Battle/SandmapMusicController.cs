/*
 * Starts the assigned music track through the sound controller when this object wakes.
 */
using UnityEngine;
using BeastBreaker.Data;

namespace BeastBreaker.Battle
{
public class SandmapMusicController : MonoBehaviour
{
    public MusicTrack musicTrack;

    void Awake()
    {
        SoundController.I.PlayMusic(musicTrack);
    }

}
}
