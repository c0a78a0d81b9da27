public class UserJobData
{
	// Jobs that can run at once before tricks 1 to 3 add more.
	public const int PROCESSING_NUMBER = 3;

	public int id;
	public int level;
	public bool unlocked;
	public DataStatus status;
	public long timestamp;
}
