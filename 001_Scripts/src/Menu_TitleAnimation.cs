/// <summary>
/// Raises the widget's effectBurn uniform from -6 by four per second, crossing zero after 1.5
/// seconds.
/// </summary>
public class Menu_TitleAnimation : Template
{
	float timer = 0;

	public Menu_TitleAnimation(uint e) :base(e)
	{
	}

	public override void Start()
	{
		timer = -6;
	}

	public override void Update()
	{
		timer += Time.deltaTime * 4;
		UI.Widget_UpdateUniform(goId, 0, "effectBurn", timer);
	}
}
