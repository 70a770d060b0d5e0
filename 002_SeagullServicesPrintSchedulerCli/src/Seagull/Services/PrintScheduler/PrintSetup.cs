using System.Linq;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Holds information about a <see cref="Document"/> that is necessary for printing. 
    /// </summary>
    public class PrintSetup
    {
        /// <summary>
        /// A backing field, so the copy constructor can set the value without going through the
        /// setter.
        /// </summary>
        private bool _reloadTextDatabaseFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintSetup"/> class.
        /// </summary>
        public PrintSetup()
        { }

        /// <summary>
        /// Clones the specified other <see cref="PrintSetup"/> object.
        /// </summary>
        /// <param name="source">The other <see cref="PrintSetup"/> object from which to copy the values.</param>
        public PrintSetup(PrintSetup source)
        {
            // A field-by-field copy. The string values are shared references.
            Printer = source.Printer;
            SerialNumbers = source.SerialNumbers;
            CopiesPerSerialNumber = source.CopiesPerSerialNumber;
            RecordRange = source.RecordRange;
            StartingPosition = source.StartingPosition;
            // Written to the field so the setter does not mark the copy as changed. The changed
            // flag is copied separately from the source.
            _reloadTextDatabaseFields = source.ReloadTextDatabaseFields;
            ReloadTextDatabasePropertyChanged = source.ReloadTextDatabasePropertyChanged;
        }

        /// <summary>
        /// Gets or sets the printer.
        /// </summary>
        /// <value>A string value indicating the name of the printer .</value>
        public string Printer { get; set; }

        /// <summary>
        /// Gets or sets the serial numbers.
        /// </summary>
        /// <value>An integer value indicating the number of serial numbers to print.</value>
        public int SerialNumbers { get; set; }

        /// <summary>
        /// Gets or sets the copies per serial number.
        /// </summary>
        /// <value>A integer value indicating the number of copies to print for each serial number.</value>
        public int CopiesPerSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to reload text databasefields. Default value is false.
        /// </summary>
        public bool ReloadTextDatabaseFields 
        { 
            get { return _reloadTextDatabaseFields;}
            // Any assignment, even of the current value, marks the property as changed. This tells
            // an explicit false apart from the default false.
            set { _reloadTextDatabaseFields = value;
            ReloadTextDatabasePropertyChanged = true;}
        }

        /// <summary>
        /// Gets a value indicating whether [reload text database property changed].
        /// </summary>
        internal bool ReloadTextDatabasePropertyChanged { get; set; }

        /// <summary>
        /// Gets or sets the record range, or records to print from a data file for each copy. 
        /// </summary>
        /// <value>The record range to print.</value>
        public string RecordRange { get; set; }

        /// <summary>
        /// Gets or sets the starting position count on a test print to determine placement of printed output on label printer
        /// that dispenses die-cut label stock. 
        /// </summary>
        public int StartingPosition { get; set; }
    }
}
