/*
 * Index options as bit flags; each value is a distinct power of two so options combine, for
 * example Unique | Descending is 3.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;

  [Flags]
  internal enum OracleIndexOptions
  {
    None = 0,
    Unique = 1,
    Descending = 2,
    Clustered = 4,
    Hashed = 8,
    Bitmap = 16,
  }
}
