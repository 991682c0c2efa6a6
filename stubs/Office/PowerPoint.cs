// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint, Office's MsoTriState) over plain-text
// documents: the members Pptx, Connect and the stand-in host call, with the real names and shapes. A presentation is
// a UTF-8 text file: a line holding only \f ends a slide, each other line is the text of one shape (a text frame);
// paragraph breaks ('\r' in a TextRange) are saved as \v.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateMixed = -2, msoTriStateToggle = -3 }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public enum PpSelectionType { ppSelectionNone = 0, ppSelectionSlides = 1, ppSelectionShapes = 2, ppSelectionText = 3 }

    public interface Application
    {
        string Name { get; }
        string Version { get; }
        Presentations Presentations { get; }
        Presentation ActivePresentation { get; }
        DocumentWindow ActiveWindow { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        private readonly Presentations _oPresentations;
        public ApplicationClass() { _oPresentations = new Presentations(this); }
        public string Name { get { return "Microsoft PowerPoint"; } }
        /// <summary>
        /// A fixed string here, where PowerPoint's Version reports the version of the running
        /// installation.
        /// </summary>
        public string Version { get { return "12.0"; } }
        public Presentations Presentations { get { return _oPresentations; } }
        /// <summary>
        /// The most recently opened presentation still open stands in for PowerPoint's, which is
        /// the one in the active window.
        /// </summary>
        public Presentation ActivePresentation
        {
            get { if (_oPresentations.Count == 0) throw new COMException("No presentation is currently open."); return _oPresentations._lstItems.Last(); }
        }
        public DocumentWindow ActiveWindow { get { return ActivePresentation._oWindow; } }
        /// <summary>
        /// Closes every presentation without saving and does nothing more, whereas PowerPoint's
        /// Quit also ends the application.
        /// </summary>
        public void Quit() { foreach (Presentation o in _oPresentations._lstItems.ToList()) o.Close(); }
    }

    /// <summary>The common part of the 1-based collections below (not an Office type).</summary>
    public abstract class Items<T> : IEnumerable
    {
        internal readonly List<T> _lstItems = new List<T>();
        public int Count { get { return _lstItems.Count; } }
        /// <summary>
        /// Only a number works as Index: a shape's name, which PowerPoint's Shapes accepts, fails
        /// in Convert.ToInt32, and an out-of-range number gives ArgumentOutOfRangeException rather
        /// than PowerPoint's COMException.
        /// </summary>
        public T this[object Index] { get { return _lstItems[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return _lstItems.GetEnumerator(); }
    }

    public class Presentations : Items<Presentation>
    {
        private readonly ApplicationClass _oApplication;
        internal Presentations(ApplicationClass oApplication) { _oApplication = oApplication; }

        /// <summary>
        /// Untitled and WithWindow are ignored: every presentation gets a window here, while
        /// PowerPoint opens one without a window when WithWindow is msoFalse and an untitled copy
        /// when Untitled is msoTrue.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
            MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            Presentation oPresentation = new Presentation(_oApplication, Path.GetFullPath(FileName), ReadOnly);
            _lstItems.Add(oPresentation);
            return oPresentation;
        }
    }

    public class Presentation
    {
        private readonly ApplicationClass _oApplication;
        private readonly Slides _oSlides = new Slides();
        internal readonly DocumentWindow _oWindow;

        internal Presentation(ApplicationClass oApplication, string strFullName, MsoTriState nReadOnly)
        {
            _oApplication = oApplication;
            FullName = strFullName;
            ReadOnly = nReadOnly == MsoTriState.msoTrue ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            Slide oSlide = null;
            string strText = File.ReadAllText(strFullName, Encoding.UTF8).Replace("\r\n", "\n");
            if (strText.EndsWith("\n")) strText = strText.Substring(0, strText.Length - 1);
            foreach (string strLine in strText.Length == 0 ? new string[0] : strText.Split('\n'))
            {
                if (oSlide == null) _oSlides._lstItems.Add(oSlide = new Slide(this));
                if (strLine == "\f") oSlide = null;
                else oSlide.Shapes._lstItems.Add(new Shape(oSlide, strLine.Replace('\v', '\r')));
            }
            _oWindow = new DocumentWindow(this);
        }

        public Application Application { get { return _oApplication; } }
        public string FullName { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(FullName); } }
        public MsoTriState ReadOnly { get; private set; }
        public Slides Slides { get { return _oSlides; } }

        public void Save()
        {
            if (ReadOnly == MsoTriState.msoTrue) throw new COMException("'" + Name + "' is read-only.");
            StringBuilder sb = new StringBuilder();
            foreach (Slide oSlide in _oSlides)
            {
                if (oSlide.SlideIndex > 1) sb.Append("\f\n");
                foreach (Shape oShape in oSlide.Shapes)
                    sb.Append(oShape._strText.Replace("\r\n", "\v").Replace('\n', '\v').Replace('\r', '\v')).Append('\n');
            }
            File.WriteAllText(FullName, sb.ToString(), new UTF8Encoding(false));
        }

        public void Close() { _oApplication.Presentations._lstItems.Remove(this); }
    }

    public class DocumentWindow
    {
        internal DocumentWindow(Presentation oPresentation)
        {
            Presentation = oPresentation;
            Selection = new Selection();
            View = new View(this);
            if (oPresentation.Slides.Count > 0) View.GotoSlide(1);
        }
        public Presentation Presentation { get; private set; }
        public Selection Selection { get; private set; }
        public View View { get; private set; }
    }

    public class View
    {
        private readonly DocumentWindow _oWindow;
        internal Slide _oSlide;
        internal View(DocumentWindow oWindow) { _oWindow = oWindow; }
        /// <summary>The slide shown (a Slide, as object like the real one).</summary>
        public object Slide { get { return _oSlide; } }
        public void GotoSlide(int Index)
        {
            _oSlide = _oWindow.Presentation.Slides[Index];
            _oWindow.Selection.Unselect();
        }
    }

    public class Selection
    {
        internal readonly List<Shape> _lstShapes = new List<Shape>();
        public PpSelectionType Type { get; internal set; }
        public ShapeRange ShapeRange
        {
            get
            {
                if (Type != PpSelectionType.ppSelectionShapes && Type != PpSelectionType.ppSelectionText)
                    throw new COMException("Selection.ShapeRange : Invalid request.  Nothing appropriate is currently selected.");
                ShapeRange oShapeRange = new ShapeRange();
                oShapeRange._lstItems.AddRange(_lstShapes);
                return oShapeRange;
            }
        }
        public void Unselect() { _lstShapes.Clear(); Type = PpSelectionType.ppSelectionNone; }
    }

    public class Slides : Items<Slide> { }

    public class Slide
    {
        private readonly Presentation _oPresentation;
        private readonly Shapes _oShapes = new Shapes();
        internal Slide(Presentation oPresentation) { _oPresentation = oPresentation; }
        public object Parent { get { return _oPresentation; } }
        public int SlideIndex { get { return _oPresentation.Slides._lstItems.IndexOf(this) + 1; } }
        public Shapes Shapes { get { return _oShapes; } }
        public void Select()
        {
            _oPresentation._oWindow.View.GotoSlide(SlideIndex);
            _oPresentation._oWindow.Selection.Type = PpSelectionType.ppSelectionSlides;
        }
    }

    public class Shapes : Items<Shape> { }

    public class ShapeRange : Items<Shape> { }

    public class Shape
    {
        private readonly Slide _oSlide;
        internal string _strText;
        internal Shape(Slide oSlide, string strText) { _oSlide = oSlide; _strText = strText; }
        public object Parent { get { return _oSlide; } }
        /// <summary>
        /// Always msoTrue, since every shape here is a line of text; PowerPoint gives msoFalse for
        /// shapes without a text frame, such as pictures.
        /// </summary>
        public MsoTriState HasTextFrame { get { return MsoTriState.msoTrue; } }
        public TextFrame TextFrame { get { return new TextFrame(this); } }

        /// <summary>Selects the shape on its slide (going there), adding it to the selection unless Replace.</summary>
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
            DocumentWindow oWindow = ((Presentation)_oSlide.Parent)._oWindow;
            Selection oSelection = oWindow.Selection;
            if (Replace != MsoTriState.msoTrue && oWindow.View._oSlide == _oSlide && oSelection.Type == PpSelectionType.ppSelectionShapes)
            {
                if (!oSelection._lstShapes.Contains(this)) oSelection._lstShapes.Add(this);
                return;
            }
            oWindow.View.GotoSlide(_oSlide.SlideIndex);
            oSelection._lstShapes.Add(this);
            oSelection.Type = PpSelectionType.ppSelectionShapes;
        }
    }

    public class TextFrame
    {
        private readonly Shape _oShape;
        internal TextFrame(Shape oShape) { _oShape = oShape; }
        public MsoTriState HasText { get { return _oShape._strText.Length > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }
        /// <summary>The whole text of the shape: it follows the text as it changes.</summary>
        public TextRange TextRange { get { return new TextRange(_oShape, -1, 0); } }
    }

    /// <summary>A run of a shape's text; paragraphs end with '\r', as PowerPoint's do.</summary>
    public class TextRange
    {
        private readonly Shape _oShape;
        private readonly int _nStart; // 0-based; -1: the whole text
        private int _nLength;

        internal TextRange(Shape oShape, int nStart, int nLength) { _oShape = oShape; _nStart = nStart; _nLength = nLength; }

        private int S { get { return _nStart < 0 ? 0 : _nStart; } }
        private int L { get { return _nStart < 0 ? _oShape._strText.Length : _nLength; } }
        public int Start { get { return S + 1; } }
        public int Length { get { return L; } }

        public string Text
        {
            get { return _oShape._strText.Substring(S, L); }
            set
            {
                string strValue = value ?? "";
                _oShape._strText = _oShape._strText.Remove(S, L).Insert(S, strValue);
                _nLength = strValue.Length;
            }
        }

        /// <summary>The number of paragraphs in the range.</summary>
        public int Count { get { return ParagraphSpans().Count; } }

        /// <summary>Paragraphs Start.. (1-based) of the range, Length of them (all when Start is -1, one when only Start is given).</summary>
        public TextRange Paragraphs(int Start = -1, int Length = -1)
        {
            List<int[]> lstSpans = ParagraphSpans();
            if (Start < 0) return new TextRange(_oShape, _nStart, _nLength);
            if (Start < 1 || Start > lstSpans.Count) return new TextRange(_oShape, S + L, 0);
            int nLast = Math.Min(lstSpans.Count, Start + Math.Max(Length, 1) - 1);
            int nFrom = lstSpans[Start - 1][0];
            return new TextRange(_oShape, nFrom, lstSpans[nLast - 1][0] + lstSpans[nLast - 1][1] - nFrom);
        }

        private List<int[]> ParagraphSpans()
        {
            string strText = _oShape._strText;
            List<int[]> lstSpans = new List<int[]>();
            for (int i = 0, nFrom = 0; i <= strText.Length; i++)
            {
                if (i < strText.Length && strText[i] != '\r') continue;
                int nTo = i < strText.Length ? i + 1 : i;
                if (_nStart < 0 || (nFrom < S + L && nTo > S) || (L == 0 && nFrom == S)) lstSpans.Add(new[] { nFrom, nTo - nFrom });
                nFrom = nTo;
            }
            return lstSpans;
        }
    }
}
