/*
 * Wraps the base material so callers get their own Effect subclass back without casting.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WELLEVIO.Rendering
{
	public class Material<T> : Material where T : Effect
	{
        public new T effect
        {
            // The cast fails if the base holds another Effect type.
            get { return (T)base.effect; }
            set { base.effect = value; }
        }

        public Material()
        {
        }

        public Material(T effect) : base(effect) 
        {
        }
    }
}
