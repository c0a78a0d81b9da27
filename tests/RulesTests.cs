/*
 * Checks RuntimeData's rules for money, popularity, handbills, levels, dorms, jobs and training.
 * Each test starts from a fresh game with money 1000, popularity 100 and level 1. Each test calls
 * the static entry points and then reads UserData directly. The expected numbers therefore follow
 * from that starting state and the shipped config rows.
 */
using PelreVik;
using Xunit;

public class MoneyAndHandbillTests : GameTest
{
	[Fact]
	public void UpdateMoney_adds_stops_at_zero_and_drops_a_change_made_without_the_snapshot()
	{
		// 1000 + 250 = 1250. A loss larger than the balance stops at 0 rather than going negative.
		RuntimeData.UpdateMoney(250);
		Assert.Equal(1250, User.usermain.money);
		RuntimeData.UpdateMoney(-5000);
		Assert.Equal(0, User.usermain.money);
		// Writing the field directly, not through UpdateMoney, makes the next UpdateMoney drop its
		// change, so 5 stays.
		User.usermain.money = 5;
		RuntimeData.UpdateMoney(10);
		Assert.Equal(5, User.usermain.money);
	}

	[Fact]
	public void Popularity_stops_at_zero_and_punishment_takes_a_tenth()
	{
		// Punishment takes a tenth of 100, leaving 90. A loss of 500 then stops at 0.
		RuntimeData.PunishPopular();
		Assert.Equal(90, User.usermain.popular);
		RuntimeData.UpdatePopular(-500);
		Assert.Equal(0, User.usermain.popular);
	}

	[Fact]
	public void Sending_the_last_handbill_starts_recovery_and_none_is_sent_at_zero()
	{
		// The game starts with 3 handbills. The first two sends leave the recovery stamp at 0. The
		// third, the last one, sets the stamp 300 seconds ahead, and a fourth send at 0 sends
		// nothing.
		RuntimeData.OnSendHandBill();
		RuntimeData.OnSendHandBill();
		Assert.Equal(0, User.userHandbillStamp);
		RuntimeData.OnSendHandBill();
		long now = GenericHelper.Ticks2Secs(System.DateTime.Now.Ticks);
		// The range allows for the clock passing a second boundary between the send and this
		// reading.
		Assert.InRange(User.userHandbillStamp, now + 299, now + 300);
		RuntimeData.OnSendHandBill();
		Assert.Equal(0, User.usermain.handbill);
		// Recovery brings the count back to 3.
		RuntimeData.OnHandbillRecover();
		Assert.Equal(3, User.usermain.handbill);
	}

	[Fact]
	public void A_handbill_adds_dorm_one_popularity_times_bonus_and_warns_the_location()
	{
		// People row 1 raises popularity from 100 to 115 and sets the first location's warning to
		// 2.
		RuntimeData.UpdatePopularFromHandbill(Config.people[1]);
		Assert.Equal(100 + 15, User.usermain.popular);
		Assert.Equal(2, User.userLocation[0].warning);
	}

	[Fact]
	public void Receiving_handbills_gathers_exp_and_a_level_up_unlocks_its_actor()
	{
		// Level 1 gives 100 money and 10 popularity; level 2 gives 200 and 20.
		Assert.Equal((100, 10), (RuntimeData.GetMoneyFromLevel(), RuntimeData.GetPopularFromLevel()));
		// Receiving 1 opens actor 0's gallery without a level-up. Receiving 3 more reaches level
		// 2, which unlocks actor 1 but not actor 2.
		RuntimeData.OnReceiveHandBill(1);
		Assert.True(User.actorList[0].unlock_gallery);
		Assert.Equal(1, User.level);
		RuntimeData.OnReceiveHandBill(3);
		Assert.Equal(2, User.level);
		Assert.True(User.actorList[1].isunlocked);
		Assert.False(User.actorList[2].isunlocked);
		Assert.Equal((200, 20), (RuntimeData.GetMoneyFromLevel(), RuntimeData.GetPopularFromLevel()));
	}
}

