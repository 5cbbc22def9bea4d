using System;
using LiteDB;

namespace UiPath.Studio.DataBaseServer
{
    /// <summary>
    /// Abstracts the database
    /// </summary>
    public sealed class LiteDbContext: IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="databaseFileName">Full path to the db file</param>
        /// <param name="connectionType">Defines the type of connection to the db</param>
        /// <param name="readOnly">Open stream as read only</param>
        public LiteDbContext(string databaseFileName, ConnectionType connectionType = ConnectionType.Direct, bool readOnly = false)
        {
            try
            {
                var connectionString = new ConnectionString()
                {
                    Filename = databaseFileName,
                    Connection = connectionType,
                    ReadOnly = readOnly
                };
                DataBase = new LiteDatabase(connectionString);
            }
            catch (Exception e)
            {
                throw new Exception("Cannot find or create LiteDb database.", e);
            }
        }

        static LiteDbContext()
        {
            BsonMapper.Global.EmptyStringToNull = false;
        }

        public LiteDatabase DataBase { get; }

        public void Dispose()
        {
            DataBase?.Dispose();
        }
    }
}
