/*
 * Opens a Word document through COM interop in a hidden Word instance and walks a chosen part of
 * it paragraph by paragraph, or cell by cell inside a selected table. Each line of text goes to
 * the overridable FireEvent_SubString hook, and the returned text is written back in its place.
 * Init picks the range type and pages, and _bStopProcess can be set through StopProcess while a
 * walk runs. ScanForParsing opens the file read-only and ScanForReplace opens it writable, saving
 * only when the walk ends Normal; ScanForSaveAs only makes a prefixed copy. The scan levels share
 * _oDocument, the page and cell-bound fields and the stop flag, and each level catches its own
 * exceptions, stores a prefixed message for ErrorMessage and hands ExitState.Exception up to its
 * caller.
 */
using System;

using Microsoft.Office.Interop;
using System.Reflection;

namespace Zenrerix.Component.MsOffice2007.Word
{
    using Word = Microsoft.Office.Interop.Word;

    public class Docx
    {
        /// <summary>
        /// Result passed up through every scan level: Exception after a caught error whose text is
        /// in ErrorMessage, StopProcess once the stop flag was seen, otherwise Normal.
        /// </summary>
        public enum ExitState
        {
            Normal,
            Exception,
            StopProcess
        };

        /// <summary>
        /// Word instance and document owned by ScanForSaveAs or Scan; both are closed, quit and
        /// nulled in their finally blocks, so every public entry point starts with a fresh
        /// instance.
        /// </summary>
        private Word.ApplicationClass _oApplicationClass = null;
        private Word.Document _oDocument = null;

        //Range
        private int _nRangeType = 1;   //1-Entire 2-Selection 3-Current page 4-Page 5-Paragraph
        /// <summary>
        /// Page bounds are 1-based. ScanDocument overwrites both for range types 1 and 3, so values
        /// passed to Init survive only for type 4.
        /// </summary>
        private int _nStartPage = 0;   //StartPage
        private int _nEndPage = 0;     //EndPage    
        
        /// <summary>
        /// When true, ScanParagraph writes each source line followed by its output, each as its own
        /// paragraph; when false, only the output lines are written.
        /// </summary>
        private bool _bOutSrcAndTgt;
        /// <summary>
        /// Holds the message of the most recent caught exception. Each level prefixes it with its
        /// own name, so the prefix shows where the failure was caught.
        /// </summary>
        private String _strErrorMessage = "";

        /// <summary>
        /// Set by ScanSelection when the selection is inside a table; they give the row and column
        /// rectangle that ScanTable visits while _nRangeType is 2. For other range types ScanTable
        /// replaces them with the whole table's bounds.
        /// </summary>
        private int _nRangeType_SelectionType; //1-Table 2-Text
        private int _nStartRowOfNumber; //start row of Table or text
        private int _nStartColumnOfNumber; //start Column of Table or text
        private int _nEndRowOfNumber; //end End of Table or text
        private int _nEndColumnOfNumber; //end End of Table or text

        /// <summary>
        /// Polled after each field, paragraph, cell and table; once it is true every loop breaks
        /// and StopProcess is returned upward. The class itself never clears it.
        /// </summary>
        private bool _bStopProcess = false;

        #region property

        /// <summary>
        /// Return error message
        /// </summary>
        public string ErrorMessage
        {
            get { return _strErrorMessage; }
        }
       
        /// <summary>
        /// Initialize options
        /// </summary>
        public void Init(int nRangeType, int nStartPage, int nEndPage, bool bOutSrcAndTgt)
        {
            // No validation is done here: any range type other than 1 to 4 falls through to the
            // plain paragraph walk in ScanDocument.
            _nRangeType = nRangeType;
            _nStartPage = nStartPage;
            _nEndPage = nEndPage;
            _bOutSrcAndTgt = bOutSrcAndTgt;
        }


        /// <summary>
        /// StopProcess
        /// </summary>
        public bool StopProcess
        {
            // Write-only, so callers can request a stop but cannot read the flag back.
            set { _bStopProcess = value; }
        }

        #endregion property

        #region event

