/*
 * Holds an ordered list of resource objects with an optional cap and raises events as items come
 * and go. Additions and removals go through Add(T) or Remove(T). These tell the item it joined or
 * left this collection, then fire onGain or onLose followed by onChange; onFirstGain and onLoseAll
 * mark the moves into and out of empty. Spend takes several items at once, choosing each by the
 * spend method, so its removals fire the same per-item events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Resources
{
    public class ResourceCollection<T> where T: IResourceObject<T>
    {
        public MonoBehaviour owner { get; private set; }
        public List<T> collection { get; private set; }
        public SpendMethod spendMethod { get; private set; }
        public int amount => collection.Count;
        public int max { get; private set; }
        /// <summary>
        /// A max of -1, the constructor default, or any other negative value means no cap.
        /// </summary>
        public bool hasMax => max >= 0;

        public Action onFirstGain;
        public Action<T> onGain;
        public Action<T> onLose;
        public Action onLoseAll;
        public Action onChange;
        public Action onNewMax;
        public Action onPushedMax;
        public Action onShuffle;

        public ResourceCollection ( MonoBehaviour owner, List<T> startCollection = null, SpendMethod spendMethod = SpendMethod.RANDOM, int max = -1 )
        {
            this.owner = owner;
            // The starting list is copied, so later changes to the caller's list do not reach the
            // collection.
            this.collection = startCollection == null ? new List<T>() : new List<T>(startCollection);
            this.spendMethod = spendMethod;
            this.max = max;
        }

        public void Add ( List<T> list )
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

        public void Add ( T obj )
        {
            // Reaching the cap only raises onPushedMax; the item is still added, so amount can go
            // past max.
            if( hasMax && amount == max )
            {
                onPushedMax?.Invoke();
            }

            // Captured before adding, so onFirstGain fires only for an add that takes the count
            // from 0 to 1.
            bool firstGain = amount == 0;
            collection.Add(obj);
            obj.OnAddedToCollection(this);
            if( firstGain ) onFirstGain?.Invoke();
            onGain?.Invoke(obj);
            onChange?.Invoke();
        }

        public T Remove ( T obj )
        {
            collection.Remove(obj);
            obj.OnRemovedFromCollection(this);
            onLose?.Invoke(obj);
            onChange?.Invoke();
            if( amount == 0 ) onLoseAll?.Invoke();
            return obj;
        }

        public T Remove ()
        {
            return Spend(1)[0];
        }

        public List<T> Spend ( int spendamount )
        {
            // Requests larger than the count are trimmed, so with 3 items Spend(5) returns all 3.
            spendamount = Mathf.Min(spendamount, amount);
            List<T> spentresources = new List<T>();

            if( spendamount == 0 )
                return spentresources;

            spendamount = Mathf.Min(spendamount, amount);

            for( int i = 0; i < spendamount; i++ )
            {
                if( amount == 0 )
                    break;

                // Example with items [a,b,c,d]: FIRST removes index 0 twice for Spend(2) and
                // returns [a,b], while LAST returns [d,c].
                switch( spendMethod )
                {
                    case ( SpendMethod.FIRST ):
                        spentresources.Add(Remove(collection[0]));
                        break;
                    case ( SpendMethod.LAST ):
                        spentresources.Add(Remove(collection[collection.Count - 1]));
                        break;
                    case ( SpendMethod.RANDOM ):
                        spentresources.Add(Remove(VoHelp.PickRandom(collection)));
                        break;
                }
            }

            return spentresources;
        }

        public List<T> SpendAll ()
        {
            return Spend(amount);
        }

        public List<T> RemoveAll ()
        {
            return SpendAll();
        }

        public void SetMax ( int newMax )
        {
            // Only records the new cap and raises events; items already past it stay.
            max = newMax;
            onNewMax?.Invoke();
            onChange?.Invoke();
        }

        public void Shuffle ()
        {
            // The new order matters only for FIRST and LAST spending.
            collection.Shuffle();
            onShuffle?.Invoke();
        }

        /// <summary>
        /// Compares the item count, not any value the items carry.
        /// </summary>
        public bool CanAfford ( int checkamount )
        {
            return amount >= checkamount;
        }

        public bool Contains ( T obj )
        {
            return collection.Contains(obj);
        }
    }

}
