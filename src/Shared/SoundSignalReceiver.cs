/*
 * Maps string ids to FMOD event paths so that a signal can play a one-shot sound by id.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

namespace BeastBreaker.Shared {
    public class SoundSignalReceiver : MonoBehaviour {
        [System.Serializable]
        public class SoundId {
            public string id;
            [EventRef] public string sound;
        }

        public List<SoundId> soundIds = new List<SoundId>();

        public void Signal_PlaySound(string id) {
            // SingleOrDefault throws if two entries share an id; an unknown id logs a warning and
            // plays nothing.
            var soundId = soundIds.SingleOrDefault(s => s.id == id);
            if (soundId == null) {
                Debug.LogWarning("SoundSignalReceiver: Could not find sound with id " + id, this);
                return;
            }

            SoundController.I.PlayOneShot(soundId.sound);
        }
    }
}
