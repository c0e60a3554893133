/*
 * Stand-in for the Excel primary interop assembly (Microsoft.Office.Interop.Excel), which no
 * registry serves and which needs Excel itself. ExcelManager.SaveAsPDF uses only the members
 * below. As on a machine without Excel, creating ApplicationClass throws COMException, so
 * SaveAsPDF returns false and the xlsx stays as it is.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }

    public enum XlFixedFormatQuality { xlQualityStandard = 0 }

    public interface Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename);
    }

    public interface Sheets
    {
        void Select(object Replace);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, XlFixedFormatQuality Quality, object IncludeDocProperties, object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr);
        void Close(object SaveChanges);
    }

    public class ApplicationClass : Application
    {
        // REGDB_E_CLASSNOTREG: Excel がインストールされていない環境と同じ
        public ApplicationClass() { throw new COMException("Excel is not installed.", unchecked((int)0x80040154)); }

        public bool Visible { get; set; }
        public Workbooks Workbooks => null;
        public void Quit() { }
    }
}
