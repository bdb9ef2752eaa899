/// <summary>
/// A pickup that spins and bobs around its starting spot. At Start it destroys itself if its
/// collectibleID is already in CollectibleManager's list. When an object with a player controller
/// touches it, it plays sounds, records its ID with the manager and destroys itself.
/// </summary>
public class CollectibleItem : Template 
{
	public int collectibleID = 0;

	private float rotationSpd = 50f;
	private float hoverSpd = .3f;
	private float hoverHeight = .2f;
	private float timer = 0f;
	private Vector3 OriPos = Vector3.ZERO;

	public CollectibleItem(uint e):base(e){}
	
	public override void Start()
	{
		OriPos = transform.position;
		// Spin angle and hover phase both start from the x position, so items in a row move out of
		// step; e.g. x = 2.3 starts 23° turned and 0.3 of the way through a bob.
		transform.rotation += new Vector3 (0f, 0f, (transform.position.x * 10f) % 360f);
		timer = transform.position.x % 1f;

		foreach (int element in CollectibleManager.mAllCollectibles) {
			if (element == collectibleID) {
				Destroy (goId);
			}
		}
	}

	public override void Update()
	{
		if (timer < 1f)
			timer += Time.deltaTime * hoverSpd;
		else
			timer -= 1f;

		transform.rotation += new Vector3 (0f, 0f, rotationSpd) * Time.deltaTime;
		transform.position = OriPos + new Vector3(0f, 0f, (float)System.Math.Cos (timer * System.Math.PI * 2.0) * hoverHeight);

		Render.SetHighlightColor(goId, new Vector4(0.914f, 0.533f, 0.01960f, 1.0f));
		Render.SetHighlightIntensity(goId, 1.0f);
	}

	public override void OnTriggerEnter(uint other)
	{
		if (HasComponent<PlayerControllerComponent>(other))
		{
			Audio.Play1Shot("Sounds/SFX/UI Sounds/UI_HoverOverButton.oga");
			CollectibleManager.AddNewCollectible (collectibleID);

			Audio.PlaySfx (goId,"Collected", 1.0f, "", false);
			Destroy(goId);
		}
	}
}
