/*
 * Keeps one static list of collected IDs, shared by every instance, in pickup order with
 * duplicates kept, plus the most recently added ID for the UI to read.
 */
using System.Collections.Generic;

public class CollectibleManager : Template 
{
	public static List<int> mAllCollectibles = new List<int>();
	private static int lastestID = 0;

	public CollectibleManager(uint e):base(e){}

	public override void Start()
	{
	}

	public override void Update()
	{
	}

	public static int CheckCollectibleCount()
	{
		return mAllCollectibles.Count;
	}

	public static int GetLatestCollectibleID()
	{
		return lastestID;
	}

	public static void AddNewCollectible(int collectible)
	{
		lastestID = collectible;
		mAllCollectibles.Add (collectible);
	}

}
