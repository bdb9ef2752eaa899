/*
 * Builds a collectibles panel with eight labelled buttons under the main object. Each frame it
 * compares a static shown-count with CollectibleManager's collection count. When they differ, it
 * writes the latest collected ID into the next button's label and shows the access object for
 * three seconds. Start finds the child objects by name, and Update does nothing unless all five
 * were found. The back button hides the panel and sets GameUI.active.
 */
using System.Collections.Generic;

public class CollectibleUI : Template 
{
	private GameObject collectibleGO = null;
	private GameObject accessGO = null;
	private GameObject backGO = null;
	private GameObject collectibleTextGO = null;
	private GameObject collectibleImageGO = null;

	private List<uint> mAllCollectibleElement = new List<uint>();

	/// <summary>
	/// Static, so the shown count outlives this instance and is shared by every CollectibleUI.
	/// </summary>
	private static int checkCollectileUICount = 0;

	private static bool uiEnabled = false;
	public static bool uiIsEnabled = false;
	private float accessShowTimer = 0f;

	private string buttonPrefabName = "Instances/Menu Button";

	public CollectibleUI(uint e):base(e){}
	
	public override void Start()
	{
        Debug.Log("Collectible UI");
		try
		{
			collectibleTextGO = GOList.FindGameObjectName ("text");
			collectibleImageGO = GOList.FindGameObjectName ("image");
			collectibleGO = GOList.FindGameObjectName ("main");
			backGO = GOList.FindGameObjectName ("back");
			accessGO = GOList.FindGameObjectName ("access");
		}
		catch (System.Exception e)
		{
			System.Console.WriteLine (e);
		}

		transform.isActive = true;
		if (collectibleGO != null)
			collectibleGO.transform.isActive = false;

		// Button i sits at height 0.75 − 0.05·i, so the last one (i = 7) lands at 0.40.
		for (int i = 0; i < 8; ++i) {
			uint newBtn = SpawnCollectibleButton (i, "Collectible " + i);
			mAllCollectibleElement.Add (newBtn);
		}
	}

	public override void Update()
	{
		if (collectibleGO != null && backGO != null && accessGO != null && collectibleTextGO != null && collectibleImageGO != null) {
			if (accessShowTimer > 0f) {
				accessGO.transform.isActive = true;
				accessShowTimer -= Time.deltaTime;
			} else {
				accessGO.transform.isActive = false;
			}

			if (Input.GetKeyDownTriggered (Input.KeyCode.ESCAPE)) {
			}
			if (backGO.GetComponent<ButtonComponent> ().mouseOver && Input.GetKeyDownTriggered (Input.KeyCode.MOUSE_BUTTON_LEFT)) {
				Back ();
			}

			// The static counter tracks how many collections have been shown. Collections
			// beyond the 8 buttons are counted but get no label.
			if (checkCollectileUICount != CollectibleManager.CheckCollectibleCount ()) {
				// Advances only one step per frame: if two items are collected on the same frame,
				// the second label is written on the next frame, and both show the latest ID.
				UpdateCollectibles ();
			}
		}
	}

	private void HideUI()
	{
		collectibleGO.transform.isActive = false;

	}

	private void ShowUI()
	{
		collectibleGO.transform.isActive = true;
	}

	private void ShowAccess()
	{
		accessShowTimer = 3f;
	}

	private void Back()
	{
		HideUI ();
		uiEnabled = false;
		GameUI.active = true;
	}

	private void UpdateCollectibles()
	{
		int id = CollectibleManager.GetLatestCollectibleID ();
		ShowAccess ();
		if (checkCollectileUICount < mAllCollectibleElement.Count)
			UI.Widget_UpdateText (mAllCollectibleElement[checkCollectileUICount], 0, "Collectible Found " + id);
		++checkCollectileUICount;
	}

	private void ShowCurrentCollectible(int id)
	{
		UI.Widget_UpdateText (collectibleTextGO.goId, 0, "Collectible update text here" + id);
	}

	private uint SpawnCollectibleButton(int id, string name)
	{
		// The lambda captures the per-call id parameter, so each button shows its own index when
		// clicked.
		uint newBtn = ButtonComponent.SpawnButton (buttonPrefabName, collectibleGO.goId, () => ShowCurrentCollectible(id), name, 0.2f, 0.75f-(id*0.05f));
		return newBtn;
	}

}
