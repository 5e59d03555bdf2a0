using System;

namespace Borland.Delphi
{
  /// <summary>
  /// Names the Delphi unit that a class was compiled from.
  /// </summary>
  public class TUnitNameAttribute : Attribute
  {
    public TUnitNameAttribute(string AUnitName)
    {
    }
  }

  /// <summary>
  /// Marks a class helper and the type that it extends.
  /// </summary>
  public class TClassHelperAttribute : Attribute
  {
    public TClassHelperAttribute(Type AType)
    {
    }
  }

  /// <summary>
  /// Marks a helper method with the kind flags the compiler gave it.
  /// </summary>
  public class TMethodAttribute : Attribute
  {
    public TMethodAttribute(uint AFlags)
    {
    }
  }

  /// <summary>
  /// Base of the class helpers: FInstance holds the object that an instance helper works on.
  /// </summary>
  public class TClassHelperBase
  {
    protected object FInstance;
  }
}
