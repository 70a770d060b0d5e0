using System.Collections.Generic;
using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// A class representing BarTender Document settings.
    /// </summary>
    public class Document
    {
        #region Class Variables
        /// <summary>
        /// The recordset dictionary containing string/string pairs of information for each database to be set.
        /// </summary>
        /// <remarks>
        /// Key: The database name of which to set the recordset.
        /// Value: File path to the database containing the recordset.
        /// </remarks>
        private Dictionary<string, string> _namedDataSources;
        /// <summary>
        /// Both constructors leave every dictionary non-null. The property setters below accept any
        /// value, including null.
        /// </summary>
        private Dictionary<string, string> _queryPromptFields;
        private Dictionary<string, string> _dataEntryFields;
        private Dictionary<string, string> _globalDataFields;
        private PrintSetup _printSetup;
        #endregion Class Variables

        #region Constructors
        public Document()
        {
            _namedDataSources = new Dictionary<string, string>();
            _queryPromptFields = new Dictionary<string, string>();
            _dataEntryFields = new Dictionary<string, string>();
            _globalDataFields = new Dictionary<string, string>();
            _printSetup = new PrintSetup();
        }

        /// <summary>
        /// Deep copy. Each dictionary gets new key/value pairs, and PrintSetup is copied, so later
        /// edits to source do not reach this instance. Source and its four dictionaries must be
        /// non-null; enumerating a null dictionary throws NullReferenceException.
        /// </summary>
        public Document(Document source)
        {
            CloneDictionary(source._namedDataSources, out _namedDataSources);
            CloneDictionary(source._queryPromptFields, out _queryPromptFields);
            CloneDictionary(source._dataEntryFields, out _dataEntryFields);
            CloneDictionary(source._globalDataFields, out _globalDataFields);

            _printSetup = new PrintSetup(source.PrintSetup);
        }
        #endregion Constructors


        #region Class Properties

        #region Datasources
        #region NamedDataSourceFields
        /// <summary>
        /// The recordset dictionary containing string/string pairs of information for each database to be set.
        /// </summary>
        /// <remarks>
        /// Key: The database name of which to set the recordset.
        /// Value: File path to the database containing the recordset.
        /// </remarks>
        public Dictionary<string, string> NamedDataSourceFields
        {
            get
            {
                return _namedDataSources;
            }
            set
            {
                // Stores the caller's dictionary itself. Later changes the caller makes to it are
                // visible here, unlike PrintSetup, whose setter copies.
                _namedDataSources = value;
            }
        }
        #endregion NamedDataSourceFields
        #endregion Datasources

        #region User Values
        #region QueryPromptFields
        /// <summary>
        /// The query prompt dictionary containing string/string pairs of information for each query prompt to be set.
        /// </summary>
        /// <remarks>
        /// Key: The name of the query prompt to be set.
        /// Value: The data to be set in the particular query prompt.
        /// </remarks>
        public Dictionary<string, string> QueryPromptFields
        {
            get
            {
                return _queryPromptFields;
            }
            set
            {
                _queryPromptFields = value;
            }
        }
        #endregion QueryPromptFields
        #endregion User Values

        #region Database Values
        #region DataEntryFields
       

        /// <summary>
        /// The field names and field values of text/data entry controls.
        /// </summary>
        /// <remarks>
        /// Key: Field name of the data entry control in the BarTender format.
        /// Value: The value to be populated in the data entry control.
        /// </remarks>
        public Dictionary<string, string> DataEntryFields
        {
            get
            {
                return _dataEntryFields;
            }
            set
            {
                _dataEntryFields = value;
            }
        }
        #endregion DataEntryFields
        
        
        #region GlobalDataFields
        /// <summary>
        /// The names and values of the global data fields.
        /// </summary>
        /// <remarks>
        /// Key: Name of the global data field.
        /// Value: The value to be populated in the global data field.
        /// </remarks>
        public Dictionary<string, string> GlobalDataFields
        {
            get
            {
                return _globalDataFields;
            }
            set
            {
                _globalDataFields = value;
            }
        }
        #endregion GlobalDataFields
        #endregion Database Values

        #region PrintSetup
        public PrintSetup PrintSetup
        {
            get
            {
                return _printSetup;
            }
            set
            {
                // Null resets to a default PrintSetup. Any other value is copied, so the caller's
                // instance is never held.
                if (value == null)
                {
                    _printSetup = new PrintSetup();
                }
                else
                {
                    _printSetup = new PrintSetup(value);
                }
            }
        }
        #endregion PrintSetup
        #endregion Class Properties

        #region Class Methods
        internal DocumentProperties GetLabelFormatProperties()
        {
            // The four dictionaries are passed by reference, not copied. Changes made to them
            // after this call also appear in the returned properties.
            return new DocumentProperties
            {
                CopiesPerSerialNumber = PrintSetup.CopiesPerSerialNumber,
                Printer = PrintSetup.Printer,
                RecordRange = PrintSetup.RecordRange,
                ReloadTextDatabaseFields = PrintSetup.ReloadTextDatabaseFields,
                ReloadTextDatabaseFieldChanged = PrintSetup.ReloadTextDatabasePropertyChanged,
                SerialNumbers = PrintSetup.SerialNumbers,
                StartingPosition = PrintSetup.StartingPosition,
                GlobalDataFields = GlobalDataFields,
                NamedDataSourceFields = NamedDataSourceFields,
                DataEntryFields = DataEntryFields,
                QueryPromptFields = QueryPromptFields
            };
        }

        /// <summary>
        /// The new dictionary uses the default comparer. Add cannot see a duplicate key here
        /// because the source is itself a dictionary.
        /// </summary>
        private void CloneDictionary(Dictionary<string, string> source, out Dictionary<string, string> destination)
        {
            destination = new Dictionary<string, string>();

            foreach (var item in source)
            {
                destination.Add(item.Key, item.Value);
            }
        }
        #endregion Class Methods
    }
}
