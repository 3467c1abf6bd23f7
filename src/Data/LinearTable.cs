/*
 * Step lookup table read lazily from a two-column integer CSV asset whose first line is a header;
 * each row maps a key to a value. Every public member builds the list on first use. GetValue scans
 * rows in file order and keeps the value of the last row whose key does not exceed the input.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Linear Table")]
    public class LinearTable : ScriptableObject
    {
        [SerializeField] TextAsset csvSource;

        List<(int, int)> table;
        public int count
        {
            get
            {
                if (table == null)
                {
                    InitTable();
                }
                return table.Count;
            }
        }

        public int GetValue(int minValue)
        {
            if (table == null)
            {
                InitTable();
            }
            // Returns 0 when the input is below the first key or the table is empty. Example with
            // rows (1,10), (5,20), (9,35) and input 6: keys 1 and 5 pass, key 9 stops the loop,
            // and the result is 20.
            int value = 0;
            foreach(var entry in table)
            {
                int key = entry.Item1;
                int val = entry.Item2;
                if (minValue < key)
                    break;
                value = val;
            }
            return value;
        }
        public int GetValueAtIndex(int index)
        {
            if (table == null)
            {
                InitTable();
            }

            return table[index].Item2;
        }
        public int GetMaxLevel()
        {
            if (table == null)
            {
                InitTable();
            }

            // Returns the key of the last row and throws on an empty table.
            return table[table.Count-1].Item1;
        }

        private void InitTable()
        {
            table = new List<(int, int)>();
            StringReader stringReader = new StringReader(csvSource.text);
            // Skips the header row.
            stringReader.ReadLine();
            string line;
            while ((line = stringReader.ReadLine()) != null)
            {
                var cells = line.Split(',');
                if (cells.Length != 2)
                {
                    Debug.LogError("CSV file does not have exactly 2 columns");
                    // A row without exactly two cells stops loading. Rows read so far stay in the
                    // table, and because the table is no longer null, loading is not retried.
                    return;
                }
                int[] values = new int[cells.Length];
                for(int i = 0; i < values.Length; i++)
                {
                    if(!int.TryParse(cells[i], out values[i]))
                    {
                        Debug.LogError($"Could not parse line value {i}: {line}");
                        // The row is still added: the failed cell is left at 0 by TryParse and any
                        // later cell keeps its initial 0.
                        break;
                    }
                }
                table.Add((values[0], values[1]));
            }
        }
    }
}
