/*
 * Parses CSV text into rows whose values are keyed by header name. The first line supplies the
 * keys, and each later field goes to the key at its position. A row is closed once every key has a
 * value, not when a line ends. Quoted text is copied verbatim, including commas and newlines.
 * GetColumn logs a warning and returns an empty string for an unknown key, while TryGetColumn just
 * reports false.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Shared {
    public class CsvRow {
        public int lineNumber { get; }
        public int columnCount => columns.Count;

        /// <summary>
        /// AddColumn uses Dictionary.Add, so a header that repeats a key throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> columns = new Dictionary<string, string>();

        public CsvRow(int lineNumber) {
            this.lineNumber = lineNumber;
        }

        public void AddColumn(string key, string value) {
            columns.Add(key, value);
        }

        public string GetColumn(string key) {
            if (columns.TryGetValue(key, out var value))
                return value;

            Debug.LogWarning("Column " + key + " does not exist!");
            return string.Empty;
        }

        public IEnumerable<string> GetAllColumnValues() {
            return columns.Values;
        }

        public bool TryGetColumn(string key, out string value) {
            return columns.TryGetValue(key, out value);
        }
    }

    public class CsvReader {
        static readonly char[] TRIM_CHARS = new char[] { '"', ' ' };

        public static List<CsvRow> Read(string csvData) {
            List<CsvRow> csvRows = new List<CsvRow>();

            List<string> keys = new List<string>();

            // tokenize data
            StringReader reader = new StringReader(csvData);
            StringBuilder stringBuilder = new StringBuilder();

            // first, read the keys
            string[] keysRaw = reader.ReadLine().Split(',');
            keys.AddRange(keysRaw);

            int fieldIndex = 0;
            // Row numbers count completed rows starting at 1, not physical lines, so quoted
            // newlines don't advance them.
            CsvRow currentRow = new CsvRow(1);
            int c;
            bool inQuotes = false;
            while ((c = reader.Read()) != -1) {
                char ch = (char)c;

                // Any quote closes quoting, so a doubled quote is dropped: "a""b" reads as ab.
                if (inQuotes) {
                    if (ch == '"')
                        inQuotes = false;
                    else
                        stringBuilder.Append(ch);
                }
                else {
                    switch (ch) {
                        // Carriage returns outside quotes are skipped, so CRLF files parse like LF
                        // ones.
                        case '\r':
                            break;
                        case '\n':
                        case ',':
                            // Surrounding spaces are trimmed even when they were inside quotes: "
                            // a " becomes a.
                            currentRow.AddColumn(keys[fieldIndex], stringBuilder.ToString().Trim(TRIM_CHARS));
                            stringBuilder.Clear();
                            fieldIndex++;

                            // Newlines and commas act the same, so a short line runs on into the
                            // next. With 3 keys, "a,b" then "c,d,e" gives the row {a, b, c}, and d
                            // and e start the next row.
                            if (fieldIndex == keys.Count) {
                                fieldIndex = 0;
                                csvRows.Add(currentRow);
                                currentRow = new CsvRow(currentRow.lineNumber + 1);
                            }
                            break;
                        case '"':
                            inQuotes = true;
                            break;
                        default:
                            stringBuilder.Append(ch);
                            break;
                    }
                }
            }

            // The unfinished field goes untrimmed to the next key, and later keys get empty
            // strings. After a trailing newline, fieldIndex is 0, so an extra row of empty values
            // is added.
            for (int i = fieldIndex; i < keys.Count; i++) {
                if (i == fieldIndex)
                    currentRow.AddColumn(keys[i], stringBuilder.ToString());
                else
                    currentRow.AddColumn(keys[i], string.Empty);
            }

            if (!csvRows.Contains(currentRow))
                csvRows.Add(currentRow);

            return csvRows;
        }
    }
}