        /// <summary>
        /// Fire event for Extracting
        /// </summary>
        /// <param name="strSrcText">original text</param>
        /// <returns>extracted text</returns>
        public virtual string FireEvent_SubString(string strSrcText)
        {
            // Called once per non-empty line. Returning null or an empty string leaves that line
            // out of the rewritten paragraph. The base version returns its input, so a paragraph
            // is still rewritten, trimmed and with its line breaks turned into paragraph breaks.
            return strSrcText;
        }

        #endregion event

        #region public ScanForSaveAs

        /// <summary>
        /// Makes a copy of the file in the same folder, with a fixed prefix before the document
        /// name, and returns the copy's full path through strRetFileName. No text is scanned.
        /// </summary>
        public ExitState ScanForSaveAs(string strFileName, ref string strRetFileName)
        {
            ExitState oExitState = ExitState.Normal;

            object oMissing = Missing.Value;

            object oFileName = strFileName;
            object oVisible = false;

            try
            {
                // Each call starts its own hidden Word process; the finally block closes the
                // document before quitting the application, even when Open or SaveAs throws.
                _oApplicationClass = new Word.ApplicationClass();
                // Optional Open parameters are passed as Missing.Value; the twelfth, Visible, is
                // false so no document window is shown.
                _oDocument = _oApplicationClass.Documents.Open(ref oFileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oVisible, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                // Document.Path has no trailing separator, so one is added before the prefixed
                // name.
                strRetFileName = _oDocument.Path + "\\" + "번역_" + _oDocument.Name;
                oFileName = strRetFileName;
                // After SaveAs the open document refers to the copy, so the original file is left
                // as it was.
                _oDocument.SaveAs(ref oFileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            }
            catch (Exception ex)
            {
                _strErrorMessage = "SaveAs: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                if (_oDocument != null)
                {
                    object oSaveChanges = false;
                    // SaveChanges false: anything not already written by SaveAs or Save is
                    // discarded on close.
                    _oDocument.Close(ref oSaveChanges, ref oMissing, ref oMissing);                    
                    _oDocument = null;
                }

                if (_oApplicationClass != null)
                {
                    _oApplicationClass.Quit(ref oMissing, ref oMissing, ref oMissing);
                    _oApplicationClass = null;
                }
            }
            return oExitState;
        }

        #endregion ScanForSaveAs

        #region public ScanForParsing

        public ExitState ScanForParsing(string strFileName)
        {
            return Scan(strFileName, false);
        }

        #endregion ScanForParsing

        #region public ScanForReplace

        public ExitState ScanForReplace(string strFileName)
        {
            return Scan(strFileName, true);
        }

        #endregion ScanForReplace

        #region private Scan

        /// <summary>
        /// bOverWrite decides both the read-only flag passed to Open and whether the document is
        /// saved. In parse mode the text written back by ScanParagraph only changes the open
        /// read-only document and is dropped by Close.
        /// </summary>
        private ExitState Scan(string strFileName, bool bOverWrite)
        {
            ExitState oExitState = ExitState.Normal;

            object oMissing = Missing.Value;

            object oFileName = strFileName;                        
            object oReadOnly = true;
            object oVisible = false;

            try
            {
                _oApplicationClass = new Word.ApplicationClass();
                if (!bOverWrite)
                    oReadOnly = true;
                else
                    oReadOnly = false;

                _oDocument = _oApplicationClass.Documents.Open(ref oFileName, ref oMissing, ref oReadOnly, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oVisible, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                // Passing the field by ref lets ScanDocument point _oDocument at the same object;
                // the same method can also be called on a document opened elsewhere.
                oExitState = ScanDocument(ref _oDocument);
                // Save runs only after a Normal walk, so a stopped or failed run leaves the file
                // on disk unchanged; the later Close discards the partial edits.
                if (oExitState == ExitState.Normal)
                {
                    if (bOverWrite)
                        _oDocument.Save();
                }
            }
            catch (Exception ex)
            {
                if (!bOverWrite)
                    _strErrorMessage = "Parsing: " + ex.Message;
                else
                    _strErrorMessage = "Replacing: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                if (_oDocument != null)
                {
                    object oSaveChanges = false;
                    _oDocument.Close(ref oSaveChanges, ref oMissing, ref oMissing);
                    _oDocument = null;
                }

                if (_oApplicationClass != null)
                {
                    _oApplicationClass.Quit(ref oMissing, ref oMissing, ref oMissing);
                    _oApplicationClass = null;
                }
            }
            return oExitState;
        }

        #endregion Scan

        #region public ScanDocument

        /// <summary>
        /// Chooses the part of the document to walk from _nRangeType: 1 is every page, 2 the
        /// current selection, 3 the page at the selection's active end, 4 the pages given to Init,
        /// and anything else every paragraph without page positioning. It needs the document's
        /// Application and ActiveWindow, not just its content.
        /// </summary>
        public ExitState ScanDocument(ref Word.Document oDocument)
        {            
            _oDocument = oDocument;
            ExitState oExitState = ExitState.Normal;            

            //Word Sub-Objects
            Word.Paragraphs oParagraphs = null;
            Word.Selection oSelection = null;            

            try
            {
                if (_nRangeType == 1) //Entire Document
                {
                    _nStartPage = 1;
                    // The page count comes from the first pane of the active window; for type 1
                    // the walk covers pages 1 through that count.
                    _nEndPage = _oDocument.ActiveWindow.Panes[1].Pages.Count;
                    oParagraphs = _oDocument.Paragraphs;
                    oExitState = ScanPages(ref oParagraphs);
                }
                else if (_nRangeType == 2) //Selection
                {
                    oSelection = _oDocument.Application.Selection;
                    // An empty selection (Start equal to End) is skipped and the result stays
                    // Normal.
                    if (oSelection.Start < oSelection.End)
                        oExitState = ScanSelection(ref oSelection);
                }
                else if (_nRangeType == 3) //Current page
                {
                    // Both bounds are set to the same page number, so ScanPages covers a single
                    // page.
                    _nStartPage = _nEndPage = (int)_oDocument.Application.Selection.get_Information(Word.WdInformation.wdActiveEndPageNumber);
                    oParagraphs = _oDocument.Paragraphs;
                    oExitState = ScanPages(ref oParagraphs);
                }
                else if (_nRangeType == 4) //Page
                {
                    oParagraphs = _oDocument.Paragraphs;
                    oExitState = ScanPages(ref oParagraphs);
                }
                else //Paragraph
                {
                    oParagraphs = _oDocument.Paragraphs;
                    oExitState = ScanParagraphs(ref oParagraphs);
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Document: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oParagraphs = null;
                oSelection = null;
            }
            return oExitState;
        }

        #endregion ScanDocument

        #region private ScanPages

        /// <summary>
        /// Turns the page bounds into a character range and walks its paragraphs. The Word
        /// selection is moved with GoTo to the start of _nStartPage. For the last page, the end is
        /// the end of the document's last paragraph; otherwise GoTo jumps to the page after
        /// _nEndPage and the end is one character before it. Example: pages 2 to 3 of 5 span from
        /// the start of page 2 to one character before page 4. The user's selection is left on that
        /// span.
        /// </summary>
        private ExitState ScanPages(ref Word.Paragraphs oParagraphs)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Paragraphs oSubParagraphs = null;

            Word.Selection oSelection = null;
            Word.Range oRange = null;

            object oGoToItem = (int)Word.WdGoToItem.wdGoToPage;
            object oGoToDirection = (int)Word.WdGoToDirection.wdGoToAbsolute;

            object oPage = _nStartPage;
            object oDummy = "";

            int nStart = 0;
            int nEnd = 0;
            
            try
            {
                oSelection = _oDocument.Application.Selection;

                oSelection.GoTo(ref oGoToItem, ref oGoToDirection, ref oPage, ref oDummy);
                nStart = oSelection.Start;
                if (_nEndPage == _oDocument.ActiveWindow.Panes[1].Pages.Count)
                {
                    // A document without paragraphs returns Exception with a fixed message,
                    // without going through the catch.
                    if (_oDocument.Paragraphs.Count < 1)
                    {
                        _strErrorMessage = "Page: 페이지가 없습니다.";
                        oExitState = ExitState.Exception;
                        return oExitState;
                    }
                    // Every caller passes _oDocument.Paragraphs, so this count indexes the
                    // document's last paragraph.
                    oRange = _oDocument.Paragraphs[oParagraphs.Count].Range;
                    nEnd = oRange.End;
                } 
                else
                {                    
                    oPage = _nEndPage + 1;
                    oSelection.GoTo(ref oGoToItem, ref oGoToDirection, ref oPage, ref oDummy);
                    nEnd = oSelection.Start - 1;                    
                }
                // Start is set before End so the selection grows from the first page's start to
                // the computed end.
                oSelection.Start = nStart;
                oSelection.End = nEnd;
                oSubParagraphs = oSelection.Range.Paragraphs;
                oExitState = ScanParagraphs(ref oSubParagraphs);
                oSubParagraphs = null;
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Page: " + ex.Message;
                oExitState = ExitState.Exception;                
            }
            finally
            {
                oSubParagraphs = null;
                oSelection = null;
            }            
            return oExitState;
        }

        #endregion ScanPages

        #region private ScanSelection

        /// <summary>
        /// A selection inside a table records its row and column bounds from get_Information and
        /// walks every table in the selection range over that same rectangle. Any other selection
        /// walks the paragraphs it touches.
        /// </summary>
        private ExitState ScanSelection(ref Word.Selection oSelection)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Tables oTables = null;
            Word.Paragraphs oParagraphs = null;
            
            try
            {
                if ((bool)oSelection.get_Information(Word.WdInformation.wdWithInTable))
                {
                    _nRangeType_SelectionType = 1; //Table
                    _nStartRowOfNumber = (int)oSelection.get_Information(Word.WdInformation.wdStartOfRangeRowNumber);
                    _nStartColumnOfNumber = (int)oSelection.get_Information(Word.WdInformation.wdStartOfRangeColumnNumber);
                    _nEndRowOfNumber = (int)oSelection.get_Information(Word.WdInformation.wdEndOfRangeRowNumber);
                    _nEndColumnOfNumber = (int)oSelection.get_Information(Word.WdInformation.wdEndOfRangeColumnNumber);
                    oTables = oSelection.Range.Tables;                    
                    oExitState = ScanTables(ref oTables);
                    oTables = null;                    
                }
                else //Text
                {                    
                    oParagraphs = oSelection.Range.Paragraphs;
                    oExitState = ScanParagraphs(ref oParagraphs);
                    oParagraphs = null;
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Selection: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oTables = null;
                oParagraphs = null;
            }
            return oExitState;
        }

        #endregion ScanSelection

        #region private ScanParagraphs

        /// <summary>
        /// Word collections are 1-based and Count is read again on each pass, because rewriting a
        /// paragraph can split it. The growth in Count is added to i so the new paragraphs are not
        /// sent through the hook again. Example: with 10 paragraphs, paragraph 3 rewritten as
        /// "Hello\rWorld" makes Count 11; i becomes 4, then 5 after i++, which is the old paragraph
        /// 4.
        /// </summary>
        private ExitState ScanParagraphs(ref Word.Paragraphs oParagraphs)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Paragraph oParagraph = null;

            int nCount = 0;

            try
            {
                for (int i = 1; i <= oParagraphs.Count; i++)
                {
                    nCount = oParagraphs.Count;
                    oParagraph = oParagraphs[i];                    
                    oExitState = ScanParagraph(ref oParagraph);
                    oParagraph = null;

                    i = i + (oParagraphs.Count - nCount);

                    // A paragraph that failed stops the rest of the collection; its message is
                    // already stored.
                    if (oExitState == ExitState.Exception)
                        break;
                    if (_bStopProcess)
                    {
                        oExitState = ExitState.StopProcess;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Paragraphs: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oParagraph = null;
            }
            return oExitState;
        }

        #endregion ScanParagraphs

        #region private ScanParagraph

        /// <summary>
        /// Rewrites one paragraph's text. Paragraphs containing one of the listed field types or
        /// any inline shape are left untouched and return Normal. Otherwise the range is shortened
        /// to exclude the paragraph mark, the text is trimmed and split on '\v' (manual line
        /// break), each non-empty line goes through the hook, and the results are joined with '\r',
        /// which Word turns into paragraph breaks. Example: "  Hello\vWorld " gives the lines
        /// "Hello" and "World" and is written back as "Hello\rWorld".
        /// </summary>
        private ExitState ScanParagraph(ref Word.Paragraph oParagraph)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Range oRange = null;
            Word.Field oField = null;
            Word.Fields oFields = null;
            Word.InlineShapes oInlineShapes = null;
            
            string strText = "";
            string strOutputText = "";
            string[] strText_Units = null;
            string strText_Unit_Output = "";

            int i;
            object oUnit, oCount;
            
            try
            {
                // \v 텍스트 개행기호로 배열을 만들어서 처리
                oRange = oParagraph.Range;

                oFields = oRange.Fields;

                // A single field of a listed type returns at once, so the whole paragraph is
                // skipped. The stop flag is also checked after each field.
                for (i = 1; i <= oFields.Count; i++)
                {
                    oField = oFields[i];
                    //Not related with text's order
                    if (oField.Type == Word.WdFieldType.wdFieldTOA
                        || oField.Type == Word.WdFieldType.wdFieldTOAEntry
                        || oField.Type == Word.WdFieldType.wdFieldTOC
                        || oField.Type == Word.WdFieldType.wdFieldTOCEntry
                        || oField.Type == Word.WdFieldType.wdFieldHyperlink
                        || oField.Type == Word.WdFieldType.wdFieldPageRef)
                        return oExitState;

                    if (oExitState == ExitState.Exception)
                        break;
                    if (_bStopProcess)
                    {
                        oExitState = ExitState.StopProcess;
                        break;
                    }
                }

                oInlineShapes = oRange.InlineShapes;
                // Any picture or other inline shape anywhere in the paragraph keeps its text from
                // being rewritten.
                if (oInlineShapes != null && oInlineShapes.Count > 0)
                {
                    // \v 가 text box 또는 그림으로 이공되기에 
                    //오탈지, 잘못된 문장구조 원천차단                    
                    return oExitState;
                }

                oUnit = Word.WdUnits.wdCharacter;
                oCount = -1;

                // Pulling the end back one character keeps the paragraph mark out of the range, so
                // assigning Text later keeps the existing mark and its formatting.
                oRange.MoveEnd(ref oUnit, ref oCount); //Including wdCharacter (Store Pointer)

                // Empty or whitespace-only paragraphs are left as they are; note that Trim also
                // drops leading and trailing spaces from the text that is written back.
                if (String.IsNullOrEmpty(oRange.Text))
                    return oExitState;

                strText = oRange.Text.Trim();
                if (String.IsNullOrEmpty(strText))
                    return oExitState;

                strText_Units = strText.Split('\v');

                // With _bOutSrcAndTgt true, "A\vB" with outputs A2 and B2 becomes "A\rA2\rB\rB2",
                // which is four paragraphs.
                for (i = 0; i < strText_Units.GetLength(0); i++)
                {
                    if (!String.IsNullOrEmpty(strText_Units[i]))
                    {
                        strText_Unit_Output = FireEvent_SubString(strText_Units[i]);
                        if (!string.IsNullOrEmpty(strText_Unit_Output))
                        {
                            if (_bOutSrcAndTgt)
                            {
                                strOutputText += strText_Units[i];
                                strOutputText += "\r";
                                strOutputText += strText_Unit_Output;
                                strOutputText += "\r";
                            }
                            else
                            {
                                strOutputText += strText_Unit_Output;
                                strOutputText += "\r";
                            }
                        }
                    }
                }

                // If the hook returned nothing for every line, the original text stays unchanged.
                if (!String.IsNullOrEmpty(strOutputText))
                {
                    // The trailing '\r' is removed so no empty paragraph is left before the kept
                    // paragraph mark.
                    strOutputText = strOutputText.TrimEnd('\r');

                    oRange.Text = strOutputText;
                }

                // Moves the range end forward one character again, back over the paragraph mark,
                // so the range again ends where the paragraph does.
                oUnit = Word.WdUnits.wdCharacter;
                oCount = 1;
                oRange.MoveEnd(ref oUnit, ref oCount); //NotIncluding wdCharacter (Restore Pointer)                
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Paragraph: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            return oExitState;
        }

        #endregion ScanParagraph

        #region private ScanFields

        /// <summary>
        /// Walks a Fields collection in order, calling ScanField on each. It stops at the first
        /// Exception or when the stop flag is set.
        /// </summary>
        private ExitState ScanFields(ref Word.Fields oFields)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Field oField = null;

            try
            {
                for (int i = 1; i <= oFields.Count; i++)
                {
                    oField = oFields[i];                    
                    oExitState = ScanField(ref oField);
                    oField = null;

                    if (oExitState == ExitState.Exception)
                        break;
                    if (_bStopProcess)
                    {
                        oExitState = ExitState.StopProcess;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Fields: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oField = null;
            }
            return oExitState;
        }

        #endregion ScanFields

        #region private ScanField

        /// <summary>
        /// Both paths return Normal: a listed type returns early and any other type falls through.
        /// Only an exception while reading Type gives Exception.
        /// </summary>
        private ExitState ScanField(ref Word.Field oField)
        {
            ExitState oExitState = ExitState.Normal;

            try
            {   
                if (oField.Type == Word.WdFieldType.wdFieldTOA
                    || oField.Type == Word.WdFieldType.wdFieldTOAEntry
                    || oField.Type == Word.WdFieldType.wdFieldTOC
                    || oField.Type == Word.WdFieldType.wdFieldTOCEntry
                    || oField.Type == Word.WdFieldType.wdFieldHyperlink
                    || oField.Type == Word.WdFieldType.wdFieldPageRef)
                    return oExitState;
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Field: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            return oExitState;
        }

        #endregion ScanField

        #region private ScanTables

        /// <summary>
        /// Walks each table with a 1-based index and stops at the first Exception or when the stop
        /// flag is set.
        /// </summary>
        private ExitState ScanTables(ref Word.Tables oTables)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Table oTable = null;

            try
            {
                for (int i = 1; i <= oTables.Count; i++)
                {
                    oTable = oTables[i];
                    
                    oExitState = ScanTable(ref oTable);

                    oTable = null;

                    if (oExitState == ExitState.Exception)
                        break;
                    if (_bStopProcess)
                    {
                        oExitState = ExitState.StopProcess;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Tables: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oTable = null;
            }
            return oExitState;
        }

        #endregion ScanTables

        #region private ScanTable

        /// <summary>
        /// For range types other than 2, the rectangle is reset to the whole table; for a
        /// selection, the bounds stored by ScanSelection are kept. Example: a selection from row 2,
        /// column 1 to row 3, column 2 visits four cells, row by row.
        /// </summary>
        private ExitState ScanTable(ref Word.Table oTable)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Rows oRows = null;
            Word.Columns oColumns = null;
            Word.Cell oCell = null;            

            try
            {                
                oRows = oTable.Rows;
                oColumns = oTable.Columns;

                if (_nRangeType != 2)
                {
                    _nStartRowOfNumber = 1;
                    _nEndRowOfNumber = oRows.Count;
                    _nStartColumnOfNumber = 1;
                    _nEndColumnOfNumber = oColumns.Count;                    
                }

                for (int nRow = _nStartRowOfNumber; nRow <= _nEndRowOfNumber; nRow++)
                {
                    for (int nColumn = _nStartColumnOfNumber; nColumn <= _nEndColumnOfNumber; nColumn++)
                    {
                        oCell = oTable.Cell(nRow, nColumn);
                        oExitState = ScanCell(ref oCell);
                        oCell = null;

                        if (oExitState == ExitState.Exception)
                            break;
                        if (_bStopProcess)
                        {
                            oExitState = ExitState.StopProcess;
                            break;
                        }
                    }
                    // The inner break only leaves the column loop, so the same checks run again
                    // here to leave the row loop too.
                    if (oExitState == ExitState.Exception)
                        break;
                    if (_bStopProcess)
                    {
                        oExitState = ExitState.StopProcess;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Table: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {                
                oCell = null;
                oColumns = null;
                oRows = null;
            }
            return oExitState;
        }

        #endregion ScanTable

        #region private ScanCell

        /// <summary>
        /// Sends the cell's paragraphs through ScanParagraphs, so text in a table cell gets the
        /// same line splitting, hook call and rewriting as body text.
        /// </summary>
        private ExitState ScanCell(ref Word.Cell oCell)
        {
            ExitState oExitState = ExitState.Normal;

            Word.Paragraphs oParagraphs = null;

            try
            {
                oParagraphs = oCell.Range.Paragraphs;
                oExitState = ScanParagraphs(ref oParagraphs);
                oParagraphs = null;
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Cell: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oParagraphs = null;
            }
            return oExitState;
        }

        #endregion ScanCell
    }
}
