/*
 * Turns the motes gained in a battle into one pooled mote view per spark and reveals them. SetData
 * reads each spark's current mote count from the avatar's spark data and packs it into a MoteData
 * with the gain, icons and motes per spark. Each MoteView is spawned and filled in SetData, so
 * SetData must run before Show or Skip, or they only drive the fader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Scoring {
    /// <summary>
    /// Plain carrier from CollectedMotesView to MoteView: startMoteCount is the count read from
    /// spark data, addedMoteCount the battle's gain for that spark.
    /// </summary>
    public class MoteData {
        public UnityEngine.AddressableAssets.AssetReferenceSprite fullSprite, emptySprite;
        public int startMoteCount, addedMoteCount, motesPerSpark;
        public string displayName;
    }
    public class CollectedMotesView : MonoBehaviour, IAnimatedView {
        [SerializeField] PrefabPool moteViewPool;
        [SerializeField] CanvasGroupFader fader;
        List<MoteView> views = new List<MoteView>();

        /// <summary>
        /// views is never cleared here, so a second call adds a second set of spawned views after
        /// the first.
        /// </summary>
        public void SetData(BattleEndData battleData) {
            var motes = battleData.motes
                .Select(entry => {
                    var spark = entry.Key;
                    var sparkValue = entry.Value;
                    // Read at SetData time, this becomes the bar's starting value, and the
                    // battle's gain is animated on top of it.
                    var collected = GlobalGameData.I.avatarData.sparkData.GetMoteCount(spark);
                    var total = GlobalGameData.I.avatarData.sparkData.GetSparkCount(spark);
                    var motesPerSpark = spark.motesPerSpark;
                    return new MoteData {
                        fullSprite = spark.iconFull,
                        emptySprite = spark.iconEmpty,
                        startMoteCount = collected,
                        addedMoteCount = sparkValue,
                        motesPerSpark = motesPerSpark,
                        displayName = spark.displayName
                    };
                })
                .ToArray();

            for (var i = 0; i < motes.Length; i++) {
                var moteView = moteViewPool.Spawn<MoteView>();
                moteView.SetData(motes[i]);
                views.Add(moteView);
            }
        }

        public async Task Show(CancellationToken cancellationToken) {
            // Show the surrounding view for collected motes.
            await fader.Show(cancellationToken);

            // Show individual mote views
            for (var i = 0; i < views.Count; i++) {
                // Each view is awaited in turn, so they animate one after another in the order
                // battleData.motes enumerates.
                await views[i].Show(cancellationToken);
            }
        }

        public void Skip() {
            fader.Skip();
            // Unlike Show, this does not wait; every view jumps to its end state at once.
            for (var i = 0; i < views.Count; i++) {
                views[i].Skip();
            }
        }
    }
}
