using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class Seed
    {
        private readonly SimplexNoise simplex = new SimplexNoise();
        private readonly float hashValue;

        /// <summary>
        /// Creates a new seed
        /// </summary>
        /// <param name="seed">Seed</param>
        public Seed(string seed)
        {
            // The same seed string always gives the same hash, so every pick below repeats for
            // equal seed and x.
            hashValue = Utils.GetHashedValue(seed) / 1000.0f;
        }

        /// <summary>
        /// Deterministically picks a random value between 0 and 1
        /// </summary>
        public float Random(float x)
        {
            // Noise in -1..1 is moved into 0..1; the hash is scaled down so Random samples a
            // different row than Noise does.
            return (simplex.Noise(x, hashValue * 0.01f) + 1.0f) / 2.0f;
        }

        /// <summary>
        /// Deterministically picks a random int between min and max, inclusive
        /// </summary>
        public int RandomInt(float x, int min, int max)
        {
            // With min 0 and max 2 the range holds 3 values, so 0.5 maps to floor(1.5) = 1; an
            // input of exactly 1 would give max + 1.
            return Mathf.FastFloorToInt(Random(x) * (max - min + 1)) + min;
        }

        /// <summary>
        /// Deterministically selects a random entry from an array
        /// </summary>
        public object SelectRandom(float x, List<object> array)
        {
            // An empty list gives a max of -1 and an index outside the list.
            return array[RandomInt(x, 0, array.Count - 1)];
        }

        /// <summary>
        /// Deterministically selects a random entry from an array
        /// </summary>
        public object SelectRandom(float x, object[] array)
        {
            return array[RandomInt(x, 0, array.Length - 1)];
        }

        /// <summary>
        /// Deterministically picks a random value of either 1 or -1
        /// </summary>
        public int RandomSign(float x)
        {
            // Maps 0 to -1 and 1 to 1.
            return RandomInt(x, 0, 1) * 2 - 1;
        }

        /// <summary>
        /// Takes a sample of simplex noise between -1 and 1
        /// </summary>
        public float Noise(float x)
        {
            return simplex.Noise(x, hashValue);
        }
    }
}
