/*
 * Reads a comma-separated TextAsset into rows on first use, taking the first line as the column
 * names. Lookups work by row index and column name, or by matching one to three leading columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/CSV Data Table")]
    public class CSVDataTable : ScriptableObject
    {
        [SerializeField] private TextAsset csvSource;
        private string[] columnNames;
        private string[][] table;
        
        public string GetStringEntry(int row, string columnName)
        {
            if (table == null) InitTable();
            // A column name that is not in the header gives an index of -1, and the lookup then
            // throws.
            return table[row][Array.IndexOf(columnNames, columnName)];
        }
        
        public int GetIntegerEntry(int row, string columnName)
        {
            return int.Parse(GetStringEntry(row, columnName));
        }
        
        /// <summary>
        /// Row indices count data rows only, because the header is kept apart; -1 means no row
        /// matched.
        /// </summary>
        public int FindRow(string column1Value, string column2Value = null, string column3Value = null)
        {
            if (table == null) InitTable();
            for (int i = 0; i < table.Length; i++)
            {
                string[] row = table[i];
                if (row[0] == column1Value)
                {
                    if (column2Value == null || row[1] == column2Value)
                    {
                        if (column3Value == null || row[2] == column3Value) return i;
                    }
                }
            }

            return -1;
        }
        
        private void InitTable()
        {
            StringReader reader = new StringReader(csvSource.text);
            // Lines are split on every comma, so a field cannot hold a comma of its own.
            columnNames = reader.ReadLine().Split(',');

            List<string[]> rows = new List<string[]>();

            string line = null;
            while ((line = reader.ReadLine()) != null) rows.Add(line.Split(','));
            
            table = rows.ToArray();
        }
    }
}
