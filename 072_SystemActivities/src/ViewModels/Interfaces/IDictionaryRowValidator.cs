/*
 * Validator for a key-value row, with the constants "Key" and "Value" to use as member names in
 * its results.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces;

public interface IDictionaryRowValidator<TKey, TValue> : IValidator<KeyValuePair<TKey, TValue>>
{
    const string KeyMemberName = nameof(KeyValuePair<TKey, TValue>.Key);
    const string ValueMemberName = nameof(KeyValuePair<TKey, TValue>.Value);
}
