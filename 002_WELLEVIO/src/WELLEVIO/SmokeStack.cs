/*
 * A Sprite that also carries a public particle Emitter field; its constructor only passes the
 * texture to Sprite.
 */
namespace WELLEVIO
{
    using WELLEVIO.Particles;

	public class SmokeStack : Sprite
    {
        public Emitter emitter;

        public SmokeStack(TextureRegion2D texture) : base(texture)
        {
        }
	}
}
