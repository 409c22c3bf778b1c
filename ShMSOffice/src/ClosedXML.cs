using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace ShMSOffice
{
	/// <summary>
	/// A workbook built with the ClosedXML package; each call works on the active worksheet, the
	/// first until setActiveSheet. Rows, columns and sheets count from 1. Text that reads as a
	/// number is stored as a number, as Excel takes it, unless the cell's format is Text.
	/// </summary>
	public class ClosedXML
	{
		public enum BorderSide
		{
			All
		}

		private readonly XLWorkbook mWorkbook;
		private IXLWorksheet mSheet;

		public ClosedXML(string pSheetName)
		{
			mWorkbook = new XLWorkbook();
			mSheet = mWorkbook.Worksheets.Add(sheetName(pSheetName));
		}

		/// <summary>
		/// The name as Excel allows it: at most 31 characters, none of : \ / ? * [ ].
		/// </summary>
		private static string sheetName(string pName)
		{
			string lName = Regex.Replace(pName, @"[:\\/?*\[\]]", "-");
			return lName.Length > 31 ? lName.Substring(0, 31) : lName;
		}

		private static XLColor color(Color pColor)
		{
			return XLColor.FromArgb(pColor.ToArgb());
		}

		private static XLAlignmentHorizontalValues alignment(HorizontalAlignment pAlignment)
		{
			return pAlignment == HorizontalAlignment.Right ? XLAlignmentHorizontalValues.Right
				: pAlignment == HorizontalAlignment.Center ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.Left;
		}

		/// <summary>
		/// Excel's format code for pFormat: "@" for Text.
		/// </summary>
		private static string format(string pFormat)
		{
			return pFormat == "Text" ? "@" : pFormat;
		}

		public void addSheet(string pSheetName)
		{
			mWorkbook.Worksheets.Add(sheetName(pSheetName));
		}

		public void setActiveSheet(int pSheet)
		{
			mSheet = mWorkbook.Worksheet(pSheet);
		}

		public void setActiveSheetName(string pSheetName)
		{
			mSheet.Name = sheetName(pSheetName);
		}

		/// <summary>
		/// Excel's number format for amounts: the current culture's currency symbol, thousands
		/// separators and two decimals.
		/// </summary>
		public string getCurrencyFormat()
		{
			return "\"" + CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol.Replace("\"", "") + "\" #,##0.00";
		}

		public void setColFontSize(int pCol, int pSize)
		{
			mSheet.Column(pCol).Style.Font.FontSize = pSize;
		}

		public void setColWidth(int pCol, double pWidth)
		{
			mSheet.Column(pCol).Width = pWidth;
		}

		public void setColFormat(int pCol, string pFormat)
		{
			mSheet.Column(pCol).Style.NumberFormat.Format = format(pFormat);
		}

		public void setColAlignment(int pCol, HorizontalAlignment pAlignment)
		{
			mSheet.Column(pCol).Style.Alignment.Horizontal = alignment(pAlignment);
		}

		public void setRowFontBold(int pRow)
		{
			mSheet.Row(pRow).Style.Font.Bold = true;
		}

		public void setRowFontSize(int pRow, int pSize)
		{
			mSheet.Row(pRow).Style.Font.FontSize = pSize;
		}

		public void setRowHeight(int pRow, double pHeight)
		{
			mSheet.Row(pRow).Height = pHeight;
		}

		public void setRowAlignment(int pRow, HorizontalAlignment pAlignment)
		{
			mSheet.Row(pRow).Style.Alignment.Horizontal = alignment(pAlignment);
		}

		public void setCellValue(int pRow, int pCol, string pValue)
		{
			IXLCell lCell = mSheet.Cell(pRow, pCol);
			decimal lNumber;
			if (lCell.Style.NumberFormat.Format != "@" && decimal.TryParse(pValue, NumberStyles.Number, CultureInfo.CurrentCulture, out lNumber))
				lCell.SetValue(lNumber);
			else
				lCell.SetValue(pValue);
		}

		public void setCellValue(int pRow, int pCol, int pValue)
		{
			mSheet.Cell(pRow, pCol).SetValue(pValue);
		}

		public void setCellValue(int pRow, int pCol, DateTime pValue)
		{
			mSheet.Cell(pRow, pCol).SetValue(pValue);
		}

		public void setCellValue(int pRow, int pCol, decimal pValue)
		{
			mSheet.Cell(pRow, pCol).SetValue(pValue);
		}
	
		public void setCellFormat(int pRow, int pCol, string pFormat)
		{
			mSheet.Cell(pRow, pCol).Style.NumberFormat.Format = format(pFormat);
		}

		public void setCellAlignment(int pRow, int pCol, HorizontalAlignment pAlignment)
		{
			mSheet.Cell(pRow, pCol).Style.Alignment.Horizontal = alignment(pAlignment);
		}

		public void setCellFontBold(int pRow, int pCol)
		{
			mSheet.Cell(pRow, pCol).Style.Font.Bold = true;
		}

		public void setCellWrapText(int pRow, int pCol)
		{
			mSheet.Cell(pRow, pCol).Style.Alignment.WrapText = true;
		}

		/// <summary>
		/// The cell's A1 name, such as B7.
		/// </summary>
		public string getCellName(int pRow, int pCol)
		{
			return mSheet.Cell(pRow, pCol).Address.ToString();
		}

		public void setCellFormula1(int pRow, int pCol, string pFormula)
		{
			mSheet.Cell(pRow, pCol).FormulaA1 = pFormula;
		}

		/// <summary>
		/// Puts in the cell the sum of the range from (pFromRow, pFromCol) to (pToRow, pToCol); the
		/// cell keeps its column's format, whatever pOption says.
		/// </summary>
		public void setCellSumFormula(int pRow, int pCol, int pFromRow, int pFromCol, int pToRow, int pToCol, int pOption = 0)
		{
			mSheet.Cell(pRow, pCol).FormulaA1 = "SUM(" + getCellName(pFromRow, pFromCol) + ":" + getCellName(pToRow, pToCol) + ")";
		}

		public void setRangeRowColor(int pRow, int pFromCol, int pToCol, Color pColor)
		{
			mSheet.Range(pRow, pFromCol, pRow, pToCol).Style.Fill.BackgroundColor = color(pColor);
		}

		public void setRangeColColor(int pCol, int pFromRow, int pToRow, Color pColor)
		{
			mSheet.Range(pFromRow, pCol, pToRow, pCol).Style.Fill.BackgroundColor = color(pColor);
		}

		/// <summary>
		/// Thin borders in pColor round every cell of the range.
		/// </summary>
		public void setBordersThin(int pFromRow, int pFromCol, int pToRow, int pToCol, Color pColor, BorderSide pSide)
		{
			IXLBorder lBorder = mSheet.Range(pFromRow, pFromCol, pToRow, pToCol).Style.Border;
			lBorder.SetOutsideBorder(XLBorderStyleValues.Thin).Border.SetInsideBorder(XLBorderStyleValues.Thin)
				.Border.SetOutsideBorderColor(color(pColor)).Border.SetInsideBorderColor(color(pColor));
		}

		/// <summary>
		/// A medium border in pColor round the range.
		/// </summary>
		public void setBorderOutside(int pFromRow, int pFromCol, int pToRow, int pToCol, Color pColor)
		{
			mSheet.Range(pFromRow, pFromCol, pToRow, pToCol).Style.Border.SetOutsideBorder(XLBorderStyleValues.Medium).Border.SetOutsideBorderColor(color(pColor));
		}

		/// <summary>
		/// Shows the workbook: there is no Excel here, so it is saved as the sheet's name .xlsx in the
		/// folder that the SHMSOFFICE_FOLDER setting names (the temporary folder without it), and the
		/// path is written to the console. Returns the path.
		/// </summary>
		public string showExcel()
		{
			string lFolder = Environment.GetEnvironmentVariable("SHMSOFFICE_FOLDER");
			string lPath = Path.Combine(string.IsNullOrEmpty(lFolder) ? Path.GetTempPath() : lFolder, mSheet.Name + ".xlsx");
			mWorkbook.SaveAs(lPath);
			Console.WriteLine("Workbook saved to " + lPath);
			return lPath;
		}
	}
}
