/*
 * Walks a PowerPoint presentation down to paragraph text, sends each line of each paragraph to
 * FireEvent_SubString and writes the returned text back. ScanPresentation picks the slides or
 * shapes named by the range set in Init. ScanSlides, ScanSlide, ScanShapeRange and ScanShape each
 * loop over their children and call the next level down to ScanParagraph. Each level catches its
 * own exception, stores a prefixed message in _strErrorMessage and returns ExitState.Exception,
 * and every parent loop stops on that result. The StopProcess flag is checked after each child, so
 * a caller can end a scan between items.
 */
using System;

using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using System.Reflection;

namespace Zenrerix.Component.MsOffice2007.PowerPoint
{
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    public class Pptx
    {
        /// <summary>
        /// Result of each scan level, passed upward; parent loops break on Exception or when the
        /// stop flag is set.
        /// </summary>
        public enum ExitState
        {
            Normal,
            Exception,
            StopProcess
        };

        private PowerPoint.Presentation _oPresentation = null;

        //Range
        private int _nRangeType = 1;   //1-Entire 2-Selection 3-Current slide 4-Slide
        /// <summary>
        /// These are 1-based slide bounds for ScanSlides. Range type 1 overwrites them with 1 and
        /// the slide count, and they keep those values until Init runs again.
        /// </summary>
        private int _nStartPage = 0;   //StartSlide
        private int _nEndPage = 0;     //EndSlide

        /// <summary>
        /// When true, a rewritten paragraph keeps its source lines as a paragraph of their own
        /// before the new lines.
        /// </summary>
        private bool _bOutSrcAndTgt;
        private String _strErrorMessage = "";

        /// <summary>
        /// Read after every slide, shape and paragraph. Nothing in the class clears it, so it stays
        /// set until the caller sets it false.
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
            // Setting true makes a running scan return ExitState.StopProcess after the item it is
            // on.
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
            // Subclasses override this hook. It gets one trimmed, non-empty line and returns its
            // replacement, or an empty string or null to keep the line. This base version returns
            // the input, so each non-empty line counts as replaced and its paragraph is rewritten
            // with trimmed lines.
            return strSrcText;
        }

        #endregion event

        #region public ScanPresentation

        /// <summary>
        /// Chooses the target from _nRangeType: 1 is the whole deck, 2 the shapes of the active
        /// window's selection, and 3 the slide in the active view. Any other value means the slides
        /// from _nStartPage to _nEndPage.
        /// </summary>
        public ExitState ScanPresentation(ref PowerPoint.Presentation oPresentation)
        {
            _oPresentation = oPresentation;
            ExitState oExitState = ExitState.Normal;

            //PowerPoint Sub-Objects
            PowerPoint.Slides oSlides = null;
            PowerPoint.Slide oSlide = null;
            PowerPoint.Selection oSelection = null;
            PowerPoint.ShapeRange oShapeRange = null;

            try
            {
                if (_nRangeType == 1) //Entire Presentation
                {
                    oSlides = _oPresentation.Slides;
                    _nStartPage = 1;
                    _nEndPage = oSlides.Count;
                    oExitState = ScanSlides(ref oSlides);
                }
                else if (_nRangeType == 2) //Selection
                {
                    oSelection = _oPresentation.Application.ActiveWindow.Selection;
                    // Other selection kinds, such as selected slides or no selection, scan nothing
                    // and return Normal.
                    if (oSelection.Type == PowerPoint.PpSelectionType.ppSelectionShapes
                        || oSelection.Type == PowerPoint.PpSelectionType.ppSelectionText)
                    {
                        oShapeRange = oSelection.ShapeRange;
                        oExitState = ScanShapeRange(ref oShapeRange);
                    }
                }
                else if (_nRangeType == 3) //Current slide
                {
                    // The cast gives null when the view shows no slide, and then nothing is
                    // scanned.
                    oSlide = _oPresentation.Application.ActiveWindow.View.Slide as PowerPoint.Slide;
                    if (oSlide != null)
                        oExitState = ScanSlide(ref oSlide);
                }
                else //Slide
                {
                    // Uses the bounds from Init as they stand; ScanSlides clamps them to the deck.
                    oSlides = _oPresentation.Slides;
                    oExitState = ScanSlides(ref oSlides);
                }
            }
            catch (Exception ex)
            {
                // Only failures at this level land here. A lower level returns Exception without
                // throwing, so its own message is kept.
                _strErrorMessage = "Presentation: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oSlides = null;
                oSlide = null;
                oSelection = null;
                oShapeRange = null;
            }
            return oExitState;
        }

        #endregion ScanPresentation

        #region private ScanSlides

