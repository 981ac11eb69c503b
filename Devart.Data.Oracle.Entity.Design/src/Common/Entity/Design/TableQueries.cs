namespace Devart.Common.Entity.Design
{
  using System.Collections.Generic;

  /// <summary>
  /// The tables a model is read for, gathered before the column, foreign-key and index queries are
  /// made.
  /// </summary>
  internal class TableQueries
  {
    private readonly List<KeyValuePair<string, string>> tables = new List<KeyValuePair<string, string>>();

    public void AddTable(string schema, string name)
    {
      tables.Add(new KeyValuePair<string, string>(schema, name));
    }

    public IList<KeyValuePair<string, string>> Tables
    {
      get { return tables; }
    }
  }
}
