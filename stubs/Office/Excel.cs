// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel) over plain-text documents: the members
// Xlsx, Connect and the stand-in host call, with the real names and shapes. A workbook is a UTF-8 text file:
// a line holding only \f ends a sheet, lines are rows, tabs separate cells, \v is a line break in a cell.
// A cell that parses as a number (invariant culture) is one; '=...' is a formula (Value2 gives its text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        string Name { get; }
        string Version { get; }
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        object ActiveSheet { get; }
        object Selection { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        private readonly Workbooks _oWorkbooks;
        internal Workbook _oActiveWorkbook;
        public ApplicationClass() { _oWorkbooks = new Workbooks(this); }
        public string Name { get { return "Microsoft Excel"; } }
        /// <summary>
        /// A fixed string here, where Excel's Version reports the version of the running
        /// installation.
        /// </summary>
        public string Version { get { return "12.0"; } }
        public Workbooks Workbooks { get { return _oWorkbooks; } }
        public Workbook ActiveWorkbook { get { return _oActiveWorkbook; } }
        public object ActiveSheet { get { return _oActiveWorkbook?.ActiveSheet; } }
        public object Selection { get { return _oActiveWorkbook?._oSelection; } }
        /// <summary>
        /// Closes every workbook without saving and does nothing more, whereas Excel's Quit also
        /// shuts the application down.
        /// </summary>
        public void Quit() { foreach (Workbook o in _oWorkbooks._lstWorkbooks.ToList()) o.Close(false); }
    }

    public class Workbooks
    {
        private readonly ApplicationClass _oApplication;
        internal readonly List<Workbook> _lstWorkbooks = new List<Workbook>();
        internal Workbooks(ApplicationClass oApplication) { _oApplication = oApplication; }
        public int Count { get { return _lstWorkbooks.Count; } }
        /// <summary>
        /// Only a 1-based number works as Index here; a workbook name, which Excel's Workbooks also
        /// accepts, fails in Convert.ToInt32.
        /// </summary>
        public Workbook this[object Index] { get { return _lstWorkbooks[Convert.ToInt32(Index) - 1]; } }

        /// <summary>
        /// Reads the file as text and uses only Filename and a ReadOnly of true; Excel honors the
        /// other arguments, such as Password, Format and UpdateLinks.
        /// </summary>
        public Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format,
            [Optional] object Password, [Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended,
            [Optional] object Origin, [Optional] object Delimiter, [Optional] object Editable, [Optional] object Notify,
            [Optional] object Converter, [Optional] object AddToMru, [Optional] object Local, [Optional] object CorruptLoad)
        {
            Workbook o = new Workbook(_oApplication, System.IO.Path.GetFullPath(Filename), true.Equals(ReadOnly));
            _lstWorkbooks.Add(o);
            o.Activate();
            return o;
        }
    }

    public class Workbook
    {
        private readonly ApplicationClass _oApplication;
        private readonly Sheets _oSheets = new Sheets();
        internal Worksheet _oActiveSheet;
        internal object _oSelection;

        internal Workbook(ApplicationClass oApplication, string strFullName, bool bReadOnly)
        {
            _oApplication = oApplication;
            FullName = strFullName;
            ReadOnly = bReadOnly;
            Worksheet oSheet = null;
            string strText = File.ReadAllText(strFullName, Encoding.UTF8).Replace("\r\n", "\n");
            if (strText.EndsWith("\n")) strText = strText.Substring(0, strText.Length - 1);
            foreach (string strLine in strText.Length == 0 ? new string[0] : strText.Split('\n'))
            {
                if (oSheet == null) _oSheets._lstSheets.Add(oSheet = new Worksheet(this, "Sheet" + (_oSheets.Count + 1)));
                if (strLine == "\f") oSheet = null;
                else oSheet._lstRows.Add(strLine.Split('\t').Select(s => s.Replace('\v', '\n')).ToList());
            }
            if (_oSheets.Count == 0) _oSheets._lstSheets.Add(new Worksheet(this, "Sheet1"));
            ((Worksheet)_oSheets[1]).Activate();
        }

        public Application Application { get { return _oApplication; } }
        public string FullName { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(FullName); } }
        public bool ReadOnly { get; private set; }
        public Sheets Sheets { get { return _oSheets; } }
        public Sheets Worksheets { get { return _oSheets; } }
        public object ActiveSheet { get { return _oActiveSheet; } }
        public void Activate() { _oApplication._oActiveWorkbook = this; }

        public void Save()
        {
            if (ReadOnly) throw new COMException("'" + Name + "' is read-only.");
            StringBuilder sb = new StringBuilder();
            foreach (Worksheet oSheet in _oSheets)
            {
                if (oSheet.Index > 1) sb.Append("\f\n");
                foreach (List<string> lstRow in oSheet._lstRows)
                    sb.Append(string.Join("\t", lstRow.Select(s => s.Replace("\r\n", "\v").Replace('\n', '\v').Replace('\r', '\v')
                        .Replace('\t', ' '))).TrimEnd('\t')).Append('\n');
            }
            File.WriteAllText(FullName, sb.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// With SaveChanges omitted the workbook closes unsaved here, where Excel asks the user
        /// whether to save changes; Filename and RouteWorkbook are ignored.
        /// </summary>
        public void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook)
        {
            if (true.Equals(SaveChanges)) Save();
            List<Workbook> lstWorkbooks = _oApplication.Workbooks._lstWorkbooks;
            lstWorkbooks.Remove(this);
            if (_oApplication._oActiveWorkbook == this) _oApplication._oActiveWorkbook = lstWorkbooks.LastOrDefault();
        }
    }

    public class Sheets : IEnumerable
    {
        internal readonly List<Worksheet> _lstSheets = new List<Worksheet>();
        public int Count { get { return _lstSheets.Count; } }
        /// <summary>
        /// As with Workbooks, a sheet name as Index fails here, though Excel's Sheets accepts one.
        /// </summary>
        public object this[object Index] { get { return _lstSheets[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return _lstSheets.GetEnumerator(); }
    }

    public class Worksheet
    {
        internal readonly Workbook _oWorkbook;
        internal readonly List<List<string>> _lstRows = new List<List<string>>();
        internal Worksheet(Workbook oWorkbook, string strName) { _oWorkbook = oWorkbook; Name = strName; }

        /// <summary>
        /// Any name is taken here; Excel rejects an empty name, a duplicate, one over 31 characters
        /// or one with characters such as : / ? * [ ].
        /// </summary>
        public string Name { get; set; }
        public int Index { get { return _oWorkbook.Sheets._lstSheets.IndexOf(this) + 1; } }
        public object Parent { get { return _oWorkbook; } }
        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384, 0); } }
        public Range UsedRange
        {
            get { return new Range(this, 1, 1, Math.Max(1, _lstRows.Count), Math.Max(1, _lstRows.Select(r => r.Count).DefaultIfEmpty(0).Max()), 0); }
        }

        /// <summary>
        /// Resets the selection to A1 on every call, where Excel keeps each sheet's own selection
        /// across activations.
        /// </summary>
        public void Activate()
        {
            _oWorkbook.Activate();
            _oWorkbook._oActiveSheet = this;
            _oWorkbook._oSelection = new Range(this, 1, 1, 1, 1, 0);
        }

        // Cell1: "A1", "A1:C3" or a Range; Cell2: the opposite corner
        public Range get_Range(object Cell1, [Optional] object Cell2)
        {
            int[] a = Corners(Cell1), b = Cell2 == null || Cell2 is System.Reflection.Missing ? a : Corners(Cell2);
            return new Range(this, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[2], b[2]), Math.Max(a[3], b[3]), 0);
        }

        private static int[] Corners(object oCell)
        {
            Range o = oCell as Range;
            if (o != null) return new[] { o.Row, o.Column, o.Row + o.Rows.Count - 1, o.Column + o.Columns.Count - 1 };
            string[] strParts = ((string)oCell).Replace("$", "").ToUpperInvariant().Split(':');
            int[] p = Cell(strParts[0]), q = Cell(strParts[strParts.Length - 1]);
            return new[] { p[0], p[1], q[0], q[1] };
        }

        private static int[] Cell(string strCell)
        {
            int nColumn = 0, i = 0;
            for (; i < strCell.Length && char.IsLetter(strCell[i]); i++) nColumn = nColumn * 26 + strCell[i] - 'A' + 1;
            return new[] { int.Parse(strCell.Substring(i)), nColumn };
        }

        internal string Get(int r, int c) { return r <= _lstRows.Count && c <= _lstRows[r - 1].Count ? _lstRows[r - 1][c - 1] : ""; }

        internal void Set(int nRow, int nColumn, string strRaw)
        {
            while (_lstRows.Count < nRow) _lstRows.Add(new List<string> { "" });
            List<string> lstRow = _lstRows[nRow - 1];
            while (lstRow.Count < nColumn) lstRow.Add("");
            lstRow[nColumn - 1] = strRaw;
        }
    }

    public class Range
    {
        private readonly Worksheet _oSheet;
        private readonly int _nRow1, _nColumn1, _nRow2, _nColumn2, _nUnit; // unit: 0 cells, 1 rows, 2 columns

        internal Range(Worksheet oSheet, int nRow1, int nColumn1, int nRow2, int nColumn2, int nUnit)
        {
            _oSheet = oSheet; _nRow1 = nRow1; _nColumn1 = nColumn1; _nRow2 = nRow2; _nColumn2 = nColumn2; _nUnit = nUnit;
        }

        public Worksheet Worksheet { get { return _oSheet; } }
        public int Row { get { return _nRow1; } }
        public int Column { get { return _nColumn1; } }
        public Range Cells { get { return new Range(_oSheet, _nRow1, _nColumn1, _nRow2, _nColumn2, 0); } }
        public Range Rows { get { return new Range(_oSheet, _nRow1, _nColumn1, _nRow2, _nColumn2, 1); } }
        public Range Columns { get { return new Range(_oSheet, _nRow1, _nColumn1, _nRow2, _nColumn2, 2); } }
        private int RowCount { get { return _nRow2 - _nRow1 + 1; } }
        private int ColumnCount { get { return _nColumn2 - _nColumn1 + 1; } }
        public int Count { get { return _nUnit == 1 ? RowCount : _nUnit == 2 ? ColumnCount : RowCount * ColumnCount; } }

        // the cell at (row, column) from this range's top-left cell, 1-based
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = _nRow1 + Convert.ToInt32(RowIndex) - 1, c = _nColumn1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(_oSheet, r, c, r, c, 0);
            }
        }

        public object Value2
        {
            // For a range of more than one cell Excel's Value2 returns a two-dimensional array;
            // here only one value comes back.
            get { return Parse(_oSheet.Get(_nRow1, _nColumn1)); } // the top-left cell's
            // An array value is not spread over the cells as in Excel; it is written as its
            // ToString text into every cell.
            set
            {
                string strRaw = value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                for (int r = _nRow1; r <= _nRow2; r++)
                    for (int c = _nColumn1; c <= _nColumn2; c++) _oSheet.Set(r, c, strRaw);
            }
        }

        public object Formula { get { return _oSheet.Get(_nRow1, _nColumn1); } }

        // true: every cell holds a formula, false: none, null: some
        public object HasFormula
        {
            get
            {
                long nFormulas = 0;
                for (int r = _nRow1; r <= Math.Min(_nRow2, _oSheet._lstRows.Count); r++)
                    for (int c = _nColumn1; c <= Math.Min(_nColumn2, _oSheet._lstRows[r - 1].Count); c++)
                        if (_oSheet.Get(r, c).StartsWith("=")) nFormulas++;
                if (nFormulas == 0) return false;
                return nFormulas == (long)RowCount * ColumnCount ? (object)true : null;
            }
        }

        /// <summary>
        /// Activates the range's sheet first, whereas Excel's Select fails on a sheet that is not
        /// active.
        /// </summary>
        public object Select()
        {
            _oSheet.Activate();
            _oSheet._oWorkbook._oSelection = Cells;
            return true;
        }

        private static object Parse(string strRaw)
        {
            double d;
            if (strRaw.Length == 0) return null;
            bool bNumber = double.TryParse(strRaw, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d);
            return bNumber ? d : (object)strRaw;
        }
    }
}
