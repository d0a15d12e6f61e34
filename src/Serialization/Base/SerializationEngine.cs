/*
 * Saves one object of TSerializableType as DataContract XML to a file in a folder under APPDATA
 * and reads it back. The constructor only makes sure the folder exists. A subclass must set
 * FileName before Serialize or Deserialize builds the path from it, and both methods open the file
 * anew on each call.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Talrorio.Depot.App.Serialization.Base
{
    public abstract class SerializationEngine<TSerializableType>
        where TSerializableType : class
    {
        #region Instance fields
        private readonly string _dataFolder;
        private string _fileName;

        /// <summary>
        /// Filename of the file to
        /// serialize current's data
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            protected set { _fileName = value; }
        }

        /// <summary>
        /// Full path of data file
        /// </summary>
        private string DataFile
        {
            // Path.Combine throws while FileName is still null, so every file access depends on
            // the subclass having set it.
            get { return Path.Combine(this._dataFolder, this.FileName); }
        }
        #endregion

        #region Instance constructor
        /// <summary>
        /// Create a new instance and make sure
        /// the data folder exists
        /// </summary>
        public SerializationEngine()
        {
            //Data Folder: %appdata%/Talrorio SchlüsselAutomat
            this._dataFolder = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), @"Talrorio SchlüsselAutomat");
            // CreateDirectory also creates missing parent folders; the Exists check just skips the
            // call when the folder already exists.
            if (!Directory.Exists(this._dataFolder))
            {
                Directory.CreateDirectory(this._dataFolder);
            }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Serialize given list
        /// </summary>
        /// <param name="objectToSerialize">
        /// Protocol entries to serialize
        /// </param>
        public void Serialize(TSerializableType objectToSerialize)
        {
            // A null object writes nothing and leaves the existing file as it is; otherwise
            // FileMode.Create replaces any previous content.
            if (objectToSerialize != null)
            {
                using (Stream stream = new FileStream(DataFile, FileMode.Create, FileAccess.Write))
                {
                    DataContractSerializer Serializer = new DataContractSerializer(typeof(TSerializableType));
                    Serializer.WriteObject(stream, objectToSerialize);
                }
            }
        }

        /// <summary>
        /// Return deserialized protocol
        /// entries
        /// </summary>
        public TSerializableType Deserialize()
        {
            try
            {
                using (Stream stream = new FileStream(DataFile, FileMode.Open, FileAccess.Read))
                {
                    DataContractSerializer Serializer = new DataContractSerializer(typeof(TSerializableType));
                    return (TSerializableType)Serializer.ReadObject(stream);
                }
            }
            catch (FileNotFoundException)
            {
                // A missing file is created empty, and null is returned. On the next call the
                // empty file fails to parse, the second catch swallows that error, and null is
                // returned again, so callers must handle null.
                File.Create(DataFile).Dispose();
            }
            catch (Exception)
            {
            }

            return default(TSerializableType);
        }
        #endregion
    }
}
