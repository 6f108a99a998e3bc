namespace Norreren.PELTERIA.DBManager
{
	/// <summary>
	/// Sort order used by the gateway's comparers.
	/// </summary>
	public enum SortDirection
	{
		Ascending,
		DESC
	}
}
