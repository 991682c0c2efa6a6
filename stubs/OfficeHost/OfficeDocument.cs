// Stand-in Office program, continued: the document that the host opens in the stand-in application,
// shows as its file text, selects in as the view's selection says, and saves.
using System;
using System.IO;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
    public abstract class OfficeDocument
    {
        protected readonly string _strFileName;

        protected OfficeDocument(string strFileName)
        {
            _strFileName = Path.GetFullPath(strFileName);
        }

        public abstract string Kind { get; }
        public abstract object Application { get; }
        public string Title { get { return Path.GetFileName(_strFileName) + " - " + Kind; } }

        public string GetText()
        {
            // Reads the file on disk as plain text, with CRLF turned into LF, so the view shows
            // the file's text; Office shows the document it renders from that file.
            return File.ReadAllText(_strFileName).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Makes the view's selection (characters of the file text) the application's selection.
        /// </summary>
        public abstract void Select(int nStart, int nLength);

        public abstract void Save();

        /// <summary>
        /// Page (sheet, slide), line in it and tab-separated field of a character of the file text, all from 1.
        /// </summary>
        protected int[] Locate(int nOffset)
        {
            string strText = GetText();
            string[] strLines = strText.Substring(0, Math.Min(nOffset, strText.Length)).Split('\n');
            int nPage = 1, nLine = 1;
            for (int i = 0; i < strLines.Length - 1; i++)
            {
                if (strLines[i] == "\f") { nPage++; nLine = 1; }
                else nLine++;
            }
            return new int[] { nPage, nLine, strLines[strLines.Length - 1].Split('\t').Length };
        }

        public static OfficeDocument Open(string strKind, string strFileName)
        {
            switch (strKind.ToLower())
            {
                case "word": return new WordDocument(strFileName);
                case "excel": return new ExcelDocument(strFileName);
                case "powerpoint": return new PowerPointDocument(strFileName);
            }
            throw new ArgumentException("word, excel, powerpoint");
        }
    }

    public class WordDocument : OfficeDocument
    {
        private readonly Word.ApplicationClass _oApplication = new Word.ApplicationClass();
        private readonly Word.Document _oDocument;

        public WordDocument(string strFileName) : base(strFileName)
        {
            object oMissing = Missing.Value, oFileName = _strFileName, oReadOnly = false;
            _oDocument = _oApplication.Documents.Open(ref oFileName, ref oMissing, ref oReadOnly, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
        }

        public override string Kind { get { return "Word"; } }
        public override object Application { get { return _oApplication; } }

        public override void Select(int nStart, int nLength)
        {
            //Word's text and the file text match character for character.
            _oApplication.Selection.Start = nStart;
            _oApplication.Selection.End = nStart + nLength;
        }

        public override void Save()
        {
            _oDocument.Save();
        }
    }
}

namespace OfficeHost
{
    public class ExcelDocument : OfficeDocument
    {
        private readonly Excel.ApplicationClass _oApplication = new Excel.ApplicationClass();
        private readonly Excel.Workbook _oWorkbook;

        public ExcelDocument(string strFileName) : base(strFileName)
        {
            _oWorkbook = _oApplication.Workbooks.Open(_strFileName);
        }

        public override string Kind { get { return "Excel"; } }
        public override object Application { get { return _oApplication; } }

        public override void Select(int nStart, int nLength)
        {
            int[] nFirst = Locate(nStart), nLast = Locate(nStart + nLength);
            Excel.Worksheet oSheet = (Excel.Worksheet)_oWorkbook.Sheets[nFirst[0]];
            if (nLast[0] != nFirst[0])
                nLast = nFirst;
            oSheet.get_Range(oSheet.Cells[nFirst[1], nFirst[2]], oSheet.Cells[nLast[1], nLast[2]]).Select();
        }

        public override void Save()
        {
            _oWorkbook.Save();
        }
    }

    public class PowerPointDocument : OfficeDocument
    {
        private readonly PowerPoint.ApplicationClass _oApplication = new PowerPoint.ApplicationClass();
        private readonly PowerPoint.Presentation _oPresentation;

        public PowerPointDocument(string strFileName) : base(strFileName)
        {
            _oPresentation = _oApplication.Presentations.Open(_strFileName);
        }

        public override string Kind { get { return "PowerPoint"; } }
        public override object Application { get { return _oApplication; } }

        public override void Select(int nStart, int nLength)
        {
            int[] nFirst = Locate(nStart), nLast = Locate(nStart + nLength);
            PowerPoint.Slide oSlide = _oPresentation.Slides[nFirst[0]];
            _oApplication.ActiveWindow.View.GotoSlide(nFirst[0]);
            if (nLength == 0)
                return;
            for (int i = nFirst[1]; i <= (nLast[0] == nFirst[0] ? nLast[1] : oSlide.Shapes.Count); i++)
            {
                if (i <= oSlide.Shapes.Count)
                    oSlide.Shapes[i].Select(i == nFirst[1] ? Microsoft.Office.Core.MsoTriState.msoTrue : Microsoft.Office.Core.MsoTriState.msoFalse);
            }
        }

        public override void Save()
        {
            _oPresentation.Save();
        }
    }
}
