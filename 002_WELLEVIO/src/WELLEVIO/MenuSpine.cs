/*
 * Spine animation with extra from and to vectors and a Tween field for other code to set; it adds
 * no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using System.Linq.Expressions;

namespace WELLEVIO
{
    public class MenuSpine : Spine
    {
        public Vector2 from, to;
        public Tween tween;

        public MenuSpine(SpineData data) : base(data)
        {
        }
    }
}
