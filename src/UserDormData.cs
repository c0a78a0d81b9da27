/// <summary>
/// A player's dorm: its level and whether an upgrade task runs.
/// </summary>
public class UserDormData
{
	public int id;
	public int level;
	public DataStatus status;
	public long timestamp;
}
