using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	/// <summary>
	/// A Bomb Projectile that can be armed with a fuse and detonates when the fuse runs out
	/// </summary>
	public class BombProjectile : RaceCar
	{
		protected Tweener tweener = new Tweener();
		
		public bool isArmed = false;
		
		protected bool isDead = false;

		protected DelayedAction fuseDelay = null;

		public BombProjectile(TextureRegion2D texture) : base()
		{
			// create projectile view
			MaxAcceleration = 0;
			Friction = 0.2f;
			HitRadius = 20;

			View = new Sprite(texture);
			View.SetAnchor(0.5f);
			AddChild(View);
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			tweener.Update(deltaTime);
		}


		/// <summary>
		/// Arming succeeds only once and never after detonation; a second call returns false and
		/// starts no new fuse, so callers can call it every frame.
		/// </summary>
		public virtual bool Arm(int fuse = 6)
		{
			if (!isArmed && !isDead)
			{
				isArmed = true;
				fuseDelay = Utils.Delay(fuse, Detonate);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the bomb dead so it can never be re-armed; subclasses add the visual teardown.
		/// </summary>
		public virtual void Detonate ()
		{
			isArmed = false;
			isDead = true;
		}
	}
}
