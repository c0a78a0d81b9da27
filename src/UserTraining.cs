/// <summary>
/// The level the player has reached in one training, by id.
/// </summary>
public class UserTraining
{
	public int id;
	public int level;
}
