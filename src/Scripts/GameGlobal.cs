using UnityEngine;

public static class GameGlobal
{
	const string kSTARTEDBEFORE = "kSB";
	static bool? startedBefore;

	// true only on the game's very first start
	public static bool firstRun
	{
		get
		{
			if (startedBefore == null)
			{
				startedBefore = PlayerPrefs.GetInt(kSTARTEDBEFORE, 0) == 1;
				PlayerPrefs.SetInt(kSTARTEDBEFORE, 1);
				PlayerPrefs.Save();
			}
			return !startedBefore.Value;
		}
	}

	// counts the event in PlayerPrefs and logs it
	public static void IncrementEvent(string category, string name)
	{
		string key = "kEV:" + category + ":" + name;
		int count = PlayerPrefs.GetInt(key, 0) + 1;
		PlayerPrefs.SetInt(key, count);
		PlayerPrefs.Save();
		Debug.Log("Event " + category + " " + name + ": " + count);
	}
}
