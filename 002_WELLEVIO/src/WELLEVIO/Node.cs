using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoGame.Extended;

namespace WELLEVIO
{
    /// <summary>
    /// A node of the display tree: position, scale, rotation, alpha and visibility, its children, and
    /// the input handlers that InteractionManager invokes for nodes the Renderer registers as interactive.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Base of the typed signal objects that nodes hand out; Destroy detaches their listeners.
        /// </summary>
        public class NodeSignalsObject
        {
            public virtual void Destroy()
            {
            }
        }

        public Action<InteractionData> Click;
        public Action<InteractionData> MouseDown;
        public Action<InteractionData> MouseMove;
        public Action<InteractionData> MouseOut;
        public Action<InteractionData> MouseOver;
        public Action<InteractionData> MouseUp;
        public Action<InteractionData> MouseUpOutside;
        public Action<InteractionData> Tap;
        public Action<InteractionData> TouchEnd;
        public Action<InteractionData> TouchEndOutside;
        public Action<InteractionData> TouchMove;
        public Action<InteractionData> TouchStart;

        public Container parent;

        public List<Node> Children { get; } = new List<Node>();

        public NodeSignalsObject Signals { get; protected set; }

        public Guid InstanceID { get; } = Guid.NewGuid();

        /// <summary>
        /// Draw order given by the Renderer each frame: a higher DisplayID is drawn later, so it is on top.
        /// </summary>
        public int DisplayID { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// False skips drawing this node and its children, but they are still registered for input.
        /// </summary>
        public bool Renderable { get; set; } = true;

        public bool Interactive { get; set; }

        /// <summary>
        /// A hit on this node keeps the input from the interactive nodes below it, so a full-screen
        /// interactive overlay shields the scene underneath.
        /// </summary>
        public bool StopPropagation { get; set; } = true;

        /// <summary>
        /// Hit rectangle in virtual screen coordinates, used instead of the bounds when set.
        /// </summary>
        public Rectangle? HitArea { get; set; }

        public float Alpha { get; set; } = 1;
        public float Depth { get; set; }
        public float Rotation { get; set; }

        protected Vector2 _position;
        protected Vector2 _scale = Vector2.One;

        public float X { get { return _position.X; } set { _position.X = value; } }
        public float Y { get { return _position.Y; } set { _position.Y = value; } }
        public Vector2 Position { get { return _position; } set { _position = value; } }
        public Vector2 Scale { get { return _scale; } set { _scale = value; } }

        /// <summary>
        /// Scale, rotation and position relative to the parent.
        /// </summary>
        public Matrix2D LocalMatrix
        {
            get { return Matrix2D.CreateTransform(_position, Rotation, _scale); }
        }

        /// <summary>
        /// The local matrix followed by every ancestor's, i.e. the transform into stage coordinates.
        /// </summary>
        public Matrix2D WorldMatrix
        {
            get
            {
                if (drawnWorldMatrix.HasValue)
                    return drawnWorldMatrix.Value;
                return parent == null ? LocalMatrix : LocalMatrix * parent.WorldMatrix;
            }
        }

        /// <summary>
        /// Held by the Renderer while it draws this node's subtree, so each node is multiplied out once.
        /// </summary>
        internal Matrix2D? drawnWorldMatrix;

        public void SetPosition(float x, float y)
        {
            _position.X = x;
            _position.Y = y;
        }

        public void SetPosition(Vector2 p)
        {
            _position = p;
        }

        public void SetScale(float s)
        {
            _scale.X = s;
            _scale.Y = s;
        }

        public void SetScale(float x, float y)
        {
            _scale.X = x;
            _scale.Y = y;
        }

        public void SetScale(Vector2 s)
        {
            _scale = s;
        }

        /// <summary>
        /// Appends the child on top of the others, taking it from its previous parent first.
        /// </summary>
        public void AddChild(Node child)
        {
            AddChildAt(child, Children.Count);
        }

        public void AddChildAt(Node child, int index)
        {
            if (child.parent != null)
            {
                child.parent.RemoveChild(child);
            }
            index = Math.Max(0, Math.Min(index, Children.Count));
            Children.Insert(index, child);
            child.parent = this as Container;
        }

        public void RemoveChild(Node child)
        {
            if (Children.Remove(child))
            {
                child.parent = null;
            }
        }

        public void RemoveAllChildren()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].parent = null;
            }
            Children.Clear();
        }

        /// <summary>
        /// Takes the node out of the tree and detaches the listeners of its signals.
        /// </summary>
        public virtual void Destroy()
        {
            if (parent != null)
            {
                parent.RemoveChild(this);
            }
            if (Signals != null)
            {
                Signals.Destroy();
            }
        }

        /// <summary>
        /// Bounds of this node and its visible children in stage (virtual screen) coordinates.
        /// </summary>
        public virtual Rectangle GetBounds()
        {
            BoundingRect rect = new BoundingRect();
            CollectBounds(rect, WorldMatrix);
            return rect.ToRectangle();
        }

        /// <summary>
        /// Adds this node's own content and that of its visible children, mapped through transform.
        /// </summary>
        internal void CollectBounds(BoundingRect rect, Matrix2D transform)
        {
            AddContentBounds(rect, transform);
            for (int i = 0; i < Children.Count; i++)
            {
                Node child = Children[i];
                if (child.Visible)
                {
                    child.CollectBounds(rect, child.LocalMatrix * transform);
                }
            }
        }

        /// <summary>
        /// A plain node has no content of its own.
        /// </summary>
        internal virtual void AddContentBounds(BoundingRect rect, Matrix2D transform)
        {
        }
    }
}
