using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts
{
    [RequireComponent(typeof(Beast))]
    public class BeastMotePool : MonoBehaviour
    {
        Beast beast;

        void Awake()
        {
            beast = GetComponent<Beast>();
        }

        void Start()
        {
            // Droppers are still disabled here, so motes added later by a loot modifier won't drop
            // either.
            if(!beast.identity.dropsMotes)
			{
                DisableAllMoteDroppers();
                return;
			}

            // This calculation is performed at the start of battle so drop count changes made in the editor show up in the play session

            int beastLevel = (int)beast.stats.level;
            // This always reads the standard table, never the new game plus one.
            int moteDropCount = FightManager.I.moteData.GetMoteDropAmount(beastLevel, false);

            MoteDropper[] subDroppers = GetComponentsInChildren<MoteDropper>();
            int dropCount = 0;

            if(subDroppers.Length == 0)
			{
                Debug.LogWarning("No mote droppers defined on any of " + beast.name + "'s cores!");
                return;
			}

            float weightSum = subDroppers.Sum(x => x.dropWeight);

            // A zero weight sum would mean dividing by zero in the per-panel shares.
            if(weightSum == 0f)
			{
                Debug.LogWarning("Mote droppers on " + beast.name + " have weights that sum to 0!");
                DisableAllMoteDroppers();
                return;
			}

            // Get the total amount of drops to divy up
            foreach (var subDropper in subDroppers)
            {
                // Each share is rounded on its own, so the total can differ from moteDropCount;
                // with 10 motes over three equal weights the shares are 3 each, 9 in total.
                dropCount += Mathf.RoundToInt((moteDropCount * subDropper.dropWeight) / weightSum);
            }

            List<Mote> dropPool = FightManager.I.moteData.GetDroppedMoteTypes(FightManager.I.biome, beast.identity, false);

            if(dropPool.Count == 0)
			{
                Debug.LogWarning("Beast " + beast.name + " does not drop any mote types!");
                DisableAllMoteDroppers();
                return;
			}

            // Add in extra mote drops to fill the set out
            List<Mote> motes = new List<Mote>();
            // Cycles through the pool in order until the count is met; 5 drops from [A, B] gives
            // A, B, A, B, A.
            while(motes.Count < dropCount)
            {
                foreach(var mote in dropPool)
                {
                    if(motes.Count < dropCount)
					{
                        motes.Add(mote);
					}
                }
            }

            // Shuffle the list of motes so all the drops aren't in order by panel
            for (int i = 0; i < motes.Count; ++i)
            {
                // A Fisher-Yates shuffle; the range starts at i, so every ordering is equally
                // likely.
                int rand = UnityEngine.Random.Range(i, motes.Count);
                Mote temp = motes[i];
                motes[i] = motes[rand];
                motes[rand] = temp;
            }

            Debug.Log("MOTES > Beast mote counts: " + string.Join(", ", dropPool.Select((mote) => string.Format("{0}x {1}", motes.Count(x => x == mote), mote))));

            // Put the drops back on their respective pieces
            int used = 0;
            foreach (var subDropper in subDroppers)
            {
                // Uses the same rounding as the total above, so used never passes motes.Count.
                int panelDropCount = Mathf.RoundToInt((moteDropCount * subDropper.dropWeight) / weightSum);
                for (int i = 0; i < panelDropCount; ++i)
                {
                    subDropper.AddMoteDrop(motes[used]);
                    used++;
                }
            }
        }

        void DisableAllMoteDroppers()
		{
            MoteDropper[] subDroppers = GetComponentsInChildren<MoteDropper>();
            foreach(MoteDropper subDropper in subDroppers)
			{
                subDropper.PreventMotesFromDropping();
			}
		}
    }
}
