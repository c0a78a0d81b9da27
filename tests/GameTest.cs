using System;
using System.IO;
using UnityEngine;
using Xunit;

// RuntimeData keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, saving under a fresh temporary folder.
public abstract class GameTest
{
	protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

	protected GameTest()
	{
		Application.isEditor = false;
		Application.persistentDataPath = folder;
		SystemInfo.deviceUniqueIdentifier = "test-device";
		Start();
	}

	protected static void Start(bool debug = false)
	{
		var game = new GameObject();
		var runtime = game.AddComponent<RuntimeData>();
		string data = Path.Combine(AppContext.BaseDirectory, "Data");
		runtime.m_rawdata = new TextAsset(File.ReadAllText(Path.Combine(data, "rawdata.json")));
		runtime.m_weixin = new TextAsset(File.ReadAllText(Path.Combine(data, "weixin.json")));
		runtime.m_debug_skill = debug;
		runtime.m_debug_money = debug;
		game.SendMessage("Awake");
	}

	protected static UserData User => RuntimeData.userData;
	protected static GameDB.GameInfo Config => RuntimeData.gameinfo;

	// Unlocks a trick, adding its row when the shipped data has none.
	protected static void UnlockTrick(int id)
	{
		UserTrick trick = User.trickDataList.Find(x => x.id == id);
		if (trick == null) User.trickDataList.Add(trick = new UserTrick { id = id });
		trick.unlocked = true;
	}
}
