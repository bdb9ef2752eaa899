/*
 * Places crystal pickups through a section in one of two layouts, chosen by a seeded sign. Both
 * layouts fill only alternate ten-index blocks and shift the lane by 0 or 110. The helix puts a
 * visible and a hidden crystal at each index on two sine curves of opposite sign. The staggered
 * layout puts one crystal per index.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class CrystalSection : Section
    {
        public float Frequency = 0.6f;
        public float Amplitude = 60;

        public CrystalSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            // select random variation
            if (seed.RandomSign(startIndex) < 0)
            {
                CreateHelix();
            }
            else
            {
                CreateStaggered();
            }
        }

        private void CreateHelix()
        {
            int n = 10;
            for (int i = startIndex; i < startIndex + length; i ++)
            {
                // i/20 modulo 4, floored and signed, is 0 for the first 20 indices of every 80 and
                // 1 otherwise; e.g. i 25 gives 1.25, so dir is 1 and x shifts by 110.
                int dir = Math.Sign(Math.Floor(i / (n * 2.0f) % 4));
                // Integer division picks ten-index blocks, and only odd blocks (10–19, 30–39, ...)
                // get crystals.
                if (Mathf.Floor(i / n) % 2 != 0)
                {
                    CrystalPickup coin = new CrystalPickup();
                    float x = dir * 110 + Mathf.Sin(i * Frequency) * Amplitude;

                    world.AddEntity(coin, new Vector3(x, 0, i * track.SegmentLength));

                    CrystalPickup coin_1 = new HiddenCrystalPickup();
                    // This curve uses a fixed 0.8 multiplier, so changing Frequency only moves the
                    // visible curve.
                    float x_1 = dir * 110 - Mathf.Sin(i * 0.8f) * Amplitude;

                    world.AddEntity(coin_1, new Vector3(x_1, 0, i * track.SegmentLength));
                }
            }
        }

        private void CreateStaggered()
        {
            int n = 10;
            int count = 0;
            for (int i = startIndex; i < startIndex + length; i ++)
            {
                int dir = Math.Sign(Math.Floor(i / (n * 2.0f) % 4));
                if (Mathf.Floor(i / n) % 2 != 0)
                {
                    // count advances on every index, skipped ones included, so visibility
                    // alternates by index parity counted from startIndex.
                    CrystalPickup coin = count % 2 == 0 ? new CrystalPickup() : new HiddenCrystalPickup();
                    float x = dir * 110 + Mathf.Sin(i * Frequency) * Amplitude;

                    track.World.AddEntity(coin, new Vector3(x, 0, i * track.SegmentLength));
                }
                count ++;
            }
        }

        public override bool IsValid(int sectionIndex, string lastSectionType)
        {
            if (lastSectionType == "ramp" || lastSectionType == "bridge_orbs" || lastSectionType == "bridge")
                return false;
            return true;
        }


    }
}
