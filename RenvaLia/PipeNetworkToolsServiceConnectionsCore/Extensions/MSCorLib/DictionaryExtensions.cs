using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.MSCorLib
{
    /// <summary>
    /// Dictionary extensions.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Removes the where.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="dict">The dictionary.</param>
        /// <param name="predicate">The predicate.</param>
        public static void RemoveWhere<TKey, TValue>(this Dictionary<TKey,TValue> dict, System.Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            // Keys are copied to a list first, because removing from a Dictionary while
            // enumerating it throws.
            var keysToRemove = dict.Where(predicate).Select(kv => kv.Key).ToList();

            foreach (var key in keysToRemove)
            {
                // The value is disposed before the key, and both are disposed before the entry is
                // removed.
                if (dict.TryGetValue(key, out var value) && value is System.IDisposable disposable1)
                    disposable1?.Dispose();
                if (key is System.IDisposable disposable)
                    disposable?.Dispose();
                dict.Remove(key);
            }
        }

        /// <summary>
        /// Disposes the and clears.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        public static void DisposeAndClear<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            // Only keys and values that implement IDisposable are disposed, and other entries are
            // just dropped by Clear.
            foreach (var keypair in dictionary)
            {
                if (keypair.Key is System.IDisposable keyd) 
                    keyd.Dispose();
                if (keypair.Value is System.IDisposable valued) 
                    valued.Dispose();
            }
            // Clearing waits until after the loop, because changing the dictionary during foreach
            // throws.
            dictionary.Clear();
        }
    }
}
