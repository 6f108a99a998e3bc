/*
 * Two visibility values: All is 0 and Public is 1.
 */
namespace Norreren.PELTERIA.DBManager
{
  public enum Visibility
  {
    All = 0,
    Public
  }
}
