/*
 * Sets hold a designer-authored item array. Once Init runs, they also hold a runtime list copied
 * from it, and picking, adding and removing all work on that list, so the serialized array stays
 * as authored. Set modifiers are mindmap unlock behaviours that add their listed items to a target
 * set, or remove them from it, when a node unlocks. Each concrete set and modifier pair binds this
 * to one item definition type.
 */
using System.Collections.Generic;
using BeastBreaker.Roguelike.Prototype;
using Data.Nettle;
using UnityEngine;
using Galnefen;

namespace Data.Mindmap
{
    public abstract class Set : ScriptableObject
    {
        public virtual void Init()
        {
        }
    }

    public abstract class Set<T> : Set where T : ScriptableObject
    {
        [SerializeField] private T[] items;

        /// <summary>
        /// This is null until Init runs, so allItems, PickRandom, Add and Remove all need Init
        /// first.
        /// </summary>
        private List<T> runtimeItems;
        public List<T> allItems => runtimeItems;


        public override void Init()
        {
            base.Init();

            // Calling Init again discards runtime changes and restores the authored items.
            runtimeItems = new List<T>(items);
        }

        public T PickRandom()
        {
            runtimeItems.ShuffleList();

            return runtimeItems.PickRandom();
        }

        public void Add(T item)
        {
            // Duplicates are allowed, so adding an item twice keeps two entries.
            runtimeItems.Add(item);
        }

        public void Remove(T item)
        {
            // List.Remove drops only the first matching entry and does nothing if the item is
            // absent.
            runtimeItems.Remove(item);
        }
    }

    public abstract class SetModifier : MindmapNodeUnlock
    {
    }

    public abstract class SetModifier<TSet, TItem> : SetModifier where TSet : Set<TItem> where TItem : ScriptableObject
    {
        public TSet set;
        public Mode mode;
        public TItem[] items;

        public override void OnUnlock()
        {
            // Every listed item gets the same mode, and set must be assigned before the node
            // unlocks.
            foreach (var item in items)
            {
                switch (mode)
                {
                    case Mode.Add:
                        set.Add(item);
                        break;
                    case Mode.Remove:
                        set.Remove(item);
                        break;
                }
            }
        }
        
        public enum Mode
        {
            Add,
            Remove,
        }
    }

    [CreateAssetMenu(menuName = "Beast Breaker/Sets/Consumable")]
    public class ConsumableSet : Set<ConsumableDefinition>
    {
    }

    public class ConsumableSetModifier : SetModifier<ConsumableSet, ConsumableDefinition>
    {
    }
    
    [CreateAssetMenu(menuName = "Beast Breaker/Sets/Enhancement")]
    public class EnhancementSet : Set<EnhancementDefinition>
    {
    }

    public class EnhancementSetModifier : SetModifier<EnhancementSet, EnhancementDefinition>
    {
    }
    
    [CreateAssetMenu(menuName = "Beast Breaker/Sets/Nettle Card")]
    public class NettleCardSet : Set<NettleCardDefinition>
    {
    }
    
    public class NettleCardSetModifier : SetModifier<NettleCardSet, NettleCardDefinition>
    {
    }

    [CreateAssetMenu(menuName = "Beast Breaker/Sets/Relic")]
    public class RelicSet : Set<RelicDefinition>
    {
    }
    
    public class RelicSetModifier : SetModifier<RelicSet, RelicDefinition>
    {
    }
    
    [CreateAssetMenu(menuName = "Beast Breaker/Sets/Sword Part")]
    public class SwordPartSet : Set<SwordPartDefinition>
    {
    }
    
    public class SwordPartSetModifier : SetModifier<SwordPartSet, SwordPartDefinition>
    {
    }
}
