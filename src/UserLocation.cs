/// <summary>
/// Warning count at one location, raised when handbills are sent.
/// </summary>
public class UserLocation
{
	public int id;
	public int warning;
}
