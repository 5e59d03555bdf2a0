/*
 * Declares an attribute that can be applied several times to an assembly or module; it takes a
 * Type argument but does not keep it.
 */
using System;
using Borland.Delphi;
namespace Borland.Delphi
{
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module, AllowMultiple = true), TUnitName("Borland.Delphi.System")]
  public class RuntimeRequiredAttribute : Attribute
  {
    public RuntimeRequiredAttribute(Type AType)
    {
    }
    // constructor intentionally left blank
  }
}
