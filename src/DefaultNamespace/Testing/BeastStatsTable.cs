/*
 * Builds beast stat progression rows from a JSON array of sheets. Each sheet's objType becomes a
 * row id, and its payload, a JSON string, lists per-level records. Every record with a Level
 * writes its STR, GRW, RAM, Vital Health and Core Health cells into per-stat lists at that level's
 * index. The finished arrays replace all table rows through SetRows. Gaps between listed levels
 * repeat the last known value.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BeastBreaker.Data;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DefaultNamespace.Testing
{
    [CreateAssetMenu(menuName = "Galnefen/Beast Stat Progression Table")]
    public class BeastStatsTable : DataTable<BeastStatProgression>
    {
        public override bool enableImportOverride => true;

        public override void ImportAllSheets(JArray array)
        {
            List<DataTableRow> newRows = new List<DataTableRow>();
            
            foreach (var jToken in array)
            {
                // This is null when the sheet has no objType.
                string beastId = jToken["objType"]?.ToString();

                BeastStatProgression beast = new BeastStatProgression()
                {
                    id = beastId,
                };

                List<int> strList = new List<int>();
                List<int> grwList = new List<int>();
                List<int> ramList = new List<int>();
                List<float> vitalHealthModList = new List<float>();
                List<float> coreHealthModList = new List<float>();

                // The payload holds JSON as text, so it is parsed a second time here.
                JArray payloadArray = JArray.Parse(jToken["payload"]?.ToString());
                // This is used only in warning and error messages, and it advances after each
                // record whose values are read.
                int lineNumber = 2;
                
                foreach (JToken payload in payloadArray)
                {
                    string levelString = payload["Level"]?.ToString();

                    // Records with a missing or empty Level are skipped without a message.
                    if (!string.IsNullOrEmpty(levelString))
                    {
                        int level = -1;
                        if (!int.TryParse(levelString, out level))
                        {
                            Debug.LogWarning($"Corrupted Level on sheet '{beastId}', line {lineNumber}");
                            continue;
                        }

                        // A missing or unparsable cell throws here. The rethrow aborts the whole
                        // import before SetRows, leaving the existing rows unchanged.
                        try
                        {
                            AddValueToList(payload["STR"]?.ToString(), ref strList, level);
                            AddValueToList(payload["GRW"]?.ToString(), ref grwList, level);
                            AddValueToList(payload["RAM"]?.ToString(), ref ramList, level);
                            // The string conversion writes numeric cells in the invariant culture, which
                            // AddValueToList parses.
                            AddValueToList((string)payload["Vital Health"], ref vitalHealthModList, level);
                            AddValueToList((string)payload["Core Health"], ref coreHealthModList, level);
                        }
                        catch
                        {
                            throw new System.Exception($"Corrupted values on sheet '{beastId}', line {lineNumber}");
                        }

                        lineNumber++;
                    }
                }

                // Each array is indexed by level, so a sheet that starts at Level 1 leaves a 0 at
                // index 0.
                beast.str = strList.ToArray();
                beast.grw = grwList.ToArray();
                beast.ram = ramList.ToArray();
                beast.vitalHealthMod = vitalHealthModList.ToArray();
                beast.coreHealthMod = coreHealthModList.ToArray();
                
                newRows.Add(beast);
            }

            SetRows(newRows);
        }

        private void AddValueToList(string intString, ref List<int> list, int atLevel)
        {
            int value = int.Parse(intString);
            
            // A level that repeats, or comes back below the list length, overwrites that slot.
            if (atLevel < list.Count)
            {
                list[atLevel] = value;
            }
            else if (atLevel >= list.Count)
            {
                // The list is padded with its last value up to atLevel, then the value is
                // appended, so it lands at index atLevel. With [5, 7] and atLevel 4, the list
                // becomes [5, 7, 7, 7, value]. An empty list pads with 0.
                int lastValue = list.Count > 0 ? list[list.Count - 1] : 0;
                for (int i = list.Count - 1; i < atLevel - 1; i++)
                {
                    list.Add(lastValue);
                }
                
                list.Add(value);
            }
        }
        
        private void AddValueToList(string floatString, ref List<float> list, int atLevel)
        {
            // Parsed with the invariant culture's decimal separator.
            float value = float.Parse(floatString, System.Globalization.CultureInfo.InvariantCulture);
            
            if (atLevel < list.Count)
            {
                list[atLevel] = value;
            }
            else if (atLevel >= list.Count)
            {
                // This follows the same placement rule as the integer overload.
                float lastValue = list.Count > 0 ? list[list.Count - 1] : 0;
                for (int i = list.Count - 1; i < atLevel - 1; i++)
                {
                    list.Add(lastValue);
                }
                
                list.Add(value);
            }
        }
    }
}
