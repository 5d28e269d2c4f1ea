/*
 * Describes the remote spreadsheet and parses one downloaded sheet. A Table's Id and a Sheet's Id
 * fill the download URL, while Name and Title key the parsed result. Parse first splits the text
 * into rows of cells, then uses the first row as column headers and the first column as row keys.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Core.Services
{
    [Serializable]
    public class Table
    {
        public string Id;
        public string Name;
        public List<Sheet> Sheets = new();
    }

    [Serializable]
    public class Sheet
    {
        public string Title;
        public int Id;
    }

    /// <summary>
    /// One sheet of a table: row key (first column), then column header (first row), then cell.
    /// </summary>
    public class SheetData
    {
        public Dictionary<string, Dictionary<string, string>> ParsedData { get; } = new();

        /// <summary>
        /// Parses RFC 4180 CSV: quoted cells may hold commas, doubled quotes and line breaks.
        /// </summary>
        public static SheetData Parse(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;

            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];

                if (quoted)
                {
                    // Inside quotes a doubled quote adds one quote: a cell written "a""b" yields
                    // a"b.
                    if (c != '"')
                        cell.Append(c);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                        cell.Append(csv[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    // A quote opens quoting anywhere in a cell, not just at its start: ab"c,d"e
                    // yields the single cell abc,de.
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF ends one row; a lone CR or LF ends a row too, and a blank line becomes
                    // a row with one empty cell.
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                        i++;

                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }

            // Keeps a last row that has no line break after it; text ending in a break adds no
            // empty row.
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }

            var sheetData = new SheetData();

            for (int r = 1; r < rows.Count; r++)
            {
                var key = rows[r][0];

                if (string.IsNullOrEmpty(key))
                    continue;

                var cells = new Dictionary<string, string>();

                // Header column 0 is unused; short rows are padded with empty strings, cells
                // beyond the headers are dropped, and a repeated header keeps the rightmost value.
                for (int col = 1; col < rows[0].Count; col++)
                    cells[rows[0][col]] = col < rows[r].Count ? rows[r][col] : string.Empty;

                // A repeated key replaces the earlier row.
                sheetData.ParsedData[key] = cells;
            }

            return sheetData;
        }
    }
}
