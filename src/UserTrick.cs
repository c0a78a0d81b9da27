using UnityEngine;

public class UserTrick
{
    public int id;          // 技巧ID
    public bool unlocked;   // 是否解锁
    /// <summary>
    /// Starts at one even while locked, so level alone never shows unlock state.
    /// </summary>
    public int level = 1;   // 当前等级
}
