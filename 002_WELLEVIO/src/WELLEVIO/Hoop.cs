/*
 * A track hoop that shows a holo-hoop sprite, collides within a 100-unit hit radius, can be
 * switched into a boost hoop, and can build a larger, gravity-free crystal pickup for callers to
 * place.
 */
using System;
using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class Hoop : RaceEntity
    {
        /// <summary>
        /// Only ConvertToBoost sets this, and nothing here resets it.
        /// </summary>
        public bool boost = false;
        public bool stopRotate; 

        public Hoop()
        {
            View = new Sprite(Game.Instance.Assets.GetTextureRegion("track_holohoop_00"));
            View.SetAnchor(0.5f);
            View.SetScale(2f);
            // Scales Mathf.Random() by 2π so each hoop gets its own starting angle.
            View.Rotation = Mathf.Random() * Mathf.PI * 2;
            AddChild(View);

            Active = true;
            Collides = true;

            HitRadius = 100;
        }

        public void ConvertToBoost()
        {
            View.TextureRegion = Game.Instance.Assets.GetTextureRegion("track_boosthoop_00");
            boost = true;
        }

        public CrystalPickup CreateCrystal()
        {
            CrystalPickup crystal = new CrystalPickup();
            crystal.View.SetScale(2f);
            crystal.HitRadius = 80;
            crystal.gravity = 0;

            return crystal;
        }

    }
}
