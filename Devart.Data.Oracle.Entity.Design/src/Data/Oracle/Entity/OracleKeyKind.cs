/*
 * Key constraint kinds, numbered 0 to 3 in declaration order, so None is the default value.
 */
namespace Devart.Data.Oracle.Entity
{
  internal enum OracleKeyKind
  {
    None, // 0
    Primary, // 1
    Unique, // 2
    Foreign // 3
  }
}
