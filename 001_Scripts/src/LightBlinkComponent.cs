/*
 * Registers itself in its game object's component list; its Start and Update do nothing.
 */
using System.Timers;

public class LightBlinkComponent : Template
{
	LightBlinkComponent(uint e) : base(e)
	{ GOList.GetGo(e).allComponent.Add(this); }
	public override void Start()
	{ }
	public override void Update()
	{ }
}
