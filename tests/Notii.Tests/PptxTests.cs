/*
 * Runs Pptx.ScanPresentation over PowerPoint presentations opened from text files. There, \f
 * separates slides, lines are shapes and \v separates paragraphs within a shape. Tr records each
 * piece it is handed and wraps it in angle brackets. Scan saves the presentation afterwards, so
 * the file shows the outcome. Each test instance creates its own application, which Dispose quits
 * before removing the temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zenrerix.Component.MsOffice2007.PowerPoint;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

public class PptxTests : IDisposable
{
    // Answers FireEvent_SubString as PptxEx's handler does: "<text>", or "" (no translation) for "skip"
    class Tr : Pptx
    {
        public List<string> Seen = new List<string>();
        public bool StopAtFirst;
        /// <summary>
        /// StopProcess is assigned on every call, so with StopAtFirst set the scan is asked to stop
        /// after the first piece.
        /// </summary>
        public override string FireEvent_SubString(string s) { Seen.Add(s); StopProcess = StopAtFirst; return s == "skip" ? "" : "<" + s + ">"; }
    }

    readonly string _dir = Path.Combine(Path.GetTempPath(), "pptx" + Guid.NewGuid().ToString("N"));
    readonly string _file;
    readonly PowerPoint.ApplicationClass _app = new PowerPoint.ApplicationClass();
    public PptxTests() { Directory.CreateDirectory(_dir); _file = Path.Combine(_dir, "deck.txt"); }
    public void Dispose() { _app.Quit(); Directory.Delete(_dir, true); }

    PowerPoint.Presentation Open(string text) { File.WriteAllText(_file, text); return _app.Presentations.Open(_file); }

    Pptx.ExitState Scan(Tr tr, PowerPoint.Presentation p)
    {
        Pptx.ExitState state = tr.ScanPresentation(ref p);
        // Save runs whatever the exit state, so a stopped scan still writes the paragraphs it had
        // already replaced.
        p.Save();
        return state;
    }

    // slide 1: a title and a shape of two paragraphs; slide 2: a shape and an empty one
    const string Deck = "Title\nLine one\vLine two\n\f\nSecond\n\n";

    [Fact]
    public void ScanPresentation_ReplacesEveryParagraphOfEveryShape()
    {
        Tr tr = new Tr();
        tr.Init(1, 0, 0, false);
        Assert.Equal(Pptx.ExitState.Normal, Scan(tr, Open(Deck)));
        Assert.Equal("<Title>\n<Line one>\v<Line two>\n\f\n<Second>\n\n", File.ReadAllText(_file));
    }

    [Theory]
    [InlineData(2, "Line one,Line two")]    // second shape of slide 1 selected
    [InlineData(3, "Second")]               // slide 2 shown
    [InlineData(4, "Title,Line one,Line two")] // slides 1 to 1
    public void ScanPresentation_RangeTypes_ScanOnlyTheirShapes(int rangeType, string expected)
    {
        PowerPoint.Presentation p = Open(Deck);
        // Shapes are indexed from 1, so Shapes[2] is slide 1's second shape.
        if (rangeType == 2) p.Slides[1].Shapes[2].Select();
        if (rangeType == 3) _app.ActiveWindow.View.GotoSlide(2);
        Tr tr = new Tr();
        // The start and end values of 1 matter only for range type 4.
        tr.Init(rangeType, 1, 1, false);
        Assert.Equal(Pptx.ExitState.Normal, Scan(tr, p));
        Assert.Equal(expected, string.Join(",", tr.Seen));
    }

    [Fact]
    public void ScanPresentation_OutSrcAndTgt_AddsTranslationParagraph_EmptyAnswerLeavesIt()
    {
        Tr tr = new Tr();
        tr.Init(1, 0, 0, true);
        Scan(tr, Open("Hi\vskip\vBye\n"));
        // Each translation is inserted as a new paragraph after its source. "skip" got an empty
        // answer, so nothing is added after it.
        Assert.Equal("Hi\v<Hi>\vskip\vBye\v<Bye>\n", File.ReadAllText(_file));
        Assert.Equal("Hi,skip,Bye", string.Join(",", tr.Seen));
    }

    [Fact]
    public void ScanPresentation_StopProcess_StopsAfterTheCurrentParagraph()
    {
        Tr tr = new Tr { StopAtFirst = true };
        tr.Init(1, 0, 0, false);
        Assert.Equal(Pptx.ExitState.StopProcess, Scan(tr, Open(Deck)));
        // Only "Title" was replaced, and the rest of the deck keeps its text.
        Assert.StartsWith("<Title>\nLine one\v", File.ReadAllText(_file));
        Assert.Single(tr.Seen);
    }
}
