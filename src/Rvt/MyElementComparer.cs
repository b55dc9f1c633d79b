/*
 * Treats two Revit elements as equal when their Ids match, and hashes by Id so that sets and
 * dictionaries agree.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Rvt
{
  public class MyElementComparer : IEqualityComparer<Element>
  {
    public bool Equals(Element left, Element right)
    {
      return left.Id.Equals(right.Id);
    }

    public int GetHashCode(Element type)
    {
      return type.Id.GetHashCode();
    }
  }
}
