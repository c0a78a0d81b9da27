/// <summary>
/// Whether a dorm, job or company task is idle or running.
/// </summary>
public enum DataStatus
{
	IDLE,
	PROCESSING,
}
