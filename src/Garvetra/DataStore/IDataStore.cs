/*
 * Key-value store contract with object values, explicit synchronous and asynchronous saving,
 * loading, per-key removal and full clearing.
 */
namespace Garvetra.DataStore
{
    public interface IDataStore
    {
        // Saving and loading
        void Save();
        void SaveAsync();
        void Load();

        // Storage
        void SetValue(string key, object value);
        void RemoveValue(string key);
        bool HasValue(string key);

        // Fetch values
        object GetValue(string key);

        // Delete all values
        void Clear();

    }
}
