/*
 * Wraps a list of strings that starts out empty.
 */
namespace GarviVo
{
  public class StringList
  {
    public System.Collections.Generic.List<string> strings= new System.Collections.Generic.List<string>();
  }
}
