using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;

public class CSVReader : MonoBehaviour {

    /// <summary>
    /// Builds songs keyed by path from a CSV whose first row holds headers. Headers are matched
    /// exactly after trimming.
    /// </summary>
    public static Dictionary<string, Item> GetConfig(string csvText) {

        string[,] grid = CSVReader.SplitCsvGrid(csvText, true);

        // Find which row/column to check
        Dictionary<string, Item> dict = new Dictionary<string, Item>();
        Dictionary<int, GAME_STAGE> valueStages = new Dictionary<int, GAME_STAGE>();

        if (!string.IsNullOrEmpty(csvText)) {

            // A header that is absent leaves its index at -1. No column matches it, so that field
            // keeps its default.
            int pathColumn = -1;
            int nameColumn = -1;
            int bmpColumn = -1;
            int startTimeColumn = -1;
            int diamondsColumn = -1;
            int typeColumn = -1;

            // The grid has one spare column and row, so stopping below GetUpperBound still visits
            // every real cell.
            for (int i = 0; i < grid.GetUpperBound(0); ++i) {
                if (grid[i, 0] != null) {
                    string columnStr = grid[i, 0].Trim();
                    if (columnStr != System.String.Empty) {
                        if (columnStr == "Path") {
                            pathColumn = i;
                        }
                        else if (columnStr == "Name") {
                            nameColumn = i;
                        }
                        else if(columnStr == "BMP") {
                            bmpColumn = i;
                        }
                        else if(columnStr == "StartTime") {
                            startTimeColumn = i;
                        }
                        else if(columnStr == "Diamonds") {
                            diamondsColumn = i;
                        }
                        else if (columnStr == "Type") {
                            typeColumn = i;
                        }
                    }
                }
            }

            for (int y = 1; y < grid.GetUpperBound(1); ++y) {
                Item song = new Item();
                for (int x = 0; x < grid.GetUpperBound(0); ++x) {
                    if (grid[x, y] != null) {
                        string gridStr = grid[x, y].Trim();

                        if (x == pathColumn) {
                            song.path = gridStr;
                        }
                        else if (x == nameColumn) {
                            song.name = gridStr;
                        }
                        else if (x == bmpColumn) {
                            // An unparsable BMP becomes 100. The parse uses the invariant culture,
                            // so the decimal point is always '.'.
                            if (!float.TryParse(gridStr, NumberStyles.Float, CultureInfo.InvariantCulture, out song.bmp)) {
                                song.bmp = 100;
                            }
                        }
                        else if(x == startTimeColumn) {
                            // TryParse writes 0 on failure, so a bad StartTime ends up 0.
                            song.startTime = 0;
                            float.TryParse(gridStr, NumberStyles.Float, CultureInfo.InvariantCulture, out song.startTime);
                        }
                        else if (x == diamondsColumn) {
                            // This parse uses the current culture. An unparsable value becomes 50.
                            if (!int.TryParse(gridStr, out song.diamonds)) {
                                song.diamonds = 50;
                            }
                        }
                        else if (x == typeColumn) {
                            song.type = gridStr;
                        }
                        song.version = 0;

                    }
                }
                // A row needs both a name and a path. When a path repeats, the first row wins.
                if(!string.IsNullOrEmpty(song.name) && !string.IsNullOrEmpty(song.path) && !dict.ContainsKey(song.path)) {
                    dict.Add(song.path, song);
                }
            }
        }

        return dict;
    }

    #region Read CSV
    /// <summary>
    /// Builds a text dump of the contents of the <paramref name="grid"/> array.
    /// </summary>
    /// <remarks>
    /// This is meant as a <em>debug</em> function to make sure the CSV reader is
    /// working properly; the text is not printed anywhere.
    /// </remarks>
    /// <param name="grid">
    /// The <c>string[,]</c> returned by <c>SplitCsvGrid</c>.
    /// </param>
    public static void DebugOutputGrid(string[,] grid) {
        string textOutput = "";
        for (int y = 0; y < grid.GetUpperBound(1); y++) {
            for (int x = 0; x < grid.GetUpperBound(0); x++) {
                textOutput += grid[x, y];
                textOutput += "|";
            }
            textOutput += "\n";
        }
    }

    /// <summary>
    /// Returns a grid indexed [column, row] with one extra column and row left null. Blank lines
    /// give rows of nulls.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool useCommas = false) {
        // Splits on '\n' only, so a quoted field cannot span lines. Any '\r' is left for the line
        // parser.
        string[] lines = csvText.Split("\n"[0]);

        // find the max number of columns
        int size = 0;
        for (int i = 0; i < lines.Length; i++) {
            if (lines[i].Length > 0) {
                string[] row = SplitCsvLine(lines[i], useCommas);
                size = Mathf.Max(size, row.Length);
            }
        }

        string[,] outputGrid = new string[size + 1, lines.Length + 1];
        for (int y = 0; y < lines.Length; y++) {
            string[] row = SplitCsvLine(lines[y], useCommas);
            for (int x = 0; x < row.Length; x++) {
                outputGrid[x, y] = row[x];

                // Replace escaped "" with a single ".
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    /// <summary>
    /// Splits the given string into an array.
    /// </summary>
    /// <param name="line">
    /// A <c>string</c> containting the text to split.
    /// </param>
    /// <param name="useCommas">
    /// If <c>true</c>, then fields are delimited by commas.  Otherwise, fields
    /// are delimited by any number of consecutive spaces, tabs or commas.
    /// </param>
    /// <returns>
    /// The split result as a <c>string[]</c>.
    /// </returns>
    public static string[] SplitCsvLine(string line, bool useCommas) {
        // Without commas, RemoveEmptyEntries collapses blank fields. Later values then shift left
        // into earlier columns.
        if (!useCommas) {
            return (line.Split(new char[] { ' ', '\t', ',' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
        else {
            // Each match is one field: an empty field before a comma, a quoted field with its
            // outer quotes removed, or a run up to the next comma or line break.
            return (from Match m in Regex.Matches(line, @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)", RegexOptions.ExplicitCapture)
                    select m.Groups[1].Value).ToArray();
        }
    }

    #endregion
}
