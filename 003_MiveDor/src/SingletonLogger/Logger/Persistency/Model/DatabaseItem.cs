namespace SingletonLogger.Logger.Persistency.Model
{
    /// <summary>
    /// Base of the model classes stored in a database
    /// </summary>
    public class DatabaseItem
    {
        public DatabaseItem()
        {
        }

        public DatabaseItem(DatabaseItem item)
        {
        }
    }
}
