/*
 * Draws a villain's laser beam toward the player and, when it lands, drops a ShrinkTrap at the
 * player. The entity copies the player's world position every frame. Fire grows a beam sprite from
 * the villain's Position, captured at construction, plus offset. When the width tween ends it
 * triggers the impact and removes the beam 0.15 later.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class Laser : RaceEntity
	{
		Vector2 start;
		Villain villain;
		Player player;
		public Vector3 offset;
		Sprite laser;
		Tweener tweener = new Tweener();

		public Laser (Villain villain, Player player) : base()
		{
			// The origin is captured once, so later villain movement does not move it; only
			// offset.X shifts the beam, through Update.
			start = villain.Position;
			this.villain = villain;
			this.player = player;
			WorldX = player.WorldX;
			WorldY = player.WorldY;
			WorldZ = player.WorldZ;
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			WorldX = player.WorldX;
			WorldY = player.WorldY;
			WorldZ = player.WorldZ;
			tweener.Update(deltaTime);

			if (laser != null)
			{
				laser.X = start.X + offset.X;
			}
		}


		public void Fire ()
		{
			Vector2 villainPos = start;
			Vector2 playerPos = Position;
			Sprite tempLaser = new Sprite (Game.Instance.Assets.GetTextureRegion ("laser_texture_01"));
			tempLaser.SetAnchor(0, 0.5f);
			tempLaser.Width = 0;
			tempLaser.X = villainPos.X + offset.X;
			tempLaser.Y = villainPos.Y + offset.Y;

			// rotate
			Vector2 src = new Vector2(tempLaser.X , tempLaser.Y);
			Vector2 dst = new Vector2 (playerPos.X, playerPos.Y);
			tempLaser.Rotation = src.AngleBetween(dst);

			// width
			Vector2 delta = new Vector2 (src.X - dst.X, src.Y - dst.Y);
			
			// add to parent
			World.AddChild(tempLaser);
			World.parent.AddChild(tempLaser);
			this.laser = tempLaser;

			// The width grows to the distance between origin and player, so a beam from (0, 0) to
			// (30, 40) reaches 50.
			tweener.TweenTo(tempLaser, t=>t.Width, delta.Length(), 60, 0).Easing(EasingFunctions.CubicInOut).OnEnd(delegate {
				OnLaserImpact();
				Utils.Delay(0.15f, delegate {
					laser.Destroy();
					laser = null;
				});
			});
		}


		public void OnLaserImpact ()
		{
			// shrink player
			ShrinkTrap shrink = new ShrinkTrap();
			shrink.player = this.player;
			World.AddEntity(shrink, new Vector3(WorldX, 0, WorldZ), true);
			Audio.PlaySound("sfx_rover_hit_shrinkray_00", false);
			shrink.Appear();
		}
	}
}
