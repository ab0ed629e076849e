/*
 * Keeps a ranked table of string rows sorted on one numeric column and capped at MaxEntries, and
 * provides a comparer for natural ordering of names. CheckPositionOfNewEntry and AddNewEntry walk
 * the rows from the top and stop at the first row the new entry strictly beats, parsing the chosen
 * column with UtilityFunctions.ParseInt. The first returns that 1-based rank; the second inserts
 * the entry there. NameComparer splits strings into letter and digit runs so that numbers inside
 * names compare by value.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using System.Collections.Generic;


namespace MonoProtoFramework {
    public class LeaderboardTable {
        public List<string> ColumnNames = new List<string>();
        public List<int> ColumnWidth = new List<int>();
        public List<TableEntry> Entries = new List<TableEntry>();

        /// <summary>
        /// Row count that AddNewEntry trims the table back to.
        /// </summary>
        public int MaxEntries = 10;
        public LeaderboardTable() { }

        /// <summary>
        /// Returns i + 1 for the first row the entry strictly beats, or -1 if it beats none, even
        /// when the table has room. Ties rank below existing rows. E.g. high-is-better rows 50, 40,
        /// 30 and an entry of 40 give 3.
        /// </summary>
        public int CheckPositionOfNewEntry(LeaderboardEntry entry, int comparisoncolumn, bool highisbetter) {
            for (int i = 0; i < Entries.Count; i++) {
                if (highisbetter) {
                    if (UtilityFunctions.ParseInt(Entries[i].values[comparisoncolumn]) < UtilityFunctions.ParseInt(entry.values[comparisoncolumn])) {
                        return i + 1;
                    }
                } else {
                    if (UtilityFunctions.ParseInt(entry.values[comparisoncolumn]) < UtilityFunctions.ParseInt(Entries[i].values[comparisoncolumn])) {
                        return i + 1;
                    }
                }

            }
            return -1;
        }

        /// <summary>
        /// Inserts before the first row the entry strictly beats, so equal scores go after existing
        /// ones. If it beats no row, it is appended only while space remains. E.g. with MaxEntries
        /// 10, ten rows and an insert at index 3, the old tenth row is removed.
        /// </summary>
        public void AddNewEntry(LeaderboardEntry entry, int comparisoncolumn, bool highisbetter) {
            bool placed = false;
            for (int i = 0; i < Entries.Count; i++) {
                if (highisbetter) {
                    if (UtilityFunctions.ParseInt(Entries[i].values[comparisoncolumn]) < UtilityFunctions.ParseInt(entry.values[comparisoncolumn])) {
                        Entries.Insert(i, entry);
                        placed = true;
                        break;
                    }
                } else {
                    if (UtilityFunctions.ParseInt(entry.values[comparisoncolumn]) < UtilityFunctions.ParseInt(Entries[i].values[comparisoncolumn])) {
                        Entries.Insert(i, entry);
                        placed = true;
                        break;
                    }
                }
            }
            if (!placed && Entries.Count < MaxEntries)
                Entries.Add(entry);
            if (Entries.Count >= MaxEntries) {
                // When the table is exactly full this removes zero rows.
                Entries.RemoveRange(MaxEntries, Entries.Count - MaxEntries);
            }
        }
    }

    public class TableEntry {
        public List<string> values;
        public TableEntry() { }
        public TableEntry(List<string> values) {
            this.values = values;
        }
    }

    /// <summary>
    /// Same shape as TableEntry; the ranking methods take this type for the incoming row.
    /// </summary>
    public class LeaderboardEntry : TableEntry {
        public LeaderboardEntry(List<string> values) {
            this.values = values;
        }
    }
    public class NameComparer : IComparer<string> {
        /// <summary>
        /// Each match is a letter run with optional trailing digits, or a digit run alone; a
        /// digits-only match has an empty name group.
        /// </summary>
        public static readonly Regex regexSplitToken = new Regex(@"(?<name>[a-zA-Z]+)(?<num>\d+)|(?<name>[a-zA-Z]+)|(?<num>\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private int sortDirection;

        public NameComparer(bool isAscending) {
            // Multiplies every result, so passing false reverses the order.
            this.sortDirection = isAscending ? 1 : -1;
        }
        public int Compare(string lhs, string rhs) {
            // Nulls sort after all non-null strings, whatever the direction.
            if (lhs == null) {
                if (rhs == null) {
                    return 0;
                } else {
                    return 1;
                }
            } else {
                if (rhs == null) {
                    return -1;
                } else {
                    MatchCollection lhsMatches = regexSplitToken.Matches(lhs);
                    MatchCollection rhsMatches = regexSplitToken.Matches(rhs);
                    int i = 0;
                    int lhsNum, rhsNum;
                    int result = 0;
                    // Compares tokens pairwise: names case-insensitively, then numbers by value
                    // when the names tie and both parse. E.g. "item2" against "item10": the names
                    // tie and 2 < 10, so "item2" sorts first ascending, where plain text order
                    // would put "item10" first.
                    while (i < lhsMatches.Count && i < rhsMatches.Count) {
                        result = sortDirection * string.Compare(lhsMatches[i].Groups["name"].Value, rhsMatches[i].Groups["name"].Value, true);
                        if (result == 0 && int.TryParse(lhsMatches[i].Groups["num"].Value, out lhsNum) && int.TryParse(rhsMatches[i].Groups["num"].Value, out rhsNum)) {
                            result = sortDirection * lhsNum.CompareTo(rhsNum);
                        }
                        if (result != 0) {
                            return result;
                        }
                        i++;
                    }
                    // If every shared token ties, the string with fewer tokens comes first in
                    // ascending order.
                    result = sortDirection * lhsMatches.Count.CompareTo(rhsMatches.Count);
                    return sortDirection * lhsMatches.Count.CompareTo(rhsMatches.Count);
                }
            }
        }
    }
}
