/*
 * Shows a breakable object in its unbroken or its broken look by toggling two named children, and
 * registers itself with the scene's Throwable_Manager at Start. BreakDestructible acts once; later
 * calls stop at the mIsBroken guard.
 */
using System;

public class Component_Destructible : Template
{
	public bool mIsBroken = false;
	public bool mIsTable;

	Throwable_Manager mThrowableManager = null;

	public GameObject mUnbrokenChild = null;
	public GameObject mBrokenChild = null;

	public Component_Destructible(uint e) : base (e)
	{
	}

    public override void Start()
    {
		mThrowableManager = GOList.GetGameObjectWithComponent<Throwable_Manager>().GetComponent<Throwable_Manager>();
		if (mThrowableManager == null) throw new AccessViolationException("Throwable: Missing Throwable Manager");
		mUnbrokenChild = gameObject.GetChildByName("Unbroken Object");
		mBrokenChild = gameObject.GetChildByName("Broken Object");
		mUnbrokenChild.transform.isActive = true;
		mBrokenChild.transform.isActive = false;
		mThrowableManager.RegisterDestructible(this);
    }

	public void BreakDestructible()
	{
		if (mIsBroken)
			return;

		// Spawns the impact effect 4 units along z from this object, adds 5 to
		// PlayerControllerComponent.progression, swaps the children and turns the collider into a
		// trigger.
		uint id = Instantiate("ImpactVFX");
		Transform t = GOList.GetGo(id).transform;
		t.position = transform.globalPosition + new Vector3(0, 0, 4);

		PlayerControllerComponent.progression += 5;
		mIsBroken = true;
		mUnbrokenChild.transform.isActive = false;
		mBrokenChild.transform.isActive = true;
		SetIsTrigger(true);

		//some SFX
		if (mIsTable)
			Audio.PlaySfx(goId, "TableSmash");
	}
}
