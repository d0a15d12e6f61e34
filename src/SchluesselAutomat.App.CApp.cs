namespace Talrorio.Depot.App
{
    /// <summary>
    /// Mögliche Typen für Meldungen, die vom Depot ausgegeben werden
    /// </summary>
    public enum EMsgType
    {
        /// <summary>
        /// Numeric values ordered by severity, Error lowest.
        /// </summary>
        Error = 0,
        Warning = 1,
        Info = 2,
        Debug = 3
    }

    public enum EExportTyp
    {
        CSV = 0,
        PDF,
        XLS
    }

    public delegate void AppEventHandler(object sender, AppEventArgs e);
}
