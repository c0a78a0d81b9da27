/*
 * Checks how Awake builds a new game from rawdata.json and how it reloads a save from the Document
 * folder under the persistent data path. A save holds JSON followed by a 32-character lowercase
 * hex checksum. A save that fails its checksum is ignored and the game starts afresh. The debug
 * switches act only in the editor.
 */
using System.IO;
using PelreVik;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// Save files are Document/&lt;name&gt;.dat under the test's own temporary persistent data
	/// folder.
	/// </summary>
	string SavePath(string name) => Path.Combine(folder, "Document", name + ".dat");

	[Fact]
	public void Awake_builds_the_starting_state_from_rawdata()
	{
		// Only the first actor, job and company start unlocked, and the two stocks start at 10 and
		// 50.
		Assert.Equal(1000, User.usermain.money);
		Assert.Equal(1, User.level);
		Assert.Equal(new[] { true, false, false }, User.actorList.ConvertAll(a => a.isunlocked));
		Assert.Equal(new[] { true, false }, User.jobDataList.ConvertAll(j => j.unlocked));
		Assert.Equal(new[] { true, false }, User.userCompany.ConvertAll(c => c.unlocked));
		Assert.Equal(new[] { 10f, 50f }, User.userStocks.ConvertAll(s => s.today_price));
	}

	[Fact]
	public void The_next_start_loads_the_saved_game()
	{
		// UpdateMoney writes the save, so money 1500 survives a restart. The click count set
		// afterwards comes back as 0, and UpdateMoney then works on the reloaded value.
		RuntimeData.UpdateMoney(500);
		User.userAd.click_times = 4;
		Start();
		Assert.Equal(1500, User.usermain.money);
		Assert.Equal(0, User.userAd.click_times);
		RuntimeData.UpdateMoney(1);
		Assert.Equal(1501, User.usermain.money);
	}

	[Fact]
	public void Saves_are_json_followed_by_the_checksum()
	{
		RuntimeData.UpdateMoney(500);
		RuntimeData.SaveWeixinData();
		string save = File.ReadAllText(SavePath("fish"));
		// Dropping the last 32 characters leaves JSON that reads back as UserData. The friend file
		// holds ids 1 and 2.
		Assert.Equal(1500, ProtoWorker.LoadJson<UserData>(save[..^32]).usermain.money);
		Assert.Matches("^[0-9a-f]{32}$", save[^32..]);
		string wei = File.ReadAllText(SavePath("wei"));
		Assert.Equal(new[] { 1, 2 }, ProtoWorker.LoadJson<UserWeixin>(wei[..^32]).friends);
	}

	[Theory]
	[InlineData("changed json")]
	[InlineData("other device")]
	[InlineData("too short")]
	public void A_save_that_fails_its_checksum_is_refused(string fault)
	{
		RuntimeData.UpdateMoney(500);
		string path = SavePath("fish");
		// Editing the JSON, changing the device id or leaving fewer than 32 characters each fails
		// the check. The start then falls back to the fresh 1000.
		if (fault == "changed json") File.WriteAllText(path, File.ReadAllText(path).Replace("\"money\":1500", "\"money\":9500"));
		if (fault == "other device") SystemInfo.deviceUniqueIdentifier = "other-device";
		if (fault == "too short") File.WriteAllText(path, "{}");
		Start();
		Assert.Equal(1000, User.usermain.money);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Debug_switches_work_only_in_the_editor(bool editor)
	{
		// The editor saves to "../", so run from a folder inside this test's own.
		Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(folder, "run")).FullName);
		// In the editor, the debug flags unlock every trick, set popularity to 99999999 and add
		// 99999999 to money; elsewhere they change nothing.
		Application.isEditor = editor;
		Start(debug: true);
		Assert.Equal(editor, User.trickDataList.TrueForAll(t => t.unlocked));
		Assert.Equal(editor ? 99999999 : 100, User.usermain.popular);
		Assert.Equal(editor ? 1000 + 99999999 : 1000, User.usermain.money);
	}
}
