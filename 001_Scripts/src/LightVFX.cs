/*
 * Effect with a random size and z rotation that widens in x and flattens in y each frame,
 * destroying itself once a scale reaches 0.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightVFX : Template
{
	public float m_GrowthSpd = 10;
	public LightVFX(UInt32 e) : base(e)
	{
	}

	public override void Start()
	{
		Random rnd = new Random();
		float yOffset = rnd.Next(20, 30) / 10f;
		float size = rnd.Next(300, 400) / 100f;
		float xRot = rnd.Next(0, 360);
		// Size 3 and yOffset 2 give a y scale of 1.5, which reaches 0 in 0.15 s at the default
		// speed.
		transform.scale = new Vector3(size, size / yOffset, size);
		transform.rotation = new Vector3(0, 0, xRot);
	}

	public override void Update()
	{
		if (transform.scale.x <= 0 || transform.scale.y <= 0)
			Destroy(goId);
		transform.scale += new Vector3(m_GrowthSpd, -m_GrowthSpd, 0) * Time.deltaTime;
	}
}
