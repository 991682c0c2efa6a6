/*
 * Runs the Docx scans over Word documents opened from plain text files. Judging by the expected
 * outputs, lines are paragraphs, \t separates cells, \f separates pages and \v breaks a line
 * inside a paragraph. UpperDocx records each piece handed to FireEvent_SubString and answers it in
 * upper case, so the saved file shows exactly which pieces were replaced. Init sets the range
 * type, the page bounds and whether the source is kept. ScanDocument then works on an already open
 * document, while ScanForParsing, ScanForReplace and ScanForSaveAs take a path. Each test instance
 * uses its own temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;
using Zenrerix.Component.MsOffice2007.Word;
using Word = Microsoft.Office.Interop.Word;

// Docx over the stand-in Word (stubs/Office/Word.cs). ScanForSaveAs builds its name with '\\': run with MONO_IOMAP=all.
public class DocxTests : IDisposable
{
    // Answers FireEvent_SubString as DocxEx does: the translation (upper case), "" when there is none ("none").
    class UpperDocx : Docx
    {
        public readonly List<string> Pieces = new List<string>();
        public int StopAfter = int.MaxValue;

        public override string FireEvent_SubString(string strSrcText)
        {
            Pieces.Add(strSrcText);
            // With StopAfter = 2, the second piece is still recorded and answered before the scan
            // ends. The default of int.MaxValue is never reached.
            if (Pieces.Count >= StopAfter) StopProcess = true;
            return strSrcText == "none" ? "" : strSrcText.ToUpper();
        }
    }

    // Three pages: paragraphs and a table row, "four", "five".
    const string Pages = "one\ntwo\vthree\nx\ty\n\f\nfour\n\f\nfive\n";
    /// <summary>
    /// Two paragraphs followed by a table of two rows and three cells.
    /// </summary>
    const string Table = "one\ntwo\na\tb\tc\nd\te\tf\n";

    readonly string _dir = Path.Combine(Path.GetTempPath(), "docx-" + Guid.NewGuid().ToString("N"));

    public DocxTests() { Directory.CreateDirectory(_dir); }

    public void Dispose() { Directory.Delete(_dir, true); }

    string Write(string text)
    {
        // Every call writes the same path, so each test writes its document once.
        string file = Path.Combine(_dir, "doc.txt");
        File.WriteAllText(file, text);
        return file;
    }

    /// <summary>
    /// Range 5 gives the same output as range 1. When the source is kept, a paragraph gets its
    /// translation as a following paragraph, while a cell gets it joined by \v.
    /// </summary>
    [Theory]
    // 1 entire, 5 paragraphs
    [InlineData(Pages, 1, 0, 0, "one", false, "ONE\nTWO\nTHREE\nX\tY\n\f\nFOUR\n\f\nFIVE\n")]
    [InlineData(Pages, 1, 0, 0, "one", true, "one\nONE\ntwo\nTWO\nthree\nTHREE\nx\vX\ty\vY\n\f\nfour\nFOUR\n\f\nfive\nFIVE\n")]
    [InlineData(Pages, 5, 0, 0, "one", false, "ONE\nTWO\nTHREE\nX\tY\n\f\nFOUR\n\f\nFIVE\n")]
    // 2 selection: in text (whole paragraphs touched), in a table (the block of cells from b to e)
    [InlineData(Table, 2, 0, 0, "ne\ntw", false, "ONE\nTWO\na\tb\tc\nd\te\tf\n")]
    [InlineData(Table, 2, 0, 0, "ne\ntw", true, "one\nONE\ntwo\nTWO\na\tb\tc\nd\te\tf\n")]
    [InlineData(Table, 2, 0, 0, "b\tc\nd\te", false, "one\ntwo\na\tB\tc\nd\tE\tf\n")]
    [InlineData(Table, 2, 0, 0, "b\tc\nd\te", true, "one\ntwo\na\tb\vB\tc\nd\te\vE\tf\n")]
    // 3 current page: the page of the selection
    [InlineData(Pages, 3, 0, 0, "four", false, "one\ntwo\vthree\nx\ty\n\f\nFOUR\n\f\nfive\n")]
    [InlineData(Pages, 3, 0, 0, "four", true, "one\ntwo\vthree\nx\ty\n\f\nfour\nFOUR\n\f\nfive\n")]
    // 4 pages from-to, before the last page and ending on it
    [InlineData(Pages, 4, 1, 2, "one", false, "ONE\nTWO\nTHREE\nX\tY\n\f\nFOUR\n\f\nfive\n")]
    [InlineData(Pages, 4, 2, 3, "one", false, "one\ntwo\vthree\nx\ty\n\f\nFOUR\n\f\nFIVE\n")]
    [InlineData(Pages, 4, 2, 3, "one", true, "one\ntwo\vthree\nx\ty\n\f\nfour\nFOUR\n\f\nfive\nFIVE\n")]
    public void ScanDocument_TranslatesItsRange(string text, int nRangeType, int nStartPage, int nEndPage, string selected, bool bOutSrcAndTgt, string expected)
    {
        string file = Write(text);
        // Missing.Value fills the interop Open's optional parameters. saveChanges = true makes
        // Close write the result back to the file.
        object missing = Missing.Value, fileName = file, saveChanges = true;
        Word.ApplicationClass application = new Word.ApplicationClass();
        Word.Document document = application.Documents.Open(ref fileName, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

        // Content.Text positions are the file text's: a host selects as it shows the file.
        application.Selection.Start = text.IndexOf(selected);
        // For "ne\ntw" in Table the selection spans positions 1 to 6, touching both leading
        // paragraphs, so both are translated whole.
        application.Selection.End = text.IndexOf(selected) + selected.Length;

        UpperDocx docx = new UpperDocx();
        docx.Init(nRangeType, nStartPage, nEndPage, bOutSrcAndTgt);
        // Normal means the scan ran to its end without a stop.
        Assert.Equal(Docx.ExitState.Normal, docx.ScanDocument(ref document));
        document.Close(ref saveChanges, ref missing, ref missing);

        Assert.Equal(expected, File.ReadAllText(file));
    }

    [Fact]
    public void ScanForParsing_SendsEachPieceSplitAtLineBreaks_AndLeavesTheFile()
    {
        const string text = "one\ntwo\v\vthree\n   \nx\t\n";
        string file = Write(text);
        UpperDocx docx = new UpperDocx();

        Assert.Equal(Docx.ExitState.Normal, docx.ScanForParsing(file));

        // Pieces split at each \v pair still come out as separate entries, in document order.
        Assert.Equal(new[] { "one", "two", "three", "x" }, docx.Pieces);   // empty pieces, blank paragraph and empty cell skipped
        Assert.Equal(text, File.ReadAllText(file));
    }

    [Fact]
    public void ScanForReplace_ReplacesPiecesAndSaves_LeavingThoseWithoutTranslation()
    {
        string file = Write("one\nnone\ntwo\v\vthree\n\nx\ty\n");
        UpperDocx docx = new UpperDocx();

        Assert.Equal(Docx.ExitState.Normal, docx.ScanForReplace(file));

        // "none" got an empty answer and stays. The blank paragraph stays. "two\v\vthree" is saved
        // as two lines.
        Assert.Equal("ONE\nnone\nTWO\nTHREE\n\nX\tY\n", File.ReadAllText(file));
    }

    [Fact]
    public void ScanForSaveAs_SavesACopyBesideTheFile()
    {
        const string text = "one\nx\ty\n\f\ntwo\n";
        string file = Write(text), newName = "";
        UpperDocx docx = new UpperDocx();

        Assert.Equal(Docx.ExitState.Normal, docx.ScanForSaveAs(file, ref newName));

        string copy = Path.Combine(_dir, "번역_doc.txt");
        // The returned name is built from the file's directory, a "\\" separator and the prefixed
        // file name.
        Assert.Equal(_dir + "\\번역_doc.txt", newName);
        Assert.True(File.Exists(copy), "no copy beside the file: run the tests with MONO_IOMAP=all");
        // The copy holds the original text, and the source file is left unchanged.
        Assert.Equal(text, File.ReadAllText(copy));
        Assert.Equal(text, File.ReadAllText(file));
    }

    [Fact]
    public void StopProcess_EndsTheScan_WithoutSaving()
    {
        string file = Write("one\ntwo\nthree\n");
        UpperDocx docx = new UpperDocx { StopAfter = 2 };

        // The stop is reported as the exit state, and the file is not saved.
        Assert.Equal(Docx.ExitState.StopProcess, docx.ScanForReplace(file));

        Assert.Equal(new[] { "one", "two" }, docx.Pieces);
        Assert.Equal("one\ntwo\nthree\n", File.ReadAllText(file));
    }
}
