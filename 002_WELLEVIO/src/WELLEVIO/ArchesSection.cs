/*
 * Places decorative arches across the road on every fourth segment index inside the section,
 * choosing crystal or rock art from the current theme. Each arch is a bare RaceEntity carrying an
 * ArchSprite child, and it is added to the world at X 0 and at that segment's Z.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class ArchesSection : Section
	{
		public ArchesSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}

		public override void Create ()
		{
			int delay = 4;
			for (int i = startIndex; i < startIndex + length; i++)
			{
				// The test uses the global segment index, not the offset from startIndex, so
				// arches fall on multiples of 4. For example, start 10 with length 10 gives arches
				// at 12 and 16.
				if (i % delay == 0)
				{
					Vector3 worldPosition = new Vector3 (0,
                        0,
                        i * track.SegmentLength);

					RaceEntity entity = new RaceEntity (); 
					ArchSprite archSprite;
					if (Game.Instance.Common.themeId == "theme_crystal")
					{
						archSprite = new ArchSprite (Game.Instance.Assets.GetTextureRegion ("moon_crystal_arch_1_top"),
							Game.Instance.Assets.GetTextureRegion ("moon_crystal_arch_1_left"),
							Game.Instance.Assets.GetTextureRegion ("moon_crystal_arch_1_right"));
					} else
					{
						archSprite = new ArchSprite (Game.Instance.Assets.GetTextureRegion ("moon_rockarch_1_top"),
							Game.Instance.Assets.GetTextureRegion ("moon_rockarch_1_left"),
							Game.Instance.Assets.GetTextureRegion ("moon_rockarch_1_right"));
					}
                    entity.AddChild(archSprite);
                    archSprite.SetScale(5.2f);
                    archSprite.Y = 20;
					world.AddEntity (entity, worldPosition);
				}
			}
		}
	}
}
