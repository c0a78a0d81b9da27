/*
 * RuntimeData holds the game's shared state in statics: configuration parsed from two JSON text
 * assets, and the player's changing progress in userData and userWeixin. Awake first builds a
 * default profile from the configuration (InitData), then replaces it with the saved files if they
 * exist and pass the hash check (LoadData). Gameplay methods find configuration and user entries
 * by id, apply trick and company-effect multipliers, change userData and usually persist it
 * through SaveData. In this class every money change goes through UpdateMoney, which applies a
 * change only while a salted MD5 of the current money matches the hash stored at the last accepted
 * change. Stock prices move in discrete random steps whenever RefreshStockPrice finds that the
 * refresh deadline has passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PelreVik;
using UnityEngine;

[AddComponentMenu("Game/Data/RuntimeData")]
public class RuntimeData : MonoBehaviour {
	/// <summary>
	/// Set to the component instance in Awake so other code can reach its inspector fields, such as
	/// the debug flags.
	/// </summary>
	public static RuntimeData share;
	/// <summary>
	/// InitData parses this asset into gameinfo, so it must be assigned in the inspector before
	/// Awake runs.
	/// </summary>
	public TextAsset m_rawdata;
	/// <summary>
	/// InitData parses this asset into weixininfo and uses it to seed the friend list in
	/// userWeixin.
	/// </summary>
	public TextAsset m_weixin;
	/// <summary>
	/// Directory name placed under persistentDataPath, or under "../" in the editor; Save and Load
	/// append ".dat" to each file name inside it.
	/// </summary>
	protected const string m_save_path = "Document";
	protected const string m_save_file_name = "fish";
	protected const string m_saveweixin_file_name = "wei";

	/// <summary>
	/// Treated as configuration; InitData clones usermain[0] rather than sharing it, so player
	/// edits never write back into gameinfo.
	/// </summary>
	public static GameDB.GameInfo gameinfo { get; set; }
	public static GameDB.WeixinInfo weixininfo { get; set; }

	public static UserData userData { get; set; }

	public static UserWeixin userWeixin { get; set; }

	static float update_timer = 1f;

	public const int WEIXIN_INTROL_UNLOCK_LEVEL = 7;

	/// <summary>
	/// These flags take effect only in the editor; Awake clears them in builds before InitData
	/// reads them.
	/// </summary>
	public bool m_debug_skill = false;
	public bool m_debug_money = false;
	public bool m_disable_sound;
 
	/// <summary>
	/// Invoked by RefreshStockPrice only in a call that applied at least one price step.
	/// </summary>
	public static VoidCallback stock_update_callback;

	/// <summary>
	/// Combined with "g" and the device's unique identifier to key the save-file MD5, so a save
	/// written on another device fails the check and loads as absent.
	/// </summary>
	const string secode = "SAVE_INTEGRITY_KEY_PLACEHOLDER";

	/// <summary>
	/// Salted hash of money as of the last accepted change. InitData and LoadData set it before any
	/// UpdateMoney call can compare against it.
	/// </summary>
	static string mcode = string.Empty;

	/// <summary>
	/// Must run after every accepted money change, or the next CompaireMCode call fails and
	/// UpdateMoney drops the change.
	/// </summary>
	private static void updateMCode ()
	{
		mcode = HashHelper.MD5( userData.usermain.money.ToString (), "MONEY_CHECK_SALT_PLACEHOLDER" );
	}

	/// <summary>
	/// Returns false when money has been altered outside UpdateMoney since the last updateMCode
	/// call.
	/// </summary>
	private static bool CompaireMCode ()
	{
		string ccode = HashHelper.MD5( userData.usermain.money.ToString (), "MONEY_CHECK_SALT_PLACEHOLDER" );
		
		if ( ccode.CompareTo( mcode ) != 0 )
			return false;
		
		return true;
	}

    public delegate void VoidCallback();

	/// <summary>
	/// The order matters: defaults are built first, a valid save may then replace userData, and the
	/// debug unlocks run afterwards so they apply to whichever profile is active.
	/// </summary>
	void Awake()
	{
		share = this;
		
		if( !Application.isEditor ){
			m_debug_skill = false;
			m_debug_money = false;
			m_disable_sound = false;
		}
		InitData ();
		LoadData ( );

		// Cleared after loading, so each session starts with zero clicks whatever count was saved.
		userData.userAd.click_times = 0;

		if (m_debug_skill && Application.isEditor) {
			// Unlocks every trick, then reruns UpdateTrainingEffect so that jobs and companies
			// gated by skills unlock as well.
			foreach( UserTrick ut in userData.trickDataList ){
				ut.unlocked = true;
			}
			UpdateTrainingEffect();
		}

		if (m_debug_money && Application.isEditor) {
			userData.usermain.popular = 99999999;
			// Adds to the current money instead of setting it, and saves through UpdateMoney.
			UpdateMoney(99999999);
		}
	}

	/// <summary>
	/// Builds a fresh profile in which each user list gets one entry per configuration entry with
	/// the same id; skills are keyed by type_id instead.
	/// </summary>
	private void InitData()
	{
		weixininfo = ProtoWorker.LoadJson<GameDB.WeixinInfo> ( m_weixin.text );

		userWeixin = new UserWeixin ();
		userWeixin.InitFriends ( weixininfo.weifriend );
 
		gameinfo = ProtoWorker.LoadJson<GameDB.GameInfo> ( m_rawdata.text );

		userData = new UserData ();
		// Play start is stored in seconds through Ticks2Secs, the same unit used by every
		// timestamp in this class.
		userData.start_play = GenericHelper.Ticks2Secs ( System.DateTime.Now.Ticks );
		
		// The dump-and-load round trip yields an independent copy, so later changes to
		// userData.usermain leave gameinfo.usermain[0] untouched.
		string json = ProtoWorker.DumpJson(gameinfo.usermain[0]);
		userData.usermain = ProtoWorker.LoadJson<GameDB.UserMain>(json);
		// stock_refresh holds an absolute deadline: now plus the configured interval.
		// RefreshStockPrice compares it against the clock.
		userData.usermain.stock_refresh = GenericHelper.Ticks2Secs ( System.DateTime.Now.Ticks ) + gameinfo.usermain[0].stock_refresh;
		userData.usermain.stock_price_reset = GenericHelper.Ticks2Secs (System.DateTime.Now.Ticks);

		userData.userAd.OnResetRevHandbillTimer ();
		// Seeds mcode from the starting money so the first UpdateMoney call passes CompaireMCode.
		updateMCode ();

		userData.actorList = new List<UserActor>();
		foreach (GameDB.People p in gameinfo.people) {
			UserActor ua = new UserActor();
			ua.id = p.id;
			ua.unlock_gallery = false;
			// Only actor 1 starts unlocked; OnReceiveHandBill unlocks the others on level-up.
			if( ua.id == 1 ){
				ua.isunlocked = true;
			}else{
				ua.isunlocked = false;
			}
			
			userData.actorList.Add(ua);		
		}

		userData.userLocation = new List<UserLocation> ();
		foreach ( GameDB.Location p in gameinfo.location ) {
			UserLocation ul = new UserLocation();
			ul.id = p.id;
			ul.warning = 0;
			userData.userLocation.Add(ul);
		}

		userData.dormDataList = new List<UserDormData>();
		foreach( GameDB.Dorm k in gameinfo.dorm ){
			UserDormData ud = new UserDormData();
			ud.id = k.id;
			ud.level = 1;

			userData.dormDataList.Add( ud );
		}
		
		userData.jobDataList = new List<UserJobData>();
		foreach( GameDB.Job k in gameinfo.job ){
			UserJobData ud = new UserJobData();
			ud.id = k.id;
			ud.level = 1;
			ud.unlocked = false;

			userData.jobDataList.Add( ud );
		}

		userData.trainingDataList = new List<UserTraining>();
		foreach( GameDB.Training k in gameinfo.training ){
			UserTraining ud = new UserTraining();
			ud.id = k.id;
			ud.level = 1;

			// Because Awake clears m_debug_skill outside the editor first, builds always start
			// training at level 1.
			if( m_debug_skill && Application.isEditor ){
				ud.level = 99;
			}

			userData.trainingDataList.Add( ud );
		}

		userData.skillDataList = new List<UserSkill>();
		foreach( GameDB.Skill k in gameinfo.skill ){
			UserSkill ud = new UserSkill();
			// Keyed by type_id, which is the id that UpdateTrainingEffect matches against the
			// skill keys of jobs and companies.
			ud.id = k.type_id;
			ud.level = 1;

			if( m_debug_skill && Application.isEditor ){
				ud.level = gameinfo.gamedefine[0].max_level;
			}

			userData.skillDataList.Add( ud );
		}

		userData.trickDataList = new List<UserTrick>();
		foreach( GameDB.Trick k in gameinfo.trick ){
			UserTrick ud = new UserTrick();
			ud.id = k.id;
			ud.level = 1;
			
			userData.trickDataList.Add( ud );
		}
		
		userData.userCompany = new List<UserCompany>();
		foreach( GameDB.Company k in gameinfo.company ){
			UserCompany ud = new UserCompany();
			ud.id = k.id;
			// A company whose configured level is above 0 starts unlocked, and its income clock
			// starts now.
			ud.level = k.level;
			
			if( k.level > 0 ){
				ud.unlocked = true;
				ud.income_timestamp = GenericHelper.Ticks2Secs ( System.DateTime.Now.Ticks );
			}else{
				ud.unlocked = false;
			}
			
			userData.userCompany.Add( ud );
		}
		
		userData.userStocks = new List<UserStock>();
		foreach( GameDB.Stock k in gameinfo.stock ){
			UserStock ud = new UserStock();
			ud.id   = k.id;
			// All three prices begin at base_price, so the first refresh step moves away from it.
			ud.last_price  = k.base_price;
			ud.today_price    = k.base_price;
			ud.target_price    = k.base_price;
			
			userData.userStocks.Add( ud );
		}

		// Each skill starts at level 1, so any job whose two required levels (the second element
		// from GetKeyValue) are both 1 or less unlocks at once.
		GameDB.Job thejob = null;
		foreach( UserJobData job in userData.jobDataList ){
			thejob = gameinfo.job.Find(delegate(GameDB.Job x) { return x.id == job.id; } );
			int[] s1 = GenericHelper.GetKeyValue( thejob.skill1_level );
			int[] s2 = GenericHelper.GetKeyValue( thejob.skill2_level );
			
			if( s1[1] <= 1 && s2[1] <= 1 ){
				job.unlocked = true;
			}
		}
	}

	/// <summary>
	/// Each file loads independently. A missing, mismatched or unreadable file comes back null, and
	/// the defaults from InitData stay in place for it.
	/// </summary>
	static void LoadData()
	{
		UserData loaddata = Load<UserData> ( m_save_file_name );
		UserWeixin userweixin = Load<UserWeixin> ( m_saveweixin_file_name );
		
		if (loaddata != null) {
			userData = loaddata;
			// Rehashes the loaded money so the saved balance is accepted by the next UpdateMoney
			// call.
			updateMCode ();
		}

		if (userweixin != null) {
			userWeixin = userweixin;
		}
	}

	/// <summary>
	/// The file is UTF-8 JSON followed by a 32-character MD5 of that JSON keyed with secode, "g"
	/// and the device id. For example, in a 100-character file the first 68 characters are parsed
	/// and the last 32 are compared. Any exception, such as Substring on a file shorter than 32
	/// characters, returns default(T).
	/// </summary>
	static T Load<T>( string save_file_name ){
		string path = Application.persistentDataPath;
		if (Application.isEditor) {
			// In the editor the path is relative to the working directory, which keeps editor
			// saves out of persistentDataPath.
			path = "../";
		}
		MonoBehaviour.print( path );
		string dirpath = Path.Combine(path, m_save_path);
		string savepath = Path.Combine (dirpath, save_file_name) + ".dat";
		if (File.Exists (savepath)) {
			try
			{
				byte[] bytes = File.ReadAllBytes(savepath);
				string json = Encoding.UTF8.GetString(bytes);
				string orign = json.Substring(0, json.Length - 32);
				string mdPass = json.Substring(json.Length - 32, 32);
				string keystr = secode + "g" + SystemInfo.deviceUniqueIdentifier;
				string newpass = HashHelper.MD5(orign, keystr);
				// A mismatch returns default(T), so an edited file or one from another device is
				// treated like a missing save.
				if (mdPass.CompareTo(newpass) == 0) {
				return ProtoWorker.LoadJson<T>(orign);
				} else {
					return default(T);
				}
			}
			catch( System.Exception )
			{
				return default(T);
			}
		} else {
			return default(T);
		}
	}

	public static void SaveData()
	{
		Save (m_save_file_name, userData);
	}

	public static void SaveWeixinData()
	{
		Save (m_saveweixin_file_name, userWeixin);
	}

	/// <summary>
	/// Mirrors Load: it appends the keyed MD5 to the JSON and overwrites the whole file. The key
	/// string must stay identical to the one in Load, or no save will verify.
	/// </summary>
	public static void Save<T>( string filename, T obj ){
		string path = Application.persistentDataPath;
		if (Application.isEditor) {
			path = "../";
		}
		string dirpath = Path.Combine(path, m_save_path);
		if (!Directory.Exists (dirpath)) {
			Directory.CreateDirectory( dirpath );
		}
		string filepath = Path.Combine (dirpath, filename) + ".dat";
		string json = ProtoWorker.DumpJson(obj);
		string keystr = secode + "g" + SystemInfo.deviceUniqueIdentifier;
		string mdPass = HashHelper.MD5(json, keystr);
		byte[] bytes = Encoding.UTF8.GetBytes(json + mdPass);
		File.WriteAllBytes(filepath, bytes);
	}

	public static void OnUpdate()
	{
	}

	/// <summary>
	/// Returns the configuration entry for the player's current location, or null if no entry has
	/// that id.
	/// </summary>
	public static  GameDB.Location getLocation() {
		return gameinfo.location.Find( delegate(GameDB.Location x) { return x.id == userData.usermain.location; } );
	}

	/// <summary>
	/// Starts from PROCESSING_NUMBER and adds 1, 2 or 5 for unlocked tricks 1, 2 and 3; with tricks
	/// 1 and 3 unlocked the result is PROCESSING_NUMBER + 6.
	/// </summary>
	public static int get_total_can_do_jobs() {
		int number = UserJobData.PROCESSING_NUMBER;

		foreach (UserTrick ut in userData.trickDataList) {
			if( ut.id == 1 && ut.unlocked ) number++;
			else if ( ut.id == 2 && ut.unlocked ) number+=2;
			else if ( ut.id == 3 && ut.unlocked ) number+=5;
		}

		return number;
	}

	/// <summary>
	/// An unknown trick id counts as locked.
	/// </summary>
	public static bool is_trick_unlock(int trickid) {
		UserTrick ut = userData.trickDataList.Find( delegate(UserTrick x) { return x.id == trickid; } );

		if (ut != null && ut.unlocked) return true;
		else return false;
	}

	/// <summary>
	/// Sums the popularity of every dorm. A dorm with an unlock pair (dorm id, required level) is
	/// skipped while that dorm's level is below the requirement.
	/// </summary>
	static double get_popular_per_handbill() {
		double popular = 0;

		foreach ( UserDormData act in userData.dormDataList ) {
			GameDB.Dorm dorm = gameinfo.dorm.Find( delegate(GameDB.Dorm x) { return x.id == act.id; } );
			
			if( dorm.unlock.Count > 0 ){
				int[] kvs 					   = GenericHelper.GetKeyValue( dorm.unlock );
				UserDormData ud 	  = userData.dormDataList.Find( delegate(UserDormData x) { return x.id == kvs[0]; } );
				
				if( ud.level < kvs[1] ){
					continue;
				}
			}

			popular += GenericHelper.GetMulValue ( dorm.popular, dorm.popular_mul, act.level );
		}

		return popular;
	}

	/// <summary>
	/// Uses dorm 1 alone; this is the base that UpdatePopularFromHandbill multiplies by each
	/// person's bonus.
	/// </summary>
	public static double get_popular_per_handbill2() {
		double popular = 0;

		UserDormData ud				= userData.dormDataList.Find( delegate(UserDormData x) { return x.id == 1; } );
		GameDB.Dorm dorm   		= gameinfo.dorm.Find( delegate(GameDB.Dorm x) { return x.id == 1; } );

		popular += GenericHelper.GetMulValue ( dorm.popular, dorm.popular_mul, ud.level );

		return popular;
	}

	public static double get_popular_from_dorm( int dormid )
	{
		double popular = 0;
		UserDormData ud				= userData.dormDataList.Find( delegate(UserDormData x) { return x.id == dormid; } );
		GameDB.Dorm dorm   		= gameinfo.dorm.Find( delegate(GameDB.Dorm x) { return x.id == dormid; } );
		popular += GenericHelper.GetMulValue ( dorm.popular, dorm.popular_mul, ud.level );
		return popular;
	}

	/// <summary>
	/// Counts only the first entry with the id and returns 0 when none matches.
	/// </summary>
	public static int stock_number( int stock_id ){
		int numberstock = 0;
		foreach (UserStock us in userData.userStocks) {
			if ( us.id == stock_id ){
				numberstock += us.number;
				break;
			}
		}
		return numberstock;
	}

	/// <summary>
	/// buy_price is the average unit cost, so buy_price * number is the total cost. The ratio is
	/// average cost over current price: 10 shares bought at 5 with price 8 give 5 / 8 = 0.625, and
	/// a value below 1 means a gain.
	/// </summary>
	public static float stock_interest_rate( int stock_id ){
		
		float buyprice = 0;
		int number = 0;
		foreach (UserStock us in userData.userStocks) {
			if( us.id == stock_id ){
				buyprice += us.buy_price * us.number;
				number += us.number;
				break;
			}
		}
		
		float avg_buyprice = buyprice / number;
		float price = RuntimeData.stock_price (stock_id, 0);
		float rate = avg_buyprice / price;

		return rate;
	}

	/// <summary>
	/// Current value minus total cost: 10 shares bought at 5 with price 8 give 80 - 50 = 30.
	/// </summary>
	public static float stock_interest( int stock_id ){
		
		float buyprice = 0;
		int number = 0;
		foreach (UserStock us in userData.userStocks) {
			if( us.id == stock_id ){
				buyprice += us.buy_price * us.number;
				number += us.number;
				break;
			}
		}
		
		float sell_price = RuntimeData.stock_price (stock_id, 0) * number;
		float interest = sell_price - buyprice;
		return interest;
	}

	/// <summary>
	/// An offset of 0 returns the current price; any other value returns the price from before the
	/// last refresh step.
	/// </summary>
	public static float stock_price( int stock_id, int offset = 0 ){
		UserStock us = userData.userStocks.Find( delegate(UserStock x) { return x.id == stock_id; } );
		if (offset == 0) {
			return us.today_price;
		} else {
			return us.last_price;
		}
	}

	/// <summary>
	/// Picks one stock at random and sets increase_timer to an absolute end time. While the timer
	/// is nonzero, RefreshStockPrice only raises that stock's price.
	/// </summary>
	public static UserStock GenerateSuperStock()
	{
		// Random.value can return exactly 1, which would index one past the end; the clamp below
		// keeps the index in range.
		int index = (int)(UnityEngine.Random.value * userData.userStocks.Count);
		if (index >= userData.userStocks.Count) {
			index = userData.userStocks.Count - 1;
		}

		userData.userStocks [index].increase_timer = GenericHelper.Ticks2Secs (System.DateTime.Now.Ticks) + gameinfo.usermain[0].stock_burst_time;
		SaveData ();

		return userData.userStocks [index];
	}

	public static void RefreshStockPrice()
	{
		// diff turns negative once the refresh deadline has passed.
		long diff = userData.usermain.stock_refresh - GenericHelper.Ticks2Secs( System.DateTime.Now.Ticks );
		if (diff < 0) {
			// Number of price steps to simulate: the time since the last refresh divided by the refresh interval.
			long steps = ( gameinfo.usermain[0].stock_refresh - diff ) / gameinfo.usermain[0].stock_refresh;
			// Example: with a 60-second interval and the deadline passed 130 seconds ago, diff is
			// -130 and steps is (60 + 130) / 60 = 3.
			while( steps > 0 ){
				steps--;
				foreach( UserStock us in userData.userStocks ){
					GameDB.Stock stock = gameinfo.stock.Find( delegate(GameDB.Stock x) { return x.id == us.id; } );
					// Saved before the step so stock_price(id, 1) reports the previous price.
					us.last_price = us.today_price;
					
					// Each step moves the price by up to 10%. The direction is a coin flip unless
					// a burst is active, in which case the price always rises.
					float v = UnityEngine.Random.value * 0.1f;
					float u = UnityEngine.Random.value;
					if( u > 0.5 || us.increase_timer > 0 ){
						us.today_price = us.today_price + us.today_price * v;
						// Checked against the real clock rather than a simulated step time, so
						// while a burst is active every catch-up step in one call rises.
						long burst_left = us.increase_timer - GenericHelper.Ticks2Secs(System.DateTime.Now.Ticks);
						if( burst_left <= 0 ){
							us.increase_timer = 0;
						}
					}else{
						us.today_price = us.today_price - us.today_price * v;
					}
					
					// Keeps the price inside the configured range after each step.
					if( us.today_price >= stock.max_price ){
						us.today_price = stock.max_price;
					}else if( us.today_price <= stock.min_price ){
						us.today_price = stock.min_price;
					}
				}
			}
			// The next deadline counts from now, not from the old deadline, so the partial
			// interval left over is dropped.
			userData.usermain.stock_refresh = GenericHelper.Ticks2Secs( System.DateTime.Now.Ticks ) + gameinfo.usermain[0].stock_refresh;
			SaveData();
		}
		if (diff < 0 && stock_update_callback != null) {
			stock_update_callback();
		}
	}

	/// <summary>
	/// Level 1 earns the base reward and each higher level adds its own GetMulValue term; a level
	/// below 1 earns 0. Trick and company-effect multipliers then scale the sum.
	/// </summary>
	public static long get_company_revenue( GameDB.Company companyConfig, int level )
	{
		long revenue = 0;
		for (int i = 1; i <= level; i++) {
			if( i == 1 ){
				revenue = companyConfig.reward;
			}else{
				// Every level above 1 adds its own value, so level 3 gives reward +
				// GetMulValue(..., 2) + GetMulValue(..., 3).
				revenue += (long)GenericHelper.GetMulValue( companyConfig.reward, companyConfig.reward_mul, i );
			}			
		}

		// Tricks 16, 17 and 18 each add 10% of the running total, compounding and truncated: 1000
		// becomes 1100, then 1210, then 1331.
		foreach( UserTrick ut in userData.trickDataList ){
			if( ut.id == 16 && ut.unlocked ){
				revenue += (long)( revenue * 0.1f );
			}
			if( ut.id == 17 && ut.unlocked ){
				revenue += (long)( revenue * 0.1f );
			}
			if( ut.id == 18 && ut.unlocked ){
				revenue += (long)( revenue * 0.1f );
			}
		}

		// An effect counts only when its unlocking company is unlocked and at least at the
		// required level. Ids that hit continue have no revenue effect here; 7 and 29 cut upgrade
		// prices, and 16 and 27 boost job pay in OnEndJob.
		foreach (GameDB.CompanyEffects ce in gameinfo.companyeffects ) {
			int[] uls = GenericHelper.GetKeyValue( ce.unlock );
			UserCompany dc = userData.userCompany.Find( delegate(UserCompany x) { return x.id == uls[0]; } );
			if( !dc.unlocked || dc.level < uls[1] ){
				continue;
			}
			if( ce.id == 1 ){
				if( companyConfig.id == 1 ){
					revenue *= 2;
				}
			}else if( ce.id == 2 ){
				if( companyConfig.id == 1 ){
					revenue *= 2;
				}
			}else if( ce.id == 3 ){
				continue;
			}else if( ce.id == 4 ){
				if( companyConfig.id == 2 ){
					revenue *= 2;
				}
			}else if( ce.id == 5 ){
				if( companyConfig.id == 2 ){
					revenue *= 2;
				}
			}else if( ce.id == 6 ){
				revenue += (long)( revenue * 0.1f );
			}else if( ce.id == 7 ){
				continue;
			}else if( ce.id == 8 ){
				if( companyConfig.id == 1 ){
					revenue *= 2;
				}
			}else if( ce.id == 9 ){
				if( companyConfig.id == 3 ){
					revenue *= 10;
				}
			}else if( ce.id == 10 ){
				if( companyConfig.id == 4 ){
					revenue *= 2;
				}
			}else if( ce.id == 11 ){
				continue;
			}else if( ce.id == 12 ){
				if( companyConfig.id == 7 ){
					revenue *= 2;
				}
			}else if( ce.id == 13 ){
				continue;
			}else if( ce.id == 14 ){
				if( companyConfig.id == 5 ){
					revenue *= 2;
				}
			}else if( ce.id == 15 ){
				if( companyConfig.id == 5 ){
					revenue *= 2;
				}
			}else if( ce.id == 16 ){
				continue;
			}else if( ce.id == 17 ){
				if( companyConfig.id == 9 ){
					revenue *= 2;
				}
			}else if( ce.id == 18 ){
				if( companyConfig.id == 10 ){
					revenue *= 2;
				}
			}else if( ce.id == 19 ){
				continue;
			}else if( ce.id == 20 ){
				if( companyConfig.id == 7 ){
					revenue *= 2;
				}
			}else if( ce.id == 21 ){
				if( companyConfig.id == 7 ){
					revenue *= 2;
				}
			}else if( ce.id == 22 ){
				if( companyConfig.id == 8 ){
					revenue *= 2;
				}
			}else if( ce.id == 23 ){
				if( companyConfig.id == 8 ){
					revenue *= 2;
				}
			}else if( ce.id == 24 ){
				// Effects 24 and 30 double the revenue of every company.
				revenue *= 2;
			}else if( ce.id == 25 ){
				if( companyConfig.id == 9 ){
					revenue *= 2;
				}
			}else if( ce.id == 26 ){
				if( companyConfig.id == 9 ){
					revenue *= 2;
				}
			}else if( ce.id == 27 ){
				continue;
			}else if( ce.id == 28 ){
				if( companyConfig.id == 10 ){
					revenue *= 2;
				}
			}else if( ce.id == 29 ){
				continue;
			}else if( ce.id == 30 ){
				revenue *= 2;
			}
		}
		return revenue;
	}

	/// <summary>
	/// Uses the same unlock test as the effect loops in get_company_revenue and OnEndJob.
	/// </summary>
	public static bool Is_comany_effect_unlocked( int companyeffect_id )
	{
		GameDB.CompanyEffects ce = gameinfo.companyeffects.Find (delegate(GameDB.CompanyEffects x) { return x.id == companyeffect_id; });
		int[] uls = GenericHelper.GetKeyValue( ce.unlock );
		UserCompany dc = userData.userCompany.Find( delegate(UserCompany x) { return x.id == uls[0]; } );
		if (!dc.unlocked || dc.level < uls[1]) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// The price is taken at the current level, with a minimum of 1. Effect 7 halves it for company
	/// 4 and effect 29 halves it for every company, so 1000 can drop to 500 and then 250.
	/// </summary>
	public static long get_upgrade_company_price( GameDB.Company companyConfig , UserCompany userCompany ){
		int level = userCompany.level;
		if (level < 1) {
			level = 1;
		}
		long price = (long)GenericHelper.GetMulValue ( companyConfig.price, companyConfig.price_mul, level );

		if ( Is_comany_effect_unlocked( 7 ) && companyConfig.id == 4 )
		{
			price -= (long)( price * 0.5 );
		}

		if (Is_comany_effect_unlocked (29)) {
			price -= (long)(price * 0.5);
		}

		return price;
	}

	public static string get_money_str( long money )
	{
		return money.ToString();
	}

	/// <summary>
	/// Looks up the row for the player's current level; a missing row makes levelcfg null.
	/// </summary>
	public static int GetMoneyFromLevel()
	{
		GameDB.LevelConfig levelcfg = gameinfo.levelconfig.Find( delegate(GameDB.LevelConfig x) {
			return x.level == userData.level;
		});

		return levelcfg.ad_money;
	}
	
	public static int GetPopularFromLevel()
	{
		GameDB.LevelConfig levelcfg = gameinfo.levelconfig.Find( delegate(GameDB.LevelConfig x) {
			return x.level == userData.level;
		});
		
		return levelcfg.ad_popolar;
	}

	/// <summary>
	/// Marks the person as seen in the gallery, then scales that person's exp by the unlocked
	/// tricks. For person 9 with tricks 11 and 12, exp 10 becomes 10 * 2 * 5 = 100, and trick 26
	/// doubles that to 200. EarnExp is measured against the next level's threshold.
	/// </summary>
	public static void OnReceiveHandBill(int people_id) {
		UserActor ua = userData.actorList.Find (delegate (UserActor x) { return x.id == people_id; });
		if( ua != null ){
			ua.unlock_gallery = true;
		}

		int nextlevel = userData.get_next_level ();
		GameDB.LevelConfig nextlevelconfig = gameinfo.levelconfig.Find( delegate(GameDB.LevelConfig x) {
			return x.level == nextlevel;
		});

		GameDB.People peo = gameinfo.people.Find (delegate (GameDB.People x) {
			return x.id == people_id;
		});
		
		int exp_box = peo.exp;
		foreach (UserTrick ut in userData.trickDataList) {
			if( ut.id == 11 && ut.unlocked ){
				if( people_id == 9 || people_id == 12 ){
					exp_box *= 2;
				}
			}
			if( ut.id == 12 && ut.unlocked ){
				if( people_id == 9 || people_id == 12 ){
					exp_box *= 5;
				}
			}
			if( ut.id == 26 && ut.unlocked ){
				exp_box *= 2;
			}
			if( ut.id == 27 && ut.unlocked ){
				exp_box *= 2;
			}
		}

		// On level-up, the actor named by the next level's configuration unlocks; otherwise
		// nothing is saved here.
		bool islevelup = userData.EarnExp( exp_box, nextlevelconfig.exp );
		if (islevelup) {
			UserActor uua = userData.actorList.Find( delegate(UserActor x) { return x.id == nextlevelconfig.people; } );
			uua.isunlocked = true;
			SaveData();
		}
	}

	/// <summary>
	/// Does nothing at zero. The send that empties the stock records an absolute recovery time of
	/// now plus handbill_recover_tm.
	/// </summary>
	public static void OnSendHandBill()
	{
		if( userData.usermain.handbill <= 0 ) return;

		userData.usermain.handbill -= 1;
		if( userData.usermain.handbill == 0 ){
			userData.userHandbillStamp = GenericHelper.Ticks2Secs( System.DateTime.Now.Ticks ) + gameinfo.usermain[0].handbill_recover_tm;
			SaveData();
		}
	}

	/// <summary>
	/// 传单回复已经确认
	/// </summary>
	public static void OnHandbillRecover()
	{
		// Adds a fixed batch to the current count instead of resetting it.
		userData.usermain.handbill += gameinfo.usermain [0].handbill_recover_count;
		SaveData();
	}

	/// <summary>
	/// Popularity is dorm 1's value times the person's bonus, then tricks 22 (+10%), 23 (+20%) and
	/// 24 (x2) apply in turn: 100 becomes 110, then 132, then 264. The person's warning effect is
	/// added to the current location.
	/// </summary>
	public static void UpdatePopularFromHandbill ( GameDB.People people ) {
		long popular = (long)( get_popular_per_handbill2() * people.bonus );
		foreach (UserTrick ut in userData.trickDataList) {
			if( ut.id == 22 && ut.unlocked ){
				popular += (long)( popular * 0.1f );
			}
			if( ut.id == 23 && ut.unlocked ){
				popular += (long)( popular * 0.2f );
			}
			if( ut.id == 24 && ut.unlocked ){
				popular *= 2;
			}
		}
		userData.usermain.popular += popular;

		UserLocation ul = userData.userLocation.Find (delegate(UserLocation x) {
			return x.id == userData.usermain.location;
		});

		ul.warning += people.warningeffects;

		SaveData ();
	}

	/// <summary>
	/// If the hash check fails, the change is dropped without saving. Otherwise money is clamped at
	/// 0 and rehashed, so the next call passes.
	/// </summary>
	public static void UpdateMoney( long change ){
		if ( CompaireMCode() ) {
			userData.usermain.money += change;
			if (userData.usermain.money < 0)
				userData.usermain.money = 0;

			updateMCode();
			SaveData ();
		}
	}

	/// <summary>
	/// Popularity has no hash check; it is only clamped at 0.
	/// </summary>
	public static void UpdatePopular( long change ){
		userData.usermain.popular += change;
		if (userData.usermain.popular < 0)
			userData.usermain.popular = 0;

		SaveData ();
	}

	/// <summary>
	/// Removes 10% of popularity, truncated, so 1005 becomes 1005 - 100 = 905. The result is not
	/// saved here.
	/// </summary>
	public static void PunishPopular(){
		userData.usermain.popular -= (int)(userData.usermain.popular * 0.1f);
		if (userData.usermain.popular < 0) {
			userData.usermain.popular = 0;
		}
	}

	/// <summary>
	/// Marks the dorm as running and stamps the start time; DormTaskFinish ends it.
	/// </summary>
	public static void DormTaskStart( int dorm_id ){
		UserDormData dd = userData.dormDataList.Find( delegate(UserDormData x) { return x.id == dorm_id; } );
		dd.status = DataStatus.PROCESSING;
		dd.timestamp = GenericHelper.Ticks2Secs ( System.DateTime.Now.Ticks );
		SaveData ();
	}

	public static void DormTaskFinish( int dorm_id ){
		UserDormData dd = userData.dormDataList.Find( delegate(UserDormData x) { return x.id == dorm_id; } );
		// Dorm 1 grants no popularity on finish; its value feeds handbills through
		// get_popular_per_handbill2 instead. Popularity is computed at the level from before the
		// increment below.
		if (dorm_id != 1) {
			int popular_per = (int)get_popular_from_dorm (dorm_id);
			userData.usermain.popular += popular_per;
		}
		
		dd.level++;
		if( dd.level > gameinfo.gamedefine[0].max_level ){
			dd.level = gameinfo.gamedefine[0].max_level;
		}
		dd.status = DataStatus.IDLE;
		SaveData ();
	}

	public static bool OnStartJob( int jobid ){
		GameDB.Job job = gameinfo.job.Find (delegate(GameDB.Job x) {return x.id == jobid;});
		UserJobData juserdata = userData.jobDataList.Find( delegate(UserJobData x) { return x.id == jobid; } );
		// The job is marked running only when its popularity cost is paid.
		if (userData.usermain.popular >= job.cost_popular) {
			juserdata.status = DataStatus.PROCESSING;
			juserdata.timestamp = GenericHelper.Ticks2Secs ( System.DateTime.Now.Ticks );
			userData.usermain.popular -= job.cost_popular;
			SaveData();
			return true;
		} else {
			// A failed start also saves, even though nothing changed.
			SaveData();
			return false;
		}
	}

	/// <summary>
	/// Pay is computed at the job's current level before the level increments, and is then doubled
	/// by each matching trick and company effect. The final UpdateMoney call can still drop the
	/// payment if the money hash fails.
	/// </summary>
	public static void OnEndJob( int jobid ){
		GameDB.Job job = gameinfo.job.Find (delegate(GameDB.Job x) {return x.id == jobid;});
		UserJobData juserdata = userData.jobDataList.Find( delegate(UserJobData x) { return x.id == jobid; } );
		long cash = (long)GenericHelper.GetMulValue (job.pay, job.pay_mul, juserdata.level);
		if (is_trick_unlock (9)) {
			cash *= 2;
		}
		// Only one branch of this chain can apply, since each branch is tied to a different job
		// id.
		if( job.id == 5 && is_trick_unlock(13)){
			cash *= 2;
		}else if( job.id == 7 && is_trick_unlock(14)){
			cash *= 2;
		}else if( job.id == 6 || job.id == 28 ){
			if( is_trick_unlock(15) ){
				cash *= 2;
			}
		}

		if (is_trick_unlock (20)) {
			cash *= 2;
		}
		if (is_trick_unlock (21)) {
			cash *= 2;
		}
		if( job.id == 3 && is_trick_unlock(22)){
			cash *= 2;
		}else if( job.id == 8 && is_trick_unlock(23)){
			cash *= 2;
		}
		if (is_trick_unlock (24)) {
			cash *= 2;
		}

		// Only effects 16 (job 24, x2) and 27 (job 26, x10) affect job pay.
		foreach (GameDB.CompanyEffects ce in gameinfo.companyeffects ) {
			int[] uls = GenericHelper.GetKeyValue( ce.unlock );
			UserCompany dc = userData.userCompany.Find( delegate(UserCompany x) { return x.id == uls[0]; } );
			if( !dc.unlocked || dc.level < uls[1] ){
				continue;
			}

			if( ce.id == 16 ){
				if( job.id == 24 ){
					cash *= 2;
				}
			}else if( ce.id == 27){
				if( job.id == 26 ){
					cash *= 10;
				}
			}
		}

		juserdata.level ++;
		if( juserdata.level > gameinfo.gamedefine[0].max_level ){
			juserdata.level = gameinfo.gamedefine[0].max_level;
		}
		
		UpdateMoney (cash);
	}

	/// <summary>
	/// The price is taken at the current level, and the method returns false without changes when
	/// money is short. Trick 6 doubles the level gain. Skills are indexed by position config.skill
	/// - 1 rather than by id, so skillDataList order must match the configuration's skill order as
	/// InitData builds it.
	/// </summary>
	public static bool DoTraining( int training_id ){
		GameDB.Training config = gameinfo.training.Find( delegate(GameDB.Training x) { return x.id == training_id; } );
		UserTraining userdata = userData.trainingDataList.Find( delegate(UserTraining x) { return x.id == training_id; } );

		long total_price = (long)GenericHelper.GetMulValue (config.price, config.price_mul, userdata.level);
		if (userData.usermain.money < total_price) {
			return false;
		}
		userdata.level ++;
		userData.skillDataList [config.skill - 1].level++;

		UserTrick ut = userData.trickDataList.Find (delegate (UserTrick x) { return x.id == 6; });
		if (ut != null && ut.unlocked) {
			userdata.level ++;
			userData.skillDataList [config.skill - 1].level++;
		}

		// Clamps both the training and its skill to max_level once the training passes it.
		if (userdata.level > gameinfo.gamedefine[0].max_level) {
			userdata.level = gameinfo.gamedefine[0].max_level;
			userData.skillDataList [config.skill - 1].level = gameinfo.gamedefine[0].max_level;
		}

		UpdateMoney (-total_price);

		// config.trick and config.trick_unlock_lv are parallel lists: the trick at index i unlocks
		// once the training reaches the level at index i.
		for (int i = 0; i < config.trick.Count; i++) {
			UserTrick x = userData.trickDataList.Find (delegate (UserTrick ux) { return ux.id == config.trick [i]; });
			if (!x.unlocked && userdata.level >= config.trick_unlock_lv [i]) {
				x.unlocked = true;
			}
		}

		UpdateTrainingEffect (); // 解锁job条件
		SaveData ();
		return true;
	}

	/// <summary>
	/// A locked job unlocks when each required skill is missing or high enough; each such unlock
	/// adds one share point. A locked company needs both of its skills at the required levels.
	/// </summary>
	private static void UpdateTrainingEffect()
	{
		GameDB.Job config = null;
		foreach (UserJobData  job in userData.jobDataList) {
			if( job.unlocked == true ) continue;
			config = gameinfo.job.Find (delegate(GameDB.Job x) { return x.id == job.id; } );
			int[] unlock_skill1 = GenericHelper.GetKeyValue (config.skill1_level);
			int[] unlock_skill2 = GenericHelper.GetKeyValue (config.skill2_level);
			UserSkill userskill1 = userData.skillDataList.Find( delegate(UserSkill x) { return x.id == unlock_skill1[0]; } );
			UserSkill userskill2 = userData.skillDataList.Find( delegate(UserSkill x) { return x.id == unlock_skill2[0]; } );
			if ((userskill1 == null && userskill2 == null) || ((userskill1 == null || userskill1.level >= unlock_skill1 [1]) && (userskill2 == null || userskill2.level >= unlock_skill2 [1]))) {
				job.unlocked = true;
				userData.share_point ++;
			}
		}
		
		foreach (UserCompany uc in userData.userCompany) {
			if( uc.unlocked == true ) continue;
			
			GameDB.Company cc = gameinfo.company.Find( delegate(GameDB.Company x) { return x.id == uc.id; } );
			
			int[] s1 = GenericHelper.GetKeyValue( cc.skill1 );
			int[] s2 = GenericHelper.GetKeyValue( cc.skill2 );
			UserSkill skill1 = userData.skillDataList.Find( delegate(UserSkill x) { return x.id == s1[0]; } );
			UserSkill skill2 = userData.skillDataList.Find( delegate(UserSkill x) { return x.id == s2[0]; } );
			
			if( skill1.level >= s1[1] && skill2.level >= s2[1] ){
				uc.unlocked = true;
			}
		}
		
		SaveData ();
	}

	/// <summary>
	/// Marks the upgrade as running and charges its price at once without checking funds, so
	/// callers must check affordability; UpdateMoney clamps money at 0. Always returns true.
	/// </summary>
	public static bool OnStartUpgradeCompany( int com_id ){
		GameDB.Company config = gameinfo.company.Find (delegate(GameDB.Company x) { return x.id == com_id; });
		UserCompany userdata = userData.userCompany.Find (delegate(UserCompany x) {	return x.id == com_id; });

		userdata.status = DataStatus.PROCESSING;
		userdata.timestamp = GenericHelper.Ticks2Secs (System.DateTime.Now.Ticks);

		UpdateMoney( -get_upgrade_company_price( config, userdata ) );

		SaveData ();
		return true;
	}

	/// <summary>
	/// The level caps at 200, and share points are granted only for increments that stay within the
	/// cap.
	/// </summary>
	public static void OnEndUpgradeCompany( int com_id ){
		GameDB.Company config = gameinfo.company.Find(delegate(GameDB.Company x) { return x.id == com_id; } );
		UserCompany userdata = userData.userCompany.Find(delegate(UserCompany x) { return x.id == com_id; } );
		userdata.level ++;
		if ( userdata.level > 200 ) {
			userdata.level = 200;
		}else{
			userData.share_point += config.share_point;
		}

		SaveData ();
	}

	/// <summary>
	/// Buys only when the total cost fits the money on hand. The average unit cost is reweighted:
	/// 10 shares held at 5 plus 10 bought for a total of 80 give (50 + 80) / 20 = 6.5.
	/// </summary>
	public static void OnBuyStock( GameDB.Stock stock, int number ){
		float price = stock_price (stock.id, 0);
		price *= number;

		if (userData.usermain.money >= (int)(price)) {
			UpdateMoney( (int)(-price) );

			UserStock us = userData.userStocks.Find( delegate(UserStock x) {
				return x.id == stock.id;
			});
			if (us == null) {
				us = new UserStock();
				us.id = stock.id;
				us.last_price  = stock.base_price;
				us.today_price    = stock.base_price;
				userData.userStocks.Add ( us );
			}
			us.buy_price = (us.buy_price * us.number + price)/(us.number + number);
			us.number += number;
		}

		SaveData ();
	}

	/// <summary>
	/// Credits the current price times number, then reduces the held count by number.
	/// </summary>
	public static void OnSellStock( GameDB.Stock stock, int number ){
		float price = stock_price (stock.id, 0);
		price *= number;
		
		UpdateMoney( (int)( price ) );
		UserStock us = userData.userStocks.Find( delegate(UserStock x) {
			return x.id == stock.id;
		});
		us.number -= number;
		
		SaveData ();
	}
}
