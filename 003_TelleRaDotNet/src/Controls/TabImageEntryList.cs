using System.Collections.Generic;

namespace TelleRa.DotNet.Controls
{
  /// <summary>
  /// The tab images of a FlatTabs control, edited as a collection in the designer.
  /// </summary>
  public class TabImageEntryList : List<TabImageEntry>
  {
  }
}
