/*
 * Menu command ids for the Oracle objects and package wizards, sixteen apart.
 */
namespace Devart.Data.Oracle.Addin
{
  internal static class OracleCommandIds
  {
    public const uint ObjectsWizardCommand = 40976u;
    public const uint PackageWizardCommand = 40992u;
  }
}
