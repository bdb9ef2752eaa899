/*
 * A race entity holding a rotation speed and a Z velocity; its constructor adds nothing further.
 */
namespace WELLEVIO
{
    public class DecorativeAsteroid : RaceEntity
    {
        public float rotSpeed;
        public float zVelocity;

        public DecorativeAsteroid() : base()
        {

        }
    }
}
