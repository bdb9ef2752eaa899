/*
 * Gives the furniture a flickering highlight that grows stronger as the player comes closer, but
 * only while the player holds nothing. Start looks up the object named "Player" once, and any
 * exception from the lookup is printed.
 */
using System;

#pragma warning disable 169 // never used
#pragma warning disable 414 // assigned but never read
#pragma warning disable 649 // never assigned

public class StaticFurnitureComponent : Template
{
    GameObject playerGO;
    Vector4 highlightCanGrab = new Vector4(0.75f, 0.75f, 0.75f, 1);
    float timer = 0.0f;

    public StaticFurnitureComponent(uint e) : base( e ) {}

    public override void Start()
    {
        try
        {
			playerGO = GOList.FindGameObjectName("Player");
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public override void Update()
    {
        if (playerGO != null)
        {
			timer += Time.deltaTime;


			Vector3 distance = playerGO.transform.globalPosition - this.transform.globalPosition;
			if (!PlayerControllerComponent.HoldingObject)
			{
				// The distance term is 1 minus the distance divided by 8, floored at 0; a player 4
				// units away gives 0.5, and at 8 or more units the highlight is 0.
				Render.SetHighlightIntensity(goId, 0.75f * MathHelper.Clamp(1f - distance.GetMagnitude() * 0.125f, 0.0f, 10.0f) * (0.7f + (float)Math.Cos((double)(timer * 20.0f)) / 4.0f) * 1.75f);
			}
        }
    }
}
