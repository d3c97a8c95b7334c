/*
 * Async CRUD contract for items keyed by a string id; the view models resolve it for Sheet through
 * DependencyService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CurlDistance.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
