// Stand-in for the List & Label 17 reporting component, which no package registry serves.
// It holds only the members that CReportManager calls: Print() writes the bound rows as text
// (one line per row, the row's property values separated by ';') to the export path and file,
// Design() shows no designer and only creates the project file when it is missing and
// FileAlsoNew is set. LicensingInfo is kept as given, never checked or filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace combit.ListLabel17
{
    public enum LlAutoMasterMode
    {
        None
    }

    [Flags]
    public enum LlProject
    {
        List = 1,
        FileAlsoNew = 2
    }

    public enum LlExportOption
    {
        ExportTarget,
        ExportFile,
        ExportPath,
        ExportShowResult,
        ExportQuiet
    }

    public class ListLabel : IDisposable
    {
        private IEnumerable _dataSource;

        public string LicensingInfo { get; set; }
        public string DataMember { get; set; }
        public LlAutoMasterMode AutoMasterMode { get; set; }
        public bool AutoShowSelectFile { get; set; }
        public bool AutoShowPrintOptions { get; set; }
        public string AutoProjectFile { get; set; }
        public LlProject AutoProjectType { get; set; }
        public Dictionary<LlExportOption, string> ExportOptions { get; } = new Dictionary<LlExportOption, string>();

        public void SetDataBinding(object dataSource, string dataMember)
        {
            _dataSource = (IEnumerable)dataSource;
        }

        public void Print()
        {
            string file = Path.Combine(ExportOptions[LlExportOption.ExportPath], ExportOptions[LlExportOption.ExportFile]);
            var lines = _dataSource.Cast<object>()
                .Select(row => string.Join(";", row.GetType().GetProperties().Select(p => p.GetValue(row))));
            File.WriteAllLines(file, lines);
        }

        public void Design()
        {
            if (File.Exists(AutoProjectFile) || !AutoProjectType.HasFlag(LlProject.FileAlsoNew))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(AutoProjectFile));
            File.WriteAllText(AutoProjectFile, DataMember + Environment.NewLine);
        }

        public void Dispose()
        {
        }
    }
}
