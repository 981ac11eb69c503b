/*
 * Holds two package GUIDs, one as a constant string and one as a ready-made Guid value.
 */
using System;

namespace Devart.Data.Oracle.Vs
{
  internal static class PackageIdentifiers
  {
    public const string PackageGuidText = "7A24CFC5-F408-4574-8B07-078DFE413305";
    
    public static readonly Guid PackageGuid = new Guid("96F2727F-B6AC-24EA-1D4D-FEAA14DE530B");
  }
}
