/*
 * UpdateValue writes the key into this dictionary, adding or overwriting it. It then returns a new
 * dictionary holding every pair and the same PropertyChanged subscribers, built with the default
 * key comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Chartplanner.Helper.Net
{
  [Serializable]
  public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public ObservableDictionary<TKey, TValue> UpdateValue(TKey key, TValue value)
    {
      this[key] = value;

      var clone = new ObservableDictionary<TKey, TValue>();
      foreach (KeyValuePair<TKey, TValue> pair in this)
        clone.Add(pair.Key, pair.Value);
      clone.PropertyChanged = PropertyChanged;

      return clone;
    }
  }
}
