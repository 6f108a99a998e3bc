/*
 * New is 0, and Modified, Unmodified and Deleted follow as 1, 2 and 3.
 */
namespace Norreren.PELTERIA.DBManager
{
  public enum EntityType
  {
    New = 0,
    Modified,
    Unmodified,
    Deleted
  }
}
