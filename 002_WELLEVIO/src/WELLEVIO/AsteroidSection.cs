/*
 * Scatters floating asteroid obstacles through the section, one every eight segments. Texture and
 * sideways position come from the seed, so the same seed rebuilds the same layout.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class AsteroidSection : Section
	{
		public AsteroidSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}

		public override void Create ()
		{
			int delay = 8;
			// The first and last segments are skipped. For example, start 0 with length 20 gives
			// asteroids at indices 1, 9 and 17.
			for (int i = startIndex + 1; i < startIndex + length - 1; i += delay)
			{
				Obstacle newObstacle = new Obstacle ();
				newObstacle.View = new Sprite (Game.Instance.Assets.GetTextureRegion("asteroid_0"+seed.RandomInt(i * 0.124f, 0, 2)));
				newObstacle.View.SetAnchor(0.5f);
                newObstacle.View.SetScale(3);
                newObstacle.AddChild(newObstacle.View);
				newObstacle.MaxAcceleration = 0;
				newObstacle.HitRadius = 80;
				newObstacle.gravity = 0;
				newObstacle.velocity.Z = 0;
                // Spin speed and direction come from Mathf.Random, not the seed, so they can
                // differ between builds.
                newObstacle.rotSpeed = Mathf.Random(MathHelper.Pi * 0.1f, MathHelper.Pi * 0.15f) * Mathf.RandomSign();

				Vector3 worldPosition = new Vector3 ((seed.Noise (i * 0.543223f) * track.RoadWidth),
                    1000,
                    i * track.SegmentLength);
				world.AddEntity (newObstacle, worldPosition, true);

			}
		}
	}
}
