/*
 * Pairs a column header with a delegate that reads that column's cell value from a row item of
 * type T.
 */
using System;

namespace Chartplanner.Helper.Utils.Excel
{
  internal class ExcelColumn<T>
  {
    private readonly Func<T, object> _valueSelector;

    public ExcelColumn(string header, Func<T, object> valueSelector)
    {
      Header = header;
      _valueSelector = valueSelector;
    }

    public string Header { get; }

    public object GetValue(T item)
    {
      return _valueSelector(item);
    }
  }
}
