/*
 * An attribute with no members, so it carries meaning only by being applied.
 */
using System;

namespace Chartplanner.Helper.Net
{
  public class SkipRecursiveValidation : Attribute
  { }
}