        private ExitState ScanSlides(ref PowerPoint.Slides oSlides)
        {
            ExitState oExitState = ExitState.Normal;

            PowerPoint.Slide oSlide = null;

            try
            {
                // Clamps to 1..Count; for example, bounds 0..99 on a 10-slide deck become 1..10. A
                // start past the end leaves the loop empty, and the method returns Normal.
                if (_nStartPage < 1)
                    _nStartPage = 1;
                if (_nEndPage > oSlides.Count)
                    _nEndPage = oSlides.Count;

                for (int i = _nStartPage; i <= _nEndPage; i++)
                {
                    oSlide = oSlides[i];
                    oExitState = ScanSlide(ref oSlide);
                    oSlide = null;

                    // Only Exception ends the loop; any other state is overwritten by the next
                    // slide's result.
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
                _strErrorMessage = "Slides: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oSlide = null;
            }
            return oExitState;
        }

        #endregion ScanSlides

        #region private ScanSlide

        private ExitState ScanSlide(ref PowerPoint.Slide oSlide)
        {
            ExitState oExitState = ExitState.Normal;

            PowerPoint.Shapes oShapes = null;
            PowerPoint.Shape oShape = null;

            try
            {
                oShapes = oSlide.Shapes;
                // Shapes are indexed from 1, the same as slides and paragraphs.
                for (int i = 1; i <= oShapes.Count; i++)
                {
                    oShape = oShapes[i];
                    oExitState = ScanShape(ref oShape);
                    oShape = null;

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
                _strErrorMessage = "Slide: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oShape = null;
                oShapes = null;
            }
            return oExitState;
        }

        #endregion ScanSlide

        #region private ScanShapeRange

        /// <summary>
        /// Same loop as ScanSlide, but over the shapes of a selection.
        /// </summary>
        private ExitState ScanShapeRange(ref PowerPoint.ShapeRange oShapeRange)
        {
            ExitState oExitState = ExitState.Normal;

            PowerPoint.Shape oShape = null;

            try
            {
                for (int i = 1; i <= oShapeRange.Count; i++)
                {
                    oShape = oShapeRange[i];
                    oExitState = ScanShape(ref oShape);
                    oShape = null;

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
                _strErrorMessage = "ShapeRange: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oShape = null;
            }
            return oExitState;
        }

        #endregion ScanShapeRange

        #region private ScanShape

        private ExitState ScanShape(ref PowerPoint.Shape oShape)
        {
            ExitState oExitState = ExitState.Normal;

            PowerPoint.TextRange oParagraph = null;

            int nCount = 0;

            try
            {
                // Shapes without a text frame or without text return Normal untouched.
                if (oShape.HasTextFrame != MsoTriState.msoTrue)
                    return oExitState;
                if (oShape.TextFrame.HasText != MsoTriState.msoTrue)
                    return oExitState;

                // Paragraphs(-1, -1) gives all paragraphs of the frame. The count is read again on
                // each pass because a write can add a paragraph.
                for (int i = 1; i <= oShape.TextFrame.TextRange.Paragraphs(-1, -1).Count; i++)
                {
                    nCount = oShape.TextFrame.TextRange.Paragraphs(-1, -1).Count;
                    oParagraph = oShape.TextFrame.TextRange.Paragraphs(i, 1);
                    oExitState = ScanParagraph(ref oParagraph);
                    oParagraph = null;

                    // Skips paragraphs the write inserted. Example: with source and target output,
                    // paragraph 1 of 3 becomes two paragraphs, so the count goes from 3 to 4. Then
                    // i becomes 2, and the next pass reads paragraph 3, which was formerly
                    // paragraph 2.
                    i = i + (oShape.TextFrame.TextRange.Paragraphs(-1, -1).Count - nCount);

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
                _strErrorMessage = "Shape: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oParagraph = null;
            }
            return oExitState;
        }

        #endregion ScanShape

        #region private ScanParagraph

        /// <summary>
        /// Splits one paragraph into lines on the vertical tab, sends each trimmed line to
        /// FireEvent_SubString and writes the rebuilt text back when any line got a result.
        /// Example: "Hello\vWorld\r", with "Hi" returned for Hello and an empty string for World,
        /// becomes "Hi\vWorld\r".
        /// </summary>
        private ExitState ScanParagraph(ref PowerPoint.TextRange oParagraph)
        {
            ExitState oExitState = ExitState.Normal;

            string strText = "";
            string strOutputText = "";
            string strParagraphMark = "";
            string[] strText_Units = null;
            string strText_Unit_Output = "";
            bool bReplaced = false;

            try
            {
                if (String.IsNullOrEmpty(oParagraph.Text))
                    return oExitState;

                strText = oParagraph.Text;
                // The trailing carriage return ends the paragraph. It is cut off here and appended
                // again on write, so the paragraph boundary is kept.
                if (strText.EndsWith("\r"))
                {
                    strParagraphMark = "\r"; //Keep the paragraph mark (Store Pointer)
                    strText = strText.Substring(0, strText.Length - 1);
                }

                // Whitespace-only paragraphs stop here. Trimming also means rewritten text loses
                // leading and trailing spaces.
                strText = strText.Trim();
                if (String.IsNullOrEmpty(strText))
                    return oExitState;

                // \v 텍스트 개행기호로 배열을 만들어서 처리
                strText_Units = strText.Split('\v');

                // Lines are trimmed in place, so the source copy used for source and target output
                // is the trimmed text.
                for (int i = 0; i < strText_Units.GetLength(0); i++)
                {
                    strText_Units[i] = strText_Units[i].Trim();
                    strText_Unit_Output = "";
                    if (!String.IsNullOrEmpty(strText_Units[i]))
                        strText_Unit_Output = FireEvent_SubString(strText_Units[i]);

                    // An empty or null result keeps the source line. Any non-empty result marks
                    // the paragraph for writing, even when it equals the source.
                    if (!String.IsNullOrEmpty(strText_Unit_Output))
                        bReplaced = true;
                    else
                        strText_Unit_Output = strText_Units[i];

                    if (i > 0)
                        strOutputText += "\v";
                    strOutputText += strText_Unit_Output;
                }

                if (bReplaced)
                {
                    // The paragraph becomes two, source then target, e.g.
                    // "Hello\vWorld\rHi\vWorld".
                    if (_bOutSrcAndTgt)
                        strOutputText = String.Join("\v", strText_Units) + "\r" + strOutputText;

                    oParagraph.Text = strOutputText + strParagraphMark; //Restore Pointer
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Paragraph: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            return oExitState;
        }

        #endregion ScanParagraph
    }
}
