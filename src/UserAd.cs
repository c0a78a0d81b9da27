/*
 * Ad state; resetting the timer stores the current time in whole seconds.
 */
using PelreVik;

public class UserAd
{
	public int click_times;
	public long rev_handbill_timestamp;     // 传单奖励计时开始时间(秒)

	public void OnResetRevHandbillTimer()
	{
		rev_handbill_timestamp = GenericHelper.Ticks2Secs( System.DateTime.Now.Ticks );
	}
}
