// Stand-in for the types of a persistence cache's export and import jobs: the file formats, the
// CSV settings, the cache's encryption settings and the progress of a job.
using System.Collections;
using System.Collections.Generic;

namespace Alachisoft.NCache.Common.DataPersistence
{
    /// <summary>
    /// The formats an export file can have.
    /// </summary>
    public enum EXIMFormat
    {
        JSON
    }

    public enum Delimeter
    {
        NewLine,
        Comma
    }

    /// <summary>
    /// How a CSV file is split into rows and columns.
    /// </summary>
    public class CSVConfig
    {
        public Delimeter RowDelimeter { get; set; }

        public Delimeter ColumnDelimeter { get; set; }

        public string TextQualifier { get; set; }
    }

    /// <summary>
    /// A cache's encryption settings, for reading its data.
    /// </summary>
    public class EncryptionConfiguration
    {
        public EncryptionConfiguration(string cacheName, IDictionary properties)
        {
            CacheName = cacheName;
            Properties = properties;
        }

        public string CacheName { get; }

        public IDictionary Properties { get; }
    }

    /// <summary>
    /// The progress of an export or import job; for a listing of types, the types found.
    /// </summary>
    public class ProgressBarResult
    {
        public int Percentage { get; set; }

        public List<string> AllUserDataTypes { get; set; }
    }
}
