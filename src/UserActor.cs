/// <summary>
/// A player's state for one actor: its gallery and unlock flags.
/// </summary>
public class UserActor
{
	public int id;
	public bool unlock_gallery;
	public bool isunlocked;
}
