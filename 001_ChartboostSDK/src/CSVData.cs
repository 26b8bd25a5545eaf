/*
 * Parses separated text into rows and reads cells by column name. The first line maps each trimmed
 * header name to its index, later blank lines are dropped, and a missing column or a short row
 * reads as empty text. Number and boolean reads never throw on bad text: they fall back to zero or
 * false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A table of text rows split by a separator; the first line names the columns.
/// </summary>
public class CSVData
{
    private readonly Dictionary<string, int> _columns = new Dictionary<string, int>();
    private readonly List<string[]> _rows = new List<string[]>();

    public CSVData(string text, char sep)
    {
        string[] lines = text.Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split(sep);
        for (int i = 0; i < header.Length; ++i)
        {
            // A repeated header name keeps its last index: the headers "a,b,a" map "a" to 2.
            _columns[header[i].Trim()] = i;
        }

        for (int i = 1; i < lines.Length; ++i)
        {
            string line = lines[i].TrimEnd('\r');
            if (line.Trim().Length > 0)
            {
                // Cells are neither trimmed nor unquoted, so a separator inside quotes still
                // splits the cell.
                _rows.Add(line.Split(sep));
            }
        }
    }

    public int Count
    {
        get { return _rows.Count; }
    }

    public string GetString(int row, string column)
    {
        int index;
        string[] cells = _rows[row];
        if (_columns.TryGetValue(column, out index) && index < cells.Length)
        {
            return cells[index];
        }
        return string.Empty;
    }

    public int GetInt(int row, string column)
    {
        int value;
        int.TryParse(GetString(row, column), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        return value;
    }

    public float GetFloat(int row, string column)
    {
        float value;
        float.TryParse(GetString(row, column), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        return value;
    }

    public bool GetBool(int row, string column)
    {
        bool value;
        string text = GetString(row, column).Trim();
        return text == "1" || (bool.TryParse(text, out value) && value);
    }
}
