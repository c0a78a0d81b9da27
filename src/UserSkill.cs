/*
 * Plain data holder pairing a skill id with a level that starts at 1.
 */
using UnityEngine;

public class UserSkill
{
    public int id;          // 技能ID
    public int level = 1;   // 当前等级
}
