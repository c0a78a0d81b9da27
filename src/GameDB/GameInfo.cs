/*
 * Plain data classes holding the config tables, each a list of rows with no behaviour; callers
 * find rows by id or by index. UserData.usermain uses the same UserMain type for the player's live
 * values, which is why stock_refresh carries two meanings. Several rows hold two-element int lists
 * in the [key, value] shape that GenericHelper.GetKeyValue reads. The *_mul floats are per-level
 * multipliers in the shape that GenericHelper.GetMulValue takes.
 */
using System.Collections.Generic;

// The config tables of rawdata.json (GameInfo) and weixin.json (WeixinInfo).
namespace GameDB
{
	public class GameInfo
	{
		public List<UserMain> usermain;
		public List<People> people;
		public List<Location> location;
		public List<Dorm> dorm;
		public List<Job> job;
		public List<Training> training;
		public List<Skill> skill;
		public List<Trick> trick;
		public List<Company> company;
		public List<Stock> stock;
		public List<CompanyEffects> companyeffects;
		public List<LevelConfig> levelconfig;
		public List<GameDefine> gamedefine;
	}

	public class WeixinInfo
	{
		public List<WeiFriend> weifriend;
	}

	public class WeiFriend
	{
		public int id;
	}

	public class UserMain
	{
		public long money;
		public long popular;
		public int location;
		public long stock_refresh;          // 配置: 刷新间隔(秒); 玩家: 下次刷新时间
		public long stock_price_reset;
		public int handbill;
		public long handbill_recover_tm;
		public int handbill_recover_count;
		public long stock_burst_time;
	}

	public class People
	{
		public int id;
		public int exp;
		public float bonus;
		public int warningeffects;
	}

	public class Location
	{
		public int id;
	}

	public class Dorm
	{
		public int id;
		public List<int> unlock;            // [dorm id, level]
		public long popular;
		public float popular_mul;
	}

	public class Job
	{
		public int id;
		public List<int> skill1_level;      // [skill type_id, level]
		public List<int> skill2_level;
		/// <summary>
		/// Starting job 1 takes 10 from the starting popularity of 100.
		/// </summary>
		public long cost_popular;
		/// <summary>
		/// A job's pay at a level is GetMulValue(pay, pay_mul, level), e.g. 100 × 1.1 = 110 at
		/// level 2.
		/// </summary>
		public long pay;
		public float pay_mul;
	}

	public class Training
	{
		public int id;
		public long price;
		public float price_mul;
		public int skill;
		public List<int> trick;
		public List<int> trick_unlock_lv;
	}

	public class Skill
	{
		/// <summary>
		/// The skill id that the [skill type_id, level] pairs of Job and Company refer to.
		/// </summary>
		public int type_id;
	}

	public class Trick
	{
		public int id;
	}

	public class Company
	{
		public int id;
		public int level;
		public long price;
		public float price_mul;
		public long reward;
		public float reward_mul;
		public List<int> skill1;            // [skill type_id, level]
		public List<int> skill2;
		public int share_point;
	}

	public class Stock
	{
		public int id;
		public float base_price;
		/// <summary>
		/// A super stock's rising price is held at max_price.
		/// </summary>
		public float max_price;
		public float min_price;
	}

	public class CompanyEffects
	{
		public int id;
		public List<int> unlock;            // [company id, level]
	}

	public class LevelConfig
	{
		public int level;
		public int exp;
		public int people;
		public int ad_money;
		public int ad_popolar;
	}

	public class GameDefine
	{
		public int max_level;
	}
}
