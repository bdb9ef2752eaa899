/// <summary>
/// Sets off an explosion when this object touches anything with a throwable or enemy component. It
/// hands the position and explosionRadius to the Enemy_Manager and Throwable_Manager cached in
/// Start, so Start must run before any collision.
/// </summary>
public class ExplosiveItem : Template
{
	public float explosionRadius = 2f, force = 300f;

	private Enemy_Manager currEnemyManager = null;
	private Throwable_Manager currThrowableManager = null; 


	public ExplosiveItem(uint e) : base(e)
	{
	}

	public override void Start()
	{
		currEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
		currThrowableManager = GOList.GetGameObjectWithComponent<Throwable_Manager>().GetComponent<Throwable_Manager>();          
	}
	public override void Update()
	{

	}


	public void ExplodeMe()
	{
		// Enemies get a fifth of force, which is 60 at the default 300.
		currEnemyManager.ExplodeEnemies(transform.position, explosionRadius, force * 0.2f);
		currThrowableManager.ExplodeOut(transform.position, explosionRadius, force);
	}

	public override void OnCollision(uint other)
	{
		if(HasComponent<Component_Throwable>(other) || HasComponent<Component_Enemy>(other))
		{
			ExplodeMe();
		}
	}
}
