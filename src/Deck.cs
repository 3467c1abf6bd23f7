using System;
using System.Collections.Generic;
using UnityEngine;
using Galnefen.State;

namespace BeastBreaker
{
    /// <summary>
    /// Save shape for a deck. Its lists are float, not the item type, so items must be converted to
    /// and from floats when saving.
    /// </summary>
    [Serializable]
    public class DeckSave<T>
    {
        public List<float> items;
        public List<float> deck;
        public int index;

        /// <summary>
        /// How many copies of each item go into the shuffled deck; see Deck.Add.
        /// </summary>
        public int randomness = 1;
    }


    /// <summary>
    /// Generic data class for managing a deck of items whose values can be drawn one by one in a random shuffled order.
    /// </summary>
    /// <typeparam name="TItem">the data type of the items</typeparam>
    public class Deck<TItem> : Deck<TItem, DeckSave<TItem>>
    {
        // CONSTRUCTOR
        public Deck() : base() {}

        /// <summary>
        /// This needs an explicit argument to be picked over the parameterless overload, so new
        /// Deck() never runs Setup and leaves both lists null.
        /// </summary>
        public Deck(int randomness = 1) : base(randomness) {}

        public Deck(IEnumerable<TItem> items, int randomness = 1) : base(items, randomness) {}
    }

    /// <summary>
    /// items holds one entry per Add, deck holds randomness copies per Add, and index points at the
    /// next card to draw from deck.
    /// </summary>
    public class Deck<TItem, TSave> : GameStateData<TSave>
    {
        // FIELDS
        public List<TItem> items;
        /// <summary>
        /// Shuffled draw pile. With randomness 3 and items A and B it holds six entries, so A can
        /// come up several times in a row.
        /// </summary>
        public List<TItem> deck;

        public int index;

        public int randomness = 1;

        // PROPERTIES
        /// <summary>
        /// Whether the items should be removed from the deck when drawn
        /// </summary>
        public bool removeDraws { get; set; } = false;

        /// <summary>
        /// Get the number of items currently in the deck, not including drawn items.
        /// </summary>
        public int count => deck.Count;

        // CONSTRUCTOR
        public Deck() : base() { }

        /// <summary>
        /// The parameterless overload is chosen for new Deck(), so only an explicit randomness
        /// reaches Setup.
        /// </summary>
        public Deck(int randomness = 1)
        {
            Setup(randomness);
        }

        public Deck(IEnumerable<TItem> items, int randomness = 1)
        {
            Setup(randomness);

            AddRange(items);

            // The first draw order is random and not the order the items were added.
            Shuffle();
        }


        // PUBLIC METHODS
        private void Setup(int randomness = 1)
        {
            this.randomness = randomness;
            
            items = new List<TItem>();
            deck = new List<TItem>();
        }


        /// <summary>
        /// Take the next item in the deck and
        /// return the item.
        /// </summary>
        /// <returns>the item</returns>
        public TItem Draw()
        {
            // An empty deck gives default(TItem), which is null or zero, so callers cannot tell it
            // apart from a real item of that value.
            if (deck.Count == 0)
            {
                return default(TItem);
            }

            var drawn = deck[index];
            
            // Advance before any removal so Remove's index adjustment sees the card as already
            // drawn.
            index++;

            if (removeDraws)
            {
                // Remove takes the first equal entry in deck, which may be a different copy than
                // the one just drawn when randomness is above 1.
                Remove(drawn);
            }

            // Once the pile is used up it reshuffles. After a removal, deck.Count may have shrunk,
            // so this check uses the new count.
            if (index >= deck.Count)
            {
                Shuffle();
                index = 0;
            }

            return drawn;
        }

        /// <summary>
        /// Add an item to the deck by value
        /// </summary>
        public void Add(TItem item, int amnt = 1)
        {
            // Each copy adds one entry to items and randomness entries to deck. For example, amnt
            // 2 with randomness 3 adds 2 to items and 6 to deck.
            for(int i = 0; i < amnt; i++)
            {
                items.Add(item);
                for (int j = 0; j < randomness; j++)
                {
                    deck.Add(item);
                }
            }
        }

        public void AddRange(IEnumerable<TItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Add an item by value to the top of the item list.
        /// </summary>
        public void AddToTop(TItem item, int amnt = 1)
        {
            // Only items changes here, so the added copies are never drawn until the deck is
            // rebuilt from items.
            for (int i = 0; i < amnt; i++)
            {
                items.Insert(0, item);
            }
        }


        /// <summary>
        /// Remove an item from the deck by value.
        /// </summary>
        public void Remove(TItem item)
        {
            // This matches by value, so only the first equal copy in deck and in items is removed.
            int idx = deck.IndexOf(item);
            if (idx == -1)
            {
                return;
            }

            items.Remove(item);
            deck.Remove(item);

            // If the removed card sat before the pointer, everything shifts down one. Stepping
            // back keeps the pointer on the same next card.
            if (idx < index)
            {
                index--; // hold so that you don't loop back ! Pointer index may never resolve otherwise.
            }

            // The pile is used up once the pointer passes the last card, so it reshuffles.
            if (index >= deck.Count)
            {
                Shuffle();
                index = 0;
            }
        }


        /// <summary>
        /// Reorder the internal deck list. 
        /// </summary>
        public virtual void Shuffle()
        {
            // Fisher-Yates shuffle from the end. Random.value can reach 1, which would make k
            // equal n + 1 and go out of range for n below the top.
            int n = deck.Count;
            if (n == 0)
            {
                return;
            }

            while (n > 0)
            {
                n--;
                int k = (int) Mathf.Floor(UnityEngine.Random.value * (n + 1));
                TItem value = deck[n];
                deck[n] = deck[k];
                deck[k] = value;
            }

            // A shuffle always restarts drawing from the top.
            index = 0;
        }


        /// <summary>
        /// Put the provided instance at the bottom of the deck.
        /// </summary>
        /// <param name="item"></param>
        public void PutBackAtBottom(TItem item)
        {
            // Only the first equal entry moves, and the index is not adjusted, so a card before
            // the pointer shifting can make the next draw skip one.
            deck.Remove(item);
            deck.Add(item);
        }


        /// <summary>
        /// Return true if this item is contained in THIS instance of the deck.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool HasItem(TItem item)
        {
            return deck.Contains(item);
        }
    }
}
