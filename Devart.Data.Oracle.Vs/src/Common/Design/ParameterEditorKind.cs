/*
 * Three parameter editor kinds, numbered 0 to 2, with Default2 as zero.
 */
namespace Devart.Common.Design
{
  internal enum ParameterEditorKind
  {
    Default2 = 0,
    Text = 1,
    Grid = 2,
  }
}
