/// <summary>
/// While toggled on with P, instantiates one "Instances/Clone" object per Update up to the cap,
/// optionally shifting each clone by an offset that grows with every spawn.
/// </summary>
public class Cloning : Template
{

	public int count = 1500;

	private string name = "Instances/Clone";

	private int currCount = 0;

	public bool start = false;

	public bool offset = false;
	public float offsetx = 0.0f;
	private float currentOffsetx = 0.0f;
	public float offsety = 0.0f;
	private float currentOffsety = 0.0f;

	public Cloning(uint e) : base (e)
	{
	}


	public override void Update()
    {
		if (Input.GetKeyDownTriggered(Input.KeyCode.P))
		{
			start = !start;
		}
		if (start && !offset)
		{
			// This check lets currCount run from 0 through count, so count+1 clones spawn, 1501 by
			// default.
			if (count >= currCount)
			{
				uint id = Instantiate(name);
				currCount += 1;
				Debug.Log(currCount);
			}
		}
		if (start && offset)
		{
			if (count >= currCount)
			{
				uint id = Instantiate(name);
				Transform t = new Transform(id);
				// Offsets are increased before use, so the nth clone is shifted by n times offsetx
				// and offsety.
				t.position = t.position + new Vector2(currentOffsetx += offsetx, currentOffsety += offsety);
				currCount += 1;
				Debug.Log(currCount);
			}
		}
    }



}
