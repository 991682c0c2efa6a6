// Stand-in for Word's object model (Microsoft.Office.Interop.Word) over plain-text documents: the members that
// Docx and Connect call, with Word's names and shapes.
//
// File: UTF-8 text. Each line is a paragraph; a line holding only a form feed (\f) ends a page; a line with tabs
// is a table row (one cell per field), consecutive rows form one table; '\v' inside a line is a manual line break.
//
// Inside, as in Word, the document is one string (Document.Content.Text): each paragraph ends in '\r', each cell
// in '\a'. Its characters map one to one onto the text that Save writes: '\r' is the line's '\n' ('\v' when the
// paragraph mark lies inside a cell), a cell's '\a' is the '\t' after it, or the row's '\n' for the last cell of a
// row. So a host that shows the file text can map a text box's selection straight onto Selection.Start/End.
// Ranges, the selection, cells and paragraph collections stay valid while text is replaced, as Word's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdInformation { wdActiveEndPageNumber = 3, wdWithInTable = 12, wdStartOfRangeRowNumber = 13, wdEndOfRangeRowNumber = 14, wdStartOfRangeColumnNumber = 16, wdEndOfRangeColumnNumber = 17 }
    public enum WdGoToItem { wdGoToPage = 1 }
    public enum WdGoToDirection { wdGoToAbsolute = 1 }
    public enum WdUnits { wdCharacter = 1 }
    public enum WdFieldType { wdFieldTOCEntry = 9, wdFieldTOC = 13, wdFieldPageRef = 37, wdFieldTOA = 73, wdFieldTOAEntry = 74, wdFieldHyperlink = 88 }

    public interface Application
    {
        string Name { get; }
        string Version { get; }
        Documents Documents { get; }
        Document ActiveDocument { get; }
        Selection Selection { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass() { Documents = new Documents(this); }
        public string Name { get { return "Microsoft Word"; } }
        /// <summary>
        /// A fixed string here, where Word's Version reports the version of the running
        /// installation.
        /// </summary>
        public string Version { get { return "12.0"; } }
        public Documents Documents { get; private set; }
        /// <summary>
        /// The most recently opened document still open stands in for Word's, which is the document
        /// in the active window.
        /// </summary>
        public Document ActiveDocument
        {
            get
            {
                if (Documents.list.Count == 0) throw new COMException("This command is not available because no document is open.");
                return Documents.list[Documents.list.Count - 1];
            }
        }
        public Selection Selection { get { return ActiveDocument.ActiveWindow.Selection; } }
        /// <summary>
        /// Closes the documents one by one with the given SaveChanges and does nothing more,
        /// whereas Word's Quit also ends the application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            while (Documents.list.Count > 0) Documents.list[0].Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public class Documents
    {
        readonly ApplicationClass app;
        internal readonly List<Document> list = new List<Document>();
        internal Documents(ApplicationClass app) { this.app = app; }

        /// <summary>
        /// Only FileName and a bool ReadOnly of true are used; Word applies the others, such as
        /// Format, Encoding, the passwords and Visible, while here the file's encoding is left to
        /// File.ReadAllText.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            Document document = new Document(app, (string)FileName, ReadOnly is bool && (bool)ReadOnly);
            list.Add(document);
            return document;
        }
    }

    public class Document
    {
        internal string text = "";                          // Word's story: see the top of this file
        internal readonly List<Table> tables = new List<Table>();
        readonly List<WeakReference<Range>> live = new List<WeakReference<Range>>();
        readonly ApplicationClass app;
        bool readOnly;
        int pruneAt = 256;
        int[] ends;                                         // paragraph ends, until the next edit

        internal Document(ApplicationClass app, string fileName, bool readOnly)
        {
            this.app = app;
            this.readOnly = readOnly;
            FullName = System.IO.Path.GetFullPath(fileName);
            string all = File.ReadAllText(FullName).Replace("\r\n", "\n");
            if (all.EndsWith("\n")) all = all.Substring(0, all.Length - 1);
            StringBuilder sb = new StringBuilder();
            Table table = null;
            foreach (string line in all.Split('\n'))
            {
                if (line.IndexOf('\t') < 0) { table = null; sb.Append(line).Append('\r'); continue; }
                if (table == null) tables.Add(table = new Table());
                List<Range> row = new List<Range>();
                foreach (string cell in line.Split('\t'))
                {
                    row.Add(new Range(this, sb.Length, sb.Length + cell.Length + 1));
                    sb.Append(cell).Append('\a');
                }
                table.rows.Add(row);
            }
            text = sb.ToString();
            ActiveWindow = new Window(this);
        }

        public string FullName { get; private set; }
        public string Path { get { return System.IO.Path.GetDirectoryName(FullName); } }
        public string Name { get { return System.IO.Path.GetFileName(FullName); } }
        public Application Application { get { return app; } }
        public Window ActiveWindow { get; private set; }
        public Range Content { get { return new Range(this, 0, text.Length); } }
        public Paragraphs Paragraphs { get { return new Paragraphs(this, null); } }
        public Tables Tables { get { return new Tables(this, null); } }

        public void Save()
        {
            if (readOnly) throw new COMException("This document was opened read-only: " + Name);
            char[] c = text.Replace('\r', '\n').ToCharArray();
            foreach (Table t in tables)
                foreach (List<Range> row in t.rows)
                    for (int i = 0; i < row.Count; i++)
                    {
                        for (int p = row[i].Start; p < row[i].End - 1; p++) if (text[p] == '\r') c[p] = '\v';
                        c[row[i].End - 1] = i < row.Count - 1 ? '\t' : '\n';
                    }
            File.WriteAllText(FullName, new string(c), new UTF8Encoding(false));
        }

        /// <summary>
        /// Only FileName is used: the text format above is always written and the document becomes
        /// writable, while Word's SaveAs writes the format that FileFormat names.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            FullName = System.IO.Path.GetFullPath((string)FileName);
            readOnly = false;
            Save();
        }

        /// <summary>
        /// Saves only for true or wdSaveChanges; an omitted SaveChanges or wdPromptToSaveChanges
        /// closes the document unsaved here, where Word would ask the user.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (SaveChanges is bool ? (bool)SaveChanges : SaveChanges is int && (int)SaveChanges == -1) Save();   // -1: wdSaveChanges
            app.Documents.list.Remove(this);
        }

        internal static COMException NoMember() { return new COMException("The requested member of the collection does not exist."); }

        internal void Register(Range r)
        {
            live.Add(new WeakReference<Range>(r));
            if (live.Count < pruneAt) return;
            live.RemoveAll(w => { Range x; return !w.TryGetTarget(out x); });
            pruneAt = 2 * live.Count + 256;
        }

        // Replaces r's text as Word does: r covers the new text, every live range adjusts around it.
        internal void Replace(Range r, string value)
        {
            int s = r.Start, e = r.End;
            value = value ?? "";
            if (s >= text.Length || value.IndexOf('\a') >= 0 || text.IndexOf('\a', s, e - s) >= 0 || tables.Exists(t => s < t.Start && t.Start < e))
                throw new COMException("The range cannot be replaced: it crosses a cell, a table's start or the document's end.");
            if (e > s && text[e - 1] == '\r' && !value.EndsWith("\r") && (e == text.Length || tables.Exists(t => t.Start == e)))
                value += "\r";                              // Word keeps the mark that ends the document or precedes a table
            text = text.Substring(0, s) + value + text.Substring(e);
            ends = null;
            foreach (WeakReference<Range> w in live.ToArray())
            {
                Range x;
                if (w.TryGetTarget(out x)) x.Adjust(s, e, value.Length);
            }
        }

        internal int[] Ends()
        {
            if (ends == null)
            {
                List<int> l = new List<int>();
                for (int i = 0; i < text.Length; i++) if (text[i] == '\r' || text[i] == '\a') l.Add(i + 1);
                ends = l.ToArray();
            }
            return ends;
        }

        // Indexes (into Ends) of the paragraphs that [a, b) touches; a collapsed range touches the paragraph holding it.
        internal List<int> ParagraphsIn(int a, int b)
        {
            int[] e = Ends();
            if (a == b) { a = Math.Min(a, text.Length - 1); b = a + 1; }
            List<int> l = new List<int>();
            for (int k = 0; k < e.Length; k++)
                if ((k == 0 ? 0 : e[k - 1]) < b && e[k] > a) l.Add(k);
            return l;
        }

        internal Range CellAt(int p, out Table table, out int row, out int column)
        {
            foreach (Table t in tables)
                for (row = 1; row <= t.rows.Count; row++)
                    for (column = 1; column <= t.rows[row - 1].Count; column++)
                    {
                        Range c = t.rows[row - 1][column - 1];
                        if (c.Start <= p && p < c.End) { table = t; return c; }
                    }
            table = null; row = column = -1;
            return null;
        }

        // Ends of the page-break paragraphs (a paragraph outside tables holding only \f): page n starts at the (n-1)th.
        internal List<int> Breaks()
        {
            List<int> l = new List<int>();
            int ps = 0;
            Table t; int r, c;
            foreach (int pe in Ends())
            {
                if (pe - ps == 2 && text[ps] == '\f' && text[ps + 1] == '\r' && CellAt(ps, out t, out r, out c) == null) l.Add(pe);
                ps = pe;
            }
            return l;
        }

        internal int PageOf(int p) { return 1 + Breaks().Count(b => b <= p); }

        internal int PageStart(int n)
        {
            List<int> b = Breaks();
            n = Math.Max(1, Math.Min(n, b.Count + 1));
            return n == 1 ? 0 : b[n - 2];
        }
    }

    public class Window
    {
        internal Window(Document doc) { Selection = new Selection(doc); Panes = new Panes(doc); }
        public Selection Selection { get; private set; }
        public Panes Panes { get; private set; }
    }

    public class Panes
    {
        readonly Document doc;
        internal Panes(Document doc) { this.doc = doc; }
        /// <summary>
        /// Only pane 1 exists here; in Word a split window also has a pane 2.
        /// </summary>
        public Pane this[int Index] { get { if (Index != 1) throw Document.NoMember(); return new Pane(doc); } }
    }

    public class Pane
    {
        internal Pane(Document doc) { Pages = new Pages(doc); }
        public Pages Pages { get; private set; }
    }

    public class Pages
    {
        readonly Document doc;
        internal Pages(Document doc) { this.doc = doc; }
        /// <summary>
        /// Counts only the form-feed page breaks plus one; Word counts the laid-out pages,
        /// including those that text flowing past a page's end starts.
        /// </summary>
        public int Count { get { return doc.Breaks().Count + 1; } }
    }

    public class Range
    {
        internal readonly Document doc;
        internal Range(Document doc, int start, int end) { this.doc = doc; Start = start; End = end; doc.Register(this); }

        public int Start { get; internal set; }
        public int End { get; internal set; }
        public string Text { get { return doc.text.Substring(Start, End - Start); } set { doc.Replace(this, value); } }
        public Paragraphs Paragraphs { get { return new Paragraphs(doc, this); } }
        public Tables Tables { get { return new Tables(doc, this); } }
        /// <summary>
        /// Always empty here, as the text format holds no fields or pictures; in Word these list
        /// the fields and inline shapes in the range.
        /// </summary>
        public Fields Fields { get { return new Fields(); } }
        public InlineShapes InlineShapes { get { return new InlineShapes(); } }

        /// <summary>
        /// Only wdCharacter is supported; Word's MoveEnd also takes units such as words, sentences
        /// and paragraphs.
        /// </summary>
        public int MoveEnd(ref object Unit, ref object Count)
        {
            if (!(Unit is Missing) && Convert.ToInt32(Unit) != (int)WdUnits.wdCharacter) throw new NotSupportedException("MoveEnd: wdCharacter only");
            int end = Math.Max(0, Math.Min(doc.text.Length, End + (Count is Missing ? 1 : Convert.ToInt32(Count)))), moved = end - End;
            End = end;
            if (Start > End) Start = End;
            return moved;
        }

        // After [s, e) became n characters: ranges after it shift, ranges holding it grow or shrink to hold the new text.
        internal void Adjust(int s, int e, int n)
        {
            if (End < s || (End == s && (Start < End || s < e))) return;
            int d = n - (e - s);
            if (Start > e || (Start == e && (s < e || Start == End))) { Start += d; End += d; }
            else { Start = Math.Min(Start, s); End = End >= e ? End + d : s + n; }
        }
    }

    public class Selection
    {
        readonly Document doc;
        readonly Range r;
        internal Selection(Document doc) { this.doc = doc; r = new Range(doc, 0, 0); }

        public int Start { get { return r.Start; } set { r.Start = Clamp(value); if (r.End < r.Start) r.End = r.Start; } }
        public int End { get { return r.End; } set { r.End = Clamp(value); if (r.Start > r.End) r.Start = r.End; } }
        public Range Range { get { return new Range(doc, r.Start, r.End); } }
        int Clamp(int p) { return Math.Max(0, Math.Min(doc.text.Length, p)); }

        /// <summary>
        /// Only absolute jumps to a page are supported, where Word also goes to lines, sections,
        /// bookmarks and more; a Count past the last page gives the last page's start.
        /// </summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            if (Convert.ToInt32(What) != (int)WdGoToItem.wdGoToPage || Convert.ToInt32(Which) != (int)WdGoToDirection.wdGoToAbsolute)
                throw new NotSupportedException("GoTo: wdGoToPage, wdGoToAbsolute only");
            r.Start = r.End = doc.PageStart(Convert.ToInt32(Count));
            return Range;
        }

        /// <summary>
        /// Only six Type values are answered and any other throws NotSupportedException, where Word
        /// returns a value for each WdInformation.
        /// </summary>
        public object get_Information(WdInformation Type)
        {
            Table t1, t2; int r1, c1, r2, c2;
            Range first = doc.CellAt(r.Start, out t1, out r1, out c1), last = doc.CellAt(r.End > r.Start ? r.End - 1 : r.Start, out t2, out r2, out c2);
            switch (Type)
            {
                case WdInformation.wdActiveEndPageNumber: return doc.PageOf(r.End);
                case WdInformation.wdWithInTable: return first != null && last != null;
                case WdInformation.wdStartOfRangeRowNumber: return r1;
                case WdInformation.wdStartOfRangeColumnNumber: return c1;
                case WdInformation.wdEndOfRangeRowNumber: return r2;
                case WdInformation.wdEndOfRangeColumnNumber: return c2;
            }
            throw new NotSupportedException("get_Information: " + Type);
        }
    }

    public class Paragraphs
    {
        readonly Document doc;
        readonly Range r;                                   // null: the whole document
        internal Paragraphs(Document doc, Range r) { this.doc = doc; this.r = r; }
        List<int> Items() { return r == null ? doc.ParagraphsIn(0, doc.text.Length) : doc.ParagraphsIn(r.Start, r.End); }
        public int Count { get { return Items().Count; } }
        public Paragraph this[int Index]
        {
            get
            {
                List<int> l = Items();
                if (Index < 1 || Index > l.Count) throw Document.NoMember();
                int k = l[Index - 1];
                return new Paragraph(new Range(doc, k == 0 ? 0 : doc.Ends()[k - 1], doc.Ends()[k]));
            }
        }
    }

    public class Paragraph
    {
        readonly Range r;
        internal Paragraph(Range r) { this.r = r; }
        public Range Range { get { return new Range(r.doc, r.Start, r.End); } }
    }

    public class Fields
    {
        public int Count { get { return 0; } }
        public Field this[int Index] { get { throw Document.NoMember(); } }
    }

    public class Field { public WdFieldType Type { get; internal set; } }

    public class InlineShapes { public int Count { get { return 0; } } }

    public class Tables
    {
        readonly Document doc;
        readonly Range r;                                   // null: the whole document
        internal Tables(Document doc, Range r) { this.doc = doc; this.r = r; }
        List<Table> Items()
        {
            return doc.tables.FindAll(t => r == null || (r.Start < r.End ? t.Start < r.End && r.Start < t.End : t.Start <= r.Start && r.Start < t.End));
        }
        public int Count { get { return Items().Count; } }
        public Table this[int Index] { get { List<Table> l = Items(); if (Index < 1 || Index > l.Count) throw Document.NoMember(); return l[Index - 1]; } }
    }

    public class Table
    {
        internal readonly List<List<Range>> rows = new List<List<Range>>();   // the cells' live ranges, each ending in '\a'
        internal int Start { get { return rows[0][0].Start; } }
        internal int End { get { return rows[rows.Count - 1].Last().End; } }
        public Rows Rows { get { return new Rows { Count = rows.Count }; } }
        public Columns Columns { get { return new Columns { Count = rows.Max(row => row.Count) }; } }
        public Cell Cell(int Row, int Column)
        {
            if (Row < 1 || Row > rows.Count || Column < 1 || Column > rows[Row - 1].Count) throw Document.NoMember();
            return new Cell(rows[Row - 1][Column - 1]);
        }
    }

    public class Rows { public int Count { get; internal set; } }

    public class Columns { public int Count { get; internal set; } }

    public class Cell
    {
        readonly Range r;
        internal Cell(Range r) { this.r = r; }
        public Range Range { get { return new Range(r.doc, r.Start, r.End); } }
    }
}
