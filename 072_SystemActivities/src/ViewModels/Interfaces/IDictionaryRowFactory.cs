/*
 * Supplies a default key-value pair to use as a new dictionary row.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces;

public interface IDictionaryRowFactory<TKey, TValue>
{
    KeyValuePair<TKey, TValue> GetDefaultRow();
}
