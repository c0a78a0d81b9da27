/// <summary>
/// A player's company: level, unlock flag, task status and timestamps.
/// </summary>
public class UserCompany
{
	public int id;
	public int level;
	public bool unlocked;
	public long income_timestamp;
	public DataStatus status;
	public long timestamp;
}
