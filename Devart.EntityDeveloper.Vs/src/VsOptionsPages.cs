/*
 * Declares three Visual Studio options pages; each loads its content from the same module and
 * differs from the others only by page id and by its own page GUID. Each page's content and
 * validation come from VsDialogPageEx.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Runtime.InteropServices;
using Devart.Shell.Serializing;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("EA1F5BB0-9EC5-486C-80F4-F56D774E3BB0")]
  [FormattingGroup("GeneralOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsGeneralOptionsPage : VsDialogPageEx
  {
  }

  [FormattingGroup("NHibernateOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  [Guid("D8E0220D-48B2-4F3F-B58C-58A5289A4772")]
  public class VsNhibernateOptionsPage : VsDialogPageEx
  {
  }

  [Guid("40CA1791-020A-463C-8C27-D9C52AC78426")]
  [FormattingGroup("OracleOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsOracleOptionsPage : VsDialogPageEx
  {
  }

}
