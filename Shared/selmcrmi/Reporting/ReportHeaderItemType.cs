/*
 * Tells whether an item of the report tree is a folder or a report.
 */
namespace selmcrmi.FilteringConfig
{
    public enum ReportHeaderItemType
    {
        ihtFolder,
        ihtReport
    }
}
