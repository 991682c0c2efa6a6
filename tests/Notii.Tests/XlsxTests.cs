/*
 * Runs Xlsx.ScanWorkbook on workbooks that Excel opens from tab-separated text in a temp folder,
 * then checks the saved file. Tr records each string the scanner hands over and answers it in
 * angle brackets. Each test calls Init before Scan, and Scan saves so File.ReadAllText sees the
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zenrerix.Component.MsOffice2007.Excel;
using Excel = Microsoft.Office.Interop.Excel;

public class XlsxTests : IDisposable
{
    // Answers FireEvent_SubString as XlsxEx's handler does: "<text>", or "" (no translation) for "skip"
    class Tr : Xlsx
    {
        /// <summary>
        /// Strings in the order the scanner passed them; the Theory joins them with commas to
        /// compare.
        /// </summary>
        public List<string> Seen = new List<string>();
        public bool StopAtFirst;
        /// <summary>
        /// StopProcess is set on every call, so with StopAtFirst the very first string already asks
        /// the scan to stop.
        /// </summary>
        public override string FireEvent_SubString(string s) { Seen.Add(s); StopProcess = StopAtFirst; return s == "skip" ? "" : "<" + s + ">"; }
    }

    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own folder; Dispose deletes it
    /// recursively.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "xlsx" + Guid.NewGuid().ToString("N"));
    readonly string _file;
    readonly Excel.ApplicationClass _app = new Excel.ApplicationClass();
    public XlsxTests() { Directory.CreateDirectory(_dir); _file = Path.Combine(_dir, "book.txt"); }
    /// <summary>
    /// Excel is quit first so the opened book is closed before its folder is removed.
    /// </summary>
    public void Dispose() { _app.Quit(); Directory.Delete(_dir, true); }

    Excel.Workbook Open(string text) { File.WriteAllText(_file, text); return _app.Workbooks.Open(_file); }

    Xlsx.ExitState Scan(Tr tr, Excel.Workbook wb)
    {
        Xlsx.ExitState state = tr.ScanWorkbook(ref wb);
        wb.Save();
        return state;
    }

    /// <summary>
    /// The expected results read the text after the "\f" line as sheet 2; 12, =A1, 3.5 and 7 are
    /// not text, and the empty cell stays empty.
    /// </summary>
    const string Book = "Hello\t12\t=A1\nWorld\t\t3.5\n\f\nRed\tBlue\n7\tGreen\n";

    [Fact]
    public void ScanWorkbook_ReplacesEveryTextCell_LeavesNumbersFormulasAndEmptyCells()
    {
        Tr tr = new Tr();
        tr.Init(1, 0, 0, false);
        Assert.Equal(Xlsx.ExitState.Normal, Scan(tr, Open(Book)));
        Assert.Equal("<Hello>\t12\t=A1\n<World>\t\t3.5\n\f\n<Red>\t<Blue>\n7\t<Green>\n", File.ReadAllText(_file));
    }

    [Theory]
    [InlineData(2, "Blue,Green")]      // cells B1:B2 of sheet 2 selected
    [InlineData(3, "Red,Blue,Green")]  // sheet 2 active
    [InlineData(4, "Hello,World")]     // sheets 1 to 1
    public void ScanWorkbook_RangeTypes_ScanOnlyTheirCells(int rangeType, string expected)
    {
        Excel.Workbook wb = Open(Book);
        Excel.Worksheet sheet2 = (Excel.Worksheet)wb.Sheets[2];
        if (rangeType == 2) sheet2.get_Range("B1", "B2").Select();
        if (rangeType == 3) sheet2.Activate();
        Tr tr = new Tr();
        tr.Init(rangeType, 1, 1, false);
        Assert.Equal(Xlsx.ExitState.Normal, Scan(tr, wb));
        Assert.Equal(expected, string.Join(",", tr.Seen));
    }

    [Fact]
    public void ScanWorkbook_OutSrcAndTgt_PutsBothInTheCell_EmptyAnswerLeavesIt()
    {
        Tr tr = new Tr();
        tr.Init(1, 0, 0, true);
        Scan(tr, Open("Hi\tskip\n"));
        // "skip" got an empty answer, so its cell keeps its text, while Hi holds source and answer
        // split by a line break.
        Assert.Equal("Hi\v<Hi>\tskip\n", File.ReadAllText(_file));
        Assert.Equal("Hi\n<Hi>", ((Excel.Range)((Excel.Worksheet)_app.Workbooks.Open(_file).Sheets[1]).Cells[1, 1]).Value2);
    }

    [Fact]
    public void ScanWorkbook_StopProcess_StopsAfterTheCurrentCell()
    {
        Tr tr = new Tr { StopAtFirst = true };
        tr.Init(1, 0, 0, false);
        Assert.Equal(Xlsx.ExitState.StopProcess, Scan(tr, Open(Book)));
        // Only Hello was replaced; World, the next text cell, is left as it was.
        Assert.StartsWith("<Hello>\t12\t=A1\nWorld\t", File.ReadAllText(_file));
        Assert.Single(tr.Seen);
    }
}
