/// <summary>
/// Cycles the material's diffuse texture through three images, moving on once the summed frame time
/// passes one second. After the last image it wraps back to the first, and setting the timer back
/// to zero drops any overshoot.
/// </summary>
public class FurnitureAnimation : Template
{
	private string imageName;
	float timer = 0.0f;

	int animation = 0;

	private FurnitureAnimation(uint e) : base(e)
	{

	}

	public override void Start()
	{
		animation = 0;
		timer = 0.0f;
	}

	public override void Update()
	{
		timer += Time.deltaTime;

		if(timer > 1.0f)
		{
			++animation;
			if (animation > 2)
				animation = 0;

			switch (animation)
			{
				case 0:
					imageName = "Textures/env_potplant.png";
					break;
				case 1:
					imageName = "Textures/env_squaretable.png";
					break;
				case 2:
					imageName = "Textures/env_longtable.png";
					break;
			}

			Material.UpdateTextureDiffuse(goId, 0, imageName);

			timer = 0.0f;
		}
	}
}
