/*
 * Enumerates report output formats, with Unknown as the zero default value.
 */
namespace MiveDor.Reports
{
    public enum ReportType {Unknown, XML, ExcelSingleTab, ExcelMultiTab};

}
