/*
 * Data tables are ScriptableObjects holding serialized rows identified by string ids, plus a
 * dictionary from id to row that is built lazily for lookups. DataTableBase exposes row operations
 * without the row type, so callers can work with any table. Subclasses can override
 * enableImportOverride, ImportRows and ImportAllSheets to supply their own import. GetRow, HasRow,
 * AddRow or RemoveRow build the lookup on first use, and SetRows discards it. DefaultEnumConverter
 * is a Json.NET enum converter that falls back to a fixed value when reading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DefaultNamespace
{
    public abstract class DataTableRow
    {
        public string id;

        /// <summary>
        /// Rows override this to flag themselves as invalid, and ValidateAllRows returns every row
        /// for which it is false.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }
    }

    public abstract class DataTableBase : ScriptableObject
    {
        public string spreadsheetId;
        public string tableId;

        public abstract Type rowType { get; }

        public abstract List<DataTableRow> GetRows();
        public abstract DataTableRow GetRow(string id);
        public abstract void AddRow();
        public abstract void RemoveRow(DataTableRow row);
        public abstract void SetRows(IEnumerable<DataTableRow> rows);
        public abstract bool HasRow(string id);

        public virtual bool enableImportOverride => false;

        public virtual void ImportRows(JArray array)
        {
            
        }
        public virtual void ImportAllSheets(JArray array)
        {
        }
        
        public virtual IEnumerable<DataTableRow> ValidateAllRows()
        {
            return GetRows().Where(row => !row.Validate());
        }
    }

    public abstract class DataTable<T> : DataTableBase where T : DataTableRow, new()
    {
        [SerializeField] protected List<T> rows = new List<T>();
        
        /// <summary>
        /// Unity doesn't serialize this dictionary, so it starts null after each load and is
        /// rebuilt from rows on demand.
        /// </summary>
        private Dictionary<string, DataTableRow> rowLookup;
        
        public override Type rowType => typeof(T);

        public override List<DataTableRow> GetRows()
        {
            // A new list is returned, so callers can't reorder or resize the table, though they
            // share the row objects.
            return new List<DataTableRow>(rows);
        }

        public override DataTableRow GetRow(string id)
        {
            ValidateRowLookup();

            if (rowLookup.TryGetValue(id, out var row))
            {
                return row;
            }

            return null;
        }

        private void ValidateRowLookup()
        {
            if (rowLookup == null)
            {
                rowLookup = new Dictionary<string, DataTableRow>();
                foreach (var row in rows)
                {
                    // A duplicate or null id makes Add throw while the lookup is being built.
                    rowLookup.Add(row.id, row);
                }
            }
        }

        public override void AddRow()
        {
            ValidateRowLookup();
            
            var newRow = new T();

            string newRowId = null;
            // Candidate ids start at the row count and count up until one is unused. With ids "0",
            // "1" and "3", the count of 3 tries "3" first and settles on "4".
            int testId = rows.Count;
            while (newRowId == null || rowLookup.ContainsKey(newRowId))
            {
                newRowId = testId.ToString();
                testId++;
            }

            newRow.id = newRowId;
            rows.Add(newRow);
            
            if (!rowLookup.ContainsKey(newRow.id))
            {
                rowLookup.Add(newRow.id, newRow);
            }
        }

        public override void RemoveRow(DataTableRow row)
        {
            ValidateRowLookup();
            
            for (int i = 0; i < rows.Count; i++)
            {
                // Rows match by reference, and only the first match is removed.
                if (rows[i] == row)
                {
                    rowLookup.Remove(rows[i].id);
                    rows.RemoveAt(i);
                    
                    break;
                }
            }
        }

        public override void SetRows(IEnumerable<DataTableRow> rows)
        {
            this.rows.Clear();
            // The lookup is cleared so the next use rebuilds it from the new rows.
            rowLookup = null;
            foreach (var row in rows)
            {
                // The cast yields null for any row that isn't a T.
                this.rows.Add(row as T);
            }
        }

        public override bool HasRow(string id)
        {
            ValidateRowLookup();
            return rowLookup.ContainsKey(id);
        }
    }

    public class DefaultEnumConverter : StringEnumConverter
    {
        private readonly int defaultValue;

        public DefaultEnumConverter()
        {
        }

        public DefaultEnumConverter(int defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch
            {
                // Enum.Parse accepts the numeric string. With the parameterless constructor
                // defaultValue is 0, so failures map to the enum member whose value is 0.
                return Enum.Parse(objectType, $"{defaultValue}");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // This converter handles only enums that define defaultValue.
            return base.CanConvert(objectType) && objectType.GetTypeInfo().IsEnum &&
                   Enum.IsDefined(objectType, defaultValue);
        }
    }
    

}
