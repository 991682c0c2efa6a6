/*
 * Walks an Excel workbook down to cells, sends each line of each text cell to FireEvent_SubString
 * and writes the returned text back. ScanWorkbook picks the sheets, the selection or the active
 * sheet from the range set in Init. ScanSheets and ScanSheet lead to ScanRange, which visits cells
 * row by row, and ScanCell rewrites one cell. Each level catches its own exception, stores a
 * prefixed message in _strErrorMessage and returns ExitState.Exception, which stops every parent
 * loop. The StopProcess flag is checked after each cell and sheet.
 */
using System;

using Microsoft.Office.Interop;
using System.Reflection;

namespace Zenrerix.Component.MsOffice2007.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public class Xlsx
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

        private Excel.Workbook _oWorkbook = null;

        //Range
        private int _nRangeType = 1;   //1-Entire 2-Selection 3-Current sheet 4-Sheet
        /// <summary>
        /// These are 1-based sheet positions for ScanSheets, and chart sheets count among them.
        /// Range type 1 overwrites them with 1 and the sheet count, and they keep those values
        /// until Init runs again.
        /// </summary>
        private int _nStartPage = 0;   //StartSheet
        private int _nEndPage = 0;     //EndSheet

        /// <summary>
        /// When true, a rewritten cell holds its source lines, then a line feed, then the new
        /// lines.
        /// </summary>
        private bool _bOutSrcAndTgt;
        private String _strErrorMessage = "";

        /// <summary>
        /// Checked after each cell and sheet. The class never clears it, so it stays set until the
        /// caller sets it false.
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
            // replacement, or an empty string or null to keep it. This base version returns the
            // input, so each text cell is rewritten with trimmed lines.
            return strSrcText;
        }

        #endregion event

        #region public ScanWorkbook

        /// <summary>
        /// Chooses the target from _nRangeType: 1 is every sheet, 2 the application's selection,
        /// and 3 the active sheet. Any other value means the sheets from _nStartPage to _nEndPage.
        /// </summary>
        public ExitState ScanWorkbook(ref Excel.Workbook oWorkbook)
        {
            _oWorkbook = oWorkbook;
            ExitState oExitState = ExitState.Normal;

            //Excel Sub-Objects
            Excel.Sheets oSheets = null;
            Excel.Worksheet oWorksheet = null;
            Excel.Range oRange = null;

            try
            {
                if (_nRangeType == 1) //Entire Workbook
                {
                    oSheets = _oWorkbook.Sheets;
                    _nStartPage = 1;
                    _nEndPage = oSheets.Count;
                    oExitState = ScanSheets(ref oSheets);
                }
                else if (_nRangeType == 2) //Selection
                {
                    // The cast gives null when the selection is not cells, such as a selected
                    // shape or chart, and then nothing is scanned.
                    oRange = _oWorkbook.Application.Selection as Excel.Range;
                    if (oRange != null)
                        oExitState = ScanRange(ref oRange);
                }
                else if (_nRangeType == 3) //Current sheet
                {
                    // A chart sheet as the active sheet fails the cast and is skipped.
                    oWorksheet = _oWorkbook.Application.ActiveSheet as Excel.Worksheet;
                    if (oWorksheet != null)
                        oExitState = ScanSheet(ref oWorksheet);
                }
                else //Sheet
                {
                    oSheets = _oWorkbook.Sheets;
                    oExitState = ScanSheets(ref oSheets);
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Workbook: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oSheets = null;
                oWorksheet = null;
                oRange = null;
            }
            return oExitState;
        }

        #endregion ScanWorkbook

        #region private ScanSheets

        private ExitState ScanSheets(ref Excel.Sheets oSheets)
        {
            ExitState oExitState = ExitState.Normal;

            Excel.Worksheet oWorksheet = null;

            try
            {
                // Clamps to 1..Count; for example, 0..50 on a 3-sheet workbook becomes 1..3. A
                // start past the end leaves the loop empty.
                if (_nStartPage < 1)
                    _nStartPage = 1;
                if (_nEndPage > oSheets.Count)
                    _nEndPage = oSheets.Count;

                for (int i = _nStartPage; i <= _nEndPage; i++)
                {
                    oWorksheet = oSheets[i] as Excel.Worksheet; //Not a chart sheet
                    // A skipped chart sheet leaves oExitState as the previous sheet set it.
                    if (oWorksheet != null)
                        oExitState = ScanSheet(ref oWorksheet);
                    oWorksheet = null;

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
                _strErrorMessage = "Sheets: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oWorksheet = null;
            }
            return oExitState;
        }

        #endregion ScanSheets

        #region private ScanSheet

        private ExitState ScanSheet(ref Excel.Worksheet oWorksheet)
        {
            ExitState oExitState = ExitState.Normal;

            Excel.Range oRange = null;

            try
            {
                // ScanRange intersects this range with the used range again, which leaves it
                // unchanged.
                oRange = oWorksheet.UsedRange;
                oExitState = ScanRange(ref oRange);
                oRange = null;
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Sheet: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oRange = null;
            }
            return oExitState;
        }

        #endregion ScanSheet

        #region private ScanRange

        /// <summary>
        /// Scans the cells where oRange overlaps its sheet's used range, column by column within
        /// each row, calling ScanCell for each.
        /// </summary>
        private ExitState ScanRange(ref Excel.Range oRange)
        {
            ExitState oExitState = ExitState.Normal;

            Excel.Worksheet oWorksheet = null;
            Excel.Range oUsedRange = null;
            Excel.Range oCell = null;

            int nStartRow, nStartColumn, nEndRow, nEndColumn;

            try
            {
                //Cells out of the used range are empty: a whole row or column selected stays small
                oWorksheet = oRange.Worksheet;
                oUsedRange = oWorksheet.UsedRange;
                // Example: a whole selected column B on a sheet whose used range is A1:D20 gives
                // rows 1..20 and columns 2..2, so only 20 cells are visited. With no overlap, the
                // start passes the end and no cell is visited.
                nStartRow = Math.Max(oRange.Row, oUsedRange.Row);
                nStartColumn = Math.Max(oRange.Column, oUsedRange.Column);
                nEndRow = Math.Min(oRange.Row + oRange.Rows.Count - 1, oUsedRange.Row + oUsedRange.Rows.Count - 1);
                nEndColumn = Math.Min(oRange.Column + oRange.Columns.Count - 1, oUsedRange.Column + oUsedRange.Columns.Count - 1);

                for (int nRow = nStartRow; nRow <= nEndRow; nRow++)
                {
                    for (int nColumn = nStartColumn; nColumn <= nEndColumn; nColumn++)
                    {
                        // Cells takes row and column numbers from 1 on the worksheet, not relative
                        // to oRange.
                        oCell = (Excel.Range)oWorksheet.Cells[nRow, nColumn];
                        oExitState = ScanCell(ref oCell);
                        oCell = null;

                        // This break leaves only the column loop; the same checks after it end the
                        // row loop.
                        if (oExitState == ExitState.Exception)
                            break;
                        if (_bStopProcess)
                        {
                            oExitState = ExitState.StopProcess;
                            break;
                        }
                    }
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
                _strErrorMessage = "Range: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            finally
            {
                oCell = null;
                oUsedRange = null;
                oWorksheet = null;
            }
            return oExitState;
        }

        #endregion ScanRange

        #region private ScanCell

        /// <summary>
        /// Rewrites one text cell by splitting it on line feeds and sending each trimmed line to
        /// FireEvent_SubString. Example: "Apple\nPear", with "X" returned for Apple and an empty
        /// string for Pear, becomes "X\nPear". With source and target output it becomes
        /// "Apple\nPear\nX\nPear".
        /// </summary>
        private ExitState ScanCell(ref Excel.Range oCell)
        {
            ExitState oExitState = ExitState.Normal;

            object oValue = null;

            string strText = "";
            string strOutputText = "";
            string[] strText_Units = null;
            string strText_Unit_Output = "";
            bool bReplaced = false;

            try
            {
                //Formulas, numbers and empty cells stay
                if (oCell.HasFormula is bool && (bool)oCell.HasFormula)
                    return oExitState;

                // Value2 is null for empty cells and a non-string for numbers, dates and other
                // values, so only text goes on.
                oValue = oCell.Value2;
                if (!(oValue is string))
                    return oExitState;

                // Trimming the value and each line means a rewritten cell loses outer spaces.
                strText = ((string)oValue).Trim();
                if (String.IsNullOrEmpty(strText))
                    return oExitState;

                // \n 셀 안의 개행기호로 배열을 만들어서 처리
                strText_Units = strText.Split('\n');

                for (int i = 0; i < strText_Units.GetLength(0); i++)
                {
                    strText_Units[i] = strText_Units[i].Trim();
                    strText_Unit_Output = "";
                    if (!String.IsNullOrEmpty(strText_Units[i]))
                        strText_Unit_Output = FireEvent_SubString(strText_Units[i]);

                    // An empty or null result keeps the source line; any non-empty result marks
                    // the cell for writing.
                    if (!String.IsNullOrEmpty(strText_Unit_Output))
                        bReplaced = true;
                    else
                        strText_Unit_Output = strText_Units[i];

                    if (i > 0)
                        strOutputText += "\n";
                    strOutputText += strText_Unit_Output;
                }

                if (bReplaced)
                {
                    // Source and target share one cell joined by a line feed, where Pptx uses a
                    // paragraph break instead.
                    if (_bOutSrcAndTgt)
                        strOutputText = String.Join("\n", strText_Units) + "\n" + strOutputText;

                    oCell.Value2 = strOutputText;
                }
            }
            catch (Exception ex)
            {
                _strErrorMessage = "Cell: " + ex.Message;
                oExitState = ExitState.Exception;
            }
            return oExitState;
        }

        #endregion ScanCell
    }
}
