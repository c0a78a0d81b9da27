/*
 * Lists friend ids from the weixin table; each call appends and never clears.
 */
using System.Collections.Generic;

public class UserWeixin
{
	public List<int> friends = new List<int>();     // 好友ID

	public void InitFriends( List<GameDB.WeiFriend> weifriend )
	{
		foreach( GameDB.WeiFriend f in weifriend ){
			friends.Add( f.id );
		}
	}
}
