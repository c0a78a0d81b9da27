/*
 * Exercises RuntimeData's company and stock rules and the FlashImage pulse. The RuntimeData tests
 * run against the shipped rawdata.json, each starting from a fresh game built by GameTest. After
 * each call the test reads the static state directly, so each one also shows which fields that
 * call changes. FlashImage needs no game data, and its Update is driven through SendMessage.
 */
using PelreVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CompanyTests : GameTest
{
	/// <summary>
	/// Rows are looked up by id, not by index; an unknown id gives null.
	/// </summary>
	GameDB.Company Company(int id) => Config.company.Find(c => c.id == id);

	[Fact]
	public void Revenue_adds_each_level_own_value()
	{
		// Each level's value is cut to whole units on its own before the sum, so level 3 gives 100
		// + 120 + 144 = 364.
		long expected = 100 + (long)GenericHelper.GetMulValue(100, 1.2f, 2) + (long)GenericHelper.GetMulValue(100, 1.2f, 3);
		Assert.Equal(expected, RuntimeData.get_company_revenue(Company(1), 3));
	}

	[Fact]
	public void Upgrade_price_treats_level_0_as_1_and_effect_29_halves_it()
	{
		// Company row 1 is still at level 0 and is priced as level 1, at 5000. Once company row 0
		// reaches level 10, effect 29 unlocks and the price halves to 2500.
		Assert.Equal(5000, RuntimeData.get_upgrade_company_price(Company(2), User.userCompany[1]));
		Assert.False(RuntimeData.Is_comany_effect_unlocked(29));
		User.userCompany[0].level = 10;
		Assert.True(RuntimeData.Is_comany_effect_unlocked(29));
		Assert.Equal(2500, RuntimeData.get_upgrade_company_price(Company(2), User.userCompany[1]));
	}

	[Fact]
	public void Upgrading_charges_the_price_then_grants_share_points_below_the_cap()
	{
		// Starting the upgrade charges the whole starting 1000 and marks the task running. Ending
		// it raises the level to 2 and grants one share point.
		Assert.True(RuntimeData.OnStartUpgradeCompany(1));
		Assert.Equal((0L, DataStatus.PROCESSING), (User.usermain.money, User.userCompany[0].status));
		RuntimeData.OnEndUpgradeCompany(1);
		Assert.Equal((2, 1), (User.userCompany[0].level, User.share_point));
		// Level 200 counts as capped: ending again adds neither a level nor a share point.
		User.userCompany[0].level = 200;
		RuntimeData.OnEndUpgradeCompany(1);
		Assert.Equal((200, 1), (User.userCompany[0].level, User.share_point));
	}
}

public class StockTests : GameTest
{
	GameDB.Stock Stock => Config.stock[0];
	UserStock Held => User.userStocks[0];

	[Fact]
	public void Buying_averages_the_price_and_selling_pays()
	{
		// Buys 10 at 10 (1000 to 900), then 10 at 20 (to 700). Buying 1000 at 20 would cost 20000
		// and is refused, so the average buy price is (100 + 200) / 20 = 15.
		RuntimeData.OnBuyStock(Stock, 10);
		Held.today_price = 20;
		RuntimeData.OnBuyStock(Stock, 10);
		RuntimeData.OnBuyStock(Stock, 1000);
		Assert.Equal((700L, 20, 15f), (User.usermain.money, RuntimeData.stock_number(1), Held.buy_price));
		Assert.Equal((20f, 10f), (RuntimeData.stock_price(1), RuntimeData.stock_price(1, 1)));
		// Interest is (20 - 15) × 20 shares = 100.
		Assert.Equal(100f, RuntimeData.stock_interest(1));
		// Selling 5 at 20 pays 100, so money goes to 800 with 15 shares left.
		RuntimeData.OnSellStock(Stock, 5);
		Assert.Equal((800L, 15), (User.usermain.money, Held.number));
	}

	[Fact]
	public void A_refresh_moves_prices_by_a_tenth_only_once_due()
	{
		int calls = 0;
		RuntimeData.stock_update_callback = () => calls++;
		// The refresh time is not yet due, so no price moves and the callback is not invoked.
		RuntimeData.RefreshStockPrice();
		Assert.Equal((0, 10f), (calls, Held.today_price));
		// Moving the stored refresh time 61 seconds earlier makes it due. The new price then stays
		// within a tenth of 10, and the old price moves to last_price.
		User.usermain.stock_refresh -= 61;
		RuntimeData.RefreshStockPrice();
		Assert.Equal(1, calls);
		Assert.InRange(Held.today_price, 9f, 11f);
		Assert.Equal(10f, Held.last_price);
		// The callback is static, so it is cleared for the tests that follow.
		RuntimeData.stock_update_callback = null;
	}

	[Fact]
	public void A_super_stock_only_rises_while_its_burst_lasts()
	{
		// While the burst time still lies ahead, no refresh lowers the super stock's price.
		UserStock super = RuntimeData.GenerateSuperStock();
		Assert.True(super.increase_timer > GenericHelper.Ticks2Secs(System.DateTime.Now.Ticks));
		for (int i = 0; i < 5; i++)
		{
			float before = super.today_price;
			User.usermain.stock_refresh -= 61;
			RuntimeData.RefreshStockPrice();
			Assert.True(super.today_price >= before);
		}
		float max = Config.stock.Find(s => s.id == super.id).max_price;
		// Once the price is set to max_price, a further refresh leaves it there.
		super.today_price = max;
		User.usermain.stock_refresh -= 61;
		RuntimeData.RefreshStockPrice();
		Assert.Equal(max, super.today_price);
	}
}

public class FlashImageTests
{
	[Fact]
	public void The_alpha_pulses_in_white_until_done()
	{
		var image = new GameObject().AddComponent<Image>();
		FlashImage flash = FlashImage.Attach(image);
		// A second Attach on the same image returns the existing component.
		Assert.Same(flash, FlashImage.Attach(image));
		// With 0.5 s frames, alpha climbs 0.5 per frame and stays at 1 for one frame. It then
		// falls back to 0, all in white.
		Time.deltaTime = 0.5f;
		var alphas = new float[5];
		for (int i = 0; i < 5; i++)
		{
			image.gameObject.SendMessage("Update");
			alphas[i] = image.color.a;
		}
		Assert.Equal(new[] { 0.5f, 1f, 1f, 0.5f, 0f }, alphas);
		Assert.Equal((1f, 1f, 1f), (image.color.r, image.color.g, image.color.b));
		// With done set, Update leaves alpha at 0. ResetColor then restores opaque white.
		flash.done = true;
		image.gameObject.SendMessage("Update");
		Assert.Equal(0f, image.color.a);
		flash.ResetColor();
		Assert.Equal(new Color(1, 1, 1, 1), image.color);
	}
}
