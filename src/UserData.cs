using System.Collections.Generic;

public class UserData
{
	public long start_play;
	public GameDB.UserMain usermain;
	public UserAd userAd = new UserAd();
	public List<UserActor> actorList;
	public List<UserLocation> userLocation;
	public List<UserDormData> dormDataList;
	public List<UserJobData> jobDataList;
	public List<UserTraining> trainingDataList;
	public List<UserSkill> skillDataList;
	public List<UserTrick> trickDataList;
	public List<UserCompany> userCompany;
	public List<UserStock> userStocks;
	public int level = 1;
	public int exp;                 // 累计经验
	public int share_point;
	public long userHandbillStamp;

	public int get_next_level()
	{
		return level + 1;
	}

	/// <summary>
	/// Adds the exp; once the total reaches need, goes up one level and returns true.
	/// </summary>
	public bool EarnExp( int exp, int need )
	{
		this.exp += exp;
		if( this.exp < need ) return false;

		level++;
		return true;
	}
}