public class DormJobTrainingTests : GameTest
{
	[Fact]
	public void A_dorm_task_runs_then_raises_the_level_up_to_the_cap()
	{
		// Dorm row 1 runs a task, then finishes at level 2 and adds 50 popularity (100 to 150).
		RuntimeData.DormTaskStart(2);
		Assert.Equal(DataStatus.PROCESSING, User.dormDataList[1].status);
		RuntimeData.DormTaskFinish(2);
		Assert.Equal((DataStatus.IDLE, 2, 150L), (User.dormDataList[1].status, User.dormDataList[1].level, User.usermain.popular));
		// At level 10, finishing changes neither the level nor popularity.
		User.dormDataList[0].level = 10;
		RuntimeData.DormTaskFinish(1);
		Assert.Equal((10, 150L), (User.dormDataList[0].level, User.usermain.popular));
	}

	[Fact]
	public void Starting_a_job_costs_popularity_or_fails_when_short()
	{
		// Job 1 costs 10 popularity. With only 5 left, job 2 is refused and its status and
		// popularity stay as they were.
		Assert.True(RuntimeData.OnStartJob(1));
		Assert.Equal(90, User.usermain.popular);
		User.usermain.popular = 5;
		DataStatus before = User.jobDataList[1].status;
		Assert.False(RuntimeData.OnStartJob(2));
		Assert.Equal((5L, before), (User.usermain.popular, User.jobDataList[1].status));
	}

	[Fact]
	public void Ending_a_job_pays_by_level_doubled_by_trick_9()
	{
		// Level 1 pays 100 (1000 to 1100) and raises the job to level 2. With trick 9, the level-2
		// pay of 110 is doubled, so money ends at 1320.
		RuntimeData.OnEndJob(1);
		Assert.Equal(1100, User.usermain.money);
		Assert.Equal(2, User.jobDataList[0].level);
		UnlockTrick(9);
		RuntimeData.OnEndJob(1);
		Assert.Equal(1100 + 2 * (long)GenericHelper.GetMulValue(100, 1.1f, 2), User.usermain.money);
	}

	[Fact]
	public void Tricks_1_2_and_3_add_job_slots()
	{
		// Together the three tricks add 8 slots: 3 + 8 = 11.
		UnlockTrick(1);
		UnlockTrick(2);
		UnlockTrick(3);
		Assert.Equal(UserJobData.PROCESSING_NUMBER + 8, RuntimeData.get_total_can_do_jobs());
	}

	[Fact]
	public void Training_charges_and_unlocks_what_the_new_skill_level_allows()
	{
		// At 99 money, training 1 is refused. Back at 1000, it costs 100 and leaves 900.
		RuntimeData.UpdateMoney(-901);
		Assert.False(RuntimeData.DoTraining(1));
		RuntimeData.UpdateMoney(901);
		Assert.True(RuntimeData.DoTraining(1));
		Assert.Equal(900, User.usermain.money);
		// Training 1 and its skill reach level 2. This unlocks trick row 0, job row 1 and one
		// share point, but not company row 1.
		Assert.Equal((2, 2), (User.trainingDataList[0].level, User.skillDataList[0].level));
		Assert.True(User.trickDataList[0].unlocked);
		Assert.True(User.jobDataList[1].unlocked);
		Assert.Equal(1, User.share_point);
		Assert.False(User.userCompany[1].unlocked);
		// With trick 6 unlocked, training 2 and its skill end at level 3, which unlocks trick row
		// 2 and company row 1.
		UnlockTrick(6);
		RuntimeData.DoTraining(2);
		Assert.Equal((3, 3), (User.trainingDataList[1].level, User.skillDataList[1].level));
		Assert.True(User.trickDataList[2].unlocked);
		Assert.True(User.userCompany[1].unlocked);
	}
}
