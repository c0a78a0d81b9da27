/// <summary>
/// Shares the player holds in one stock, with its price history.
/// </summary>
public class UserStock
{
	public int id;
	public float last_price;
	public float today_price;
	public float target_price;
	public float buy_price;
	public int number;
	public long increase_timer;     // 上涨截止时间(秒)
}
