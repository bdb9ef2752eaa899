/*
 * Turns mouse or touch state into pointer events on display nodes. Nodes are registered with Add
 * during a frame; Update, which GameManager calls once per frame after rendering, sorts them by
 * DisplayID from highest to lowest, tests each against its hit rectangle in virtual coordinates,
 * fires the node's delegates and then empties the list. Press, hover and pointer flags live in
 * InteractiveData under each node's InstanceID and outlast the list, so a press and its release
 * can span frames; Clear drops both collections. On mobile the touch handlers replace the mouse
 * path entirely.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Linq;
using System;

namespace WELLEVIO.Core
{
    public class InteractionManager
    {
        /// <summary>
        /// Rebuilt every frame, because Update clears it at the end.
        /// </summary>
        public List<Node> InteractiveList { get; private set; } = new List<Node>();

        /// <summary>
        /// Keyed by InstanceID and kept across frames until Clear, so a node that is added again
        /// each frame keeps its flags.
        /// </summary>
        public Dictionary<Guid, InteractionData> InteractiveData { get; private set; } = new Dictionary<Guid, InteractionData>();

        /// <summary>
        /// Holds the previous frame's mouse until Update reads its button and replaces it, which is
        /// how press and release edges are found.
        /// </summary>
        MouseState mouse;
        TouchCollection touches;
        public InteractionManager()
        {
        }
        /// <summary>
        /// Duplicates are ignored and existing data for the node is kept, so adding the same node
        /// every frame leaves its flags intact.
        /// </summary>
        public void Add(Node node)
        {
            if (!InteractiveList.Contains(node))
            {
                InteractiveList.Add(node);
                if (!InteractiveData.ContainsKey(node.InstanceID))
                {
                    InteractionData data = new InteractionData();
                    data.Global = node.Position;
                    data.Local = node.Position;
                    data.OverLastFrame = false;
                    data.DownLastFrame = false;
                    data.WasEverDown = false;
                    InteractiveData.Add(node.InstanceID, data);
                }
            }
        }
        public void Clear()
        {
            InteractiveList.Clear();
            InteractiveData.Clear();
        }
        public void Update()
        {
            // Highest DisplayID first, so with StopPropagation the first node hit blocks every
            // node after it.
            InteractiveList.Sort(delegate(Node a, Node b){
                return b.DisplayID.CompareTo(a.DisplayID);
            });

            // On the first call mouse is still default, so the previous button reads Released.
            ButtonState lastButton = mouse.LeftButton;
            mouse = Mouse.GetState();
            touches = TouchPanel.GetState();
            for (int i=0; i<InteractiveList.Count; i++)
            {
                Node node = InteractiveList[i];
                // HitArea, when set, replaces the node's bounds; either is compared against the
                // pointer in virtual coordinates.
                Rectangle bounds = node.HitArea.HasValue ? node.HitArea.Value : node.GetBounds();                

                InteractionData data = InteractiveData[node.InstanceID];
                data.CurrentTarget = node;

                // The mouse branch is skipped on mobile; the loop stops only when HandleTouches
                // reports a hit for its last touch on a node with StopPropagation.
                if (Utils.Device.Mobile) {
                    bool hit = HandleTouches(node,bounds,touches);
                    if(hit && node.StopPropagation) break;
                    continue;
                }

                if (CheckMouse(bounds, mouse.Position))
                {
                    
                    // Press only fires on the frame the button goes down over the node, so a drag
                    // that comes onto it presses nothing.
                    if (mouse.LeftButton == ButtonState.Pressed && lastButton == ButtonState.Released && !data.DownLastFrame)
                    {
                        // Trace: a press on the node sets DownLastFrame; a release over it on a
                        // later frame fires MouseUp and Click and clears the flag. Dragging off
                        // while held keeps the flag, so coming back and releasing still clicks.
                        node.MouseDown?.DynamicInvoke(data);
                        data.DownLastFrame = true;
                    }
                    else if (mouse.LeftButton == ButtonState.Released && lastButton == ButtonState.Pressed)
                    {
                        node.MouseUp?.DynamicInvoke(data);
                    }

                    // A release after a press over the node counts as a click. MouseUp above
                    // fires on any release over the node.
                    if (mouse.LeftButton == ButtonState.Released && data.DownLastFrame)
                    {
                        node.Click?.DynamicInvoke(data);
                        data.DownLastFrame = false;
                    }
                        

                    // Global keeps the last window position seen over this node and starts at
                    // node.Position, so the first frame over a node usually counts as a move.
                    if (mouse.Position.X != data.Global.X || mouse.Position.Y != data.Global.Y)
                    {
                        node.MouseMove?.DynamicInvoke(data);
                    }

                    if (!data.OverLastFrame)
                    {
                        node.MouseOver?.DynamicInvoke(data);
                    }
                    data.OverLastFrame = true;

                    // Global is in window pixels; Local is the virtual point measured from the
                    // node's world translation.
                    data.Global = mouse.Position.ToVector2();
                    data.Local = ToVirtual(data.Global) - node.WorldMatrix.Translation;

                    // Nodes after this one get no processing this frame, not even out events, so
                    // their OverLastFrame stays as it was.
                    if (node.StopPropagation)
                    {
                        break;
                    }
                }
                else
                {
                    // Leaving ends the hover; a press that began on the node and is released off
                    // it fires MouseUpOutside instead of Click.
                    if (data.OverLastFrame) node.MouseOut?.DynamicInvoke(data);
                    if (data.DownLastFrame && mouse.LeftButton == ButtonState.Released)
                    {
                        node.MouseUpOutside?.DynamicInvoke(data);
                        data.DownLastFrame = false;
                    }
                    data.OverLastFrame = false;
                }
            }
            // Runs for every node, lowest DisplayID first, including nodes skipped by a
            // StopPropagation break above.
            if (Utils.Device.Mobile) {
                for (int i = InteractiveList.Count-1; i>=0; i--)
                {
                    Node node = InteractiveList[i];
                    Rectangle bounds = node.HitArea.HasValue ? node.HitArea.Value : node.GetBounds();

                    HandleUpOutsideTouches(node, bounds, touches);
                }
            }
            // Nodes must be added again before the next Update to receive events.
            InteractiveList.Clear();
        }

        /// <summary>
        /// Maps the window point to virtual coordinates through RendererBounds, then tests it with
        /// strict bounds, so a point exactly on an edge misses. With RendererBounds X 240, width
        /// 1440 and a virtual width of 1024, window x 960 maps to (960 - 240) * 1024 / 1440 = 512.
        /// </summary>
        private bool CheckMouse(Rectangle target, Point mousePosition)
        {
            Rectangle rendererBounds = Game.Instance.RendererBounds;
            VirtualScreenDimensions virtualScreenDimensions = Game.Instance.VirtualScreenDimensions;

            // Check X and Y
            if ((mousePosition.X-rendererBounds.X) * ((float)virtualScreenDimensions.Width/(float)rendererBounds.Width) > target.Left
              && (mousePosition.X-rendererBounds.X) * ((float)virtualScreenDimensions.Width/(float)rendererBounds.Width) < target.Right
              && (mousePosition.Y-rendererBounds.Y) * ((float)virtualScreenDimensions.Height/(float)rendererBounds.Height) > target.Top
              && (mousePosition.Y-rendererBounds.Y) * ((float)virtualScreenDimensions.Height/(float)rendererBounds.Height) < target.Bottom)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fires TouchEndOutside for a released touch that is off the node, matches the last
        /// PointerId that HandleTouches stored, and followed a press seen on the node.
        /// </summary>
        private void HandleUpOutsideTouches(Node node, Rectangle target, TouchCollection touchCollection){
            InteractionData iData = InteractiveData[node.InstanceID];

            bool hit = false;
            
            if(touchCollection.Count > 0) {
                foreach (TouchLocation touch in touchCollection)
                {
                    hit = CheckHit(target, touch.Position);

                    switch (touch.State)
                    {
                        case TouchLocationState.Released:
                            if (!hit)
                                if (touch.Id == iData.PointerId && iData.WasEverDown)
                                    node.TouchEndOutside?.DynamicInvoke(iData);
                            // Any release, wherever it lands and whatever its id, clears
                            // WasEverDown.
                            iData.WasEverDown = false;
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// Each touch overwrites PointerId and OverLastFrame, and the result is the last touch's
        /// hit, so with several touches the last one decides.
        /// </summary>
        private bool HandleTouches(Node node, Rectangle target, TouchCollection touchCollection)
        {
            InteractionData iData = InteractiveData[node.InstanceID];
            iData.CurrentTarget = node;

            bool hit = false;
            
            if(touchCollection.Count > 0) {
                foreach (TouchLocation touch in touchCollection)
                {
                    hit = CheckHit(target, touch.Position);
                    iData.PointerId = touch.Id;
                    
                    // Positions are recorded only while the touch is over the node.
                    if(hit) {
                        iData.Global = touch.Position;
                        iData.Local = ToVirtual(iData.Global) - node.WorldMatrix.Translation;
                    }
                    switch (touch.State)
                    {
                        case TouchLocationState.Pressed:
                            if (hit)
                            {
                                // TouchStart fires once per press; WasEverDown lets
                                // HandleUpOutsideTouches report a later release that lands off the
                                // node.
                                if(!iData.DownLastFrame) node.TouchStart?.DynamicInvoke(iData);
                                iData.DownLastFrame = true;
                                iData.WasEverDown = true;
                            }
                            break;
                        // A release over the node always fires TouchEnd; Tap also needs a press
                        // that was seen over the node.
                        case TouchLocationState.Released:
                            if (hit) {
                                node.TouchEnd?.DynamicInvoke(iData);
                                if (iData.DownLastFrame) node.Tap?.DynamicInvoke(iData);
                            }
                            // Cleared even when the release lands elsewhere, so lifting any finger
                            // ends the press.
                            iData.DownLastFrame = false;                            
                            break;
                        case TouchLocationState.Moved:
                            if(hit) {
                                node.TouchMove?.DynamicInvoke(iData);
                                iData.OverLastFrame = true;
                            }
                            break;
                        default: break;
                    }

                    // Overwrites the true set by the Moved case, so it always equals this touch's
                    // hit.
                    iData.OverLastFrame = hit;
                }
            }
            return hit;
        }

        /// <summary>
        /// A window point in virtual coordinates, through the letterbox as CheckMouse reads it.
        /// </summary>
        private Vector2 ToVirtual(Vector2 position)
        {
            Rectangle rendererBounds = Game.Instance.RendererBounds;
            VirtualScreenDimensions virtualScreenDimensions = Game.Instance.VirtualScreenDimensions;
            return new Vector2((position.X-rendererBounds.X) * ((float)virtualScreenDimensions.Width/(float)rendererBounds.Width), (position.Y-rendererBounds.Y) * ((float)virtualScreenDimensions.Height/(float)rendererBounds.Height));
        }

        /// <summary>
        /// Same test as CheckMouse, for touch positions.
        /// </summary>
        private bool CheckHit(Rectangle target, Vector2 position)
        {
            Rectangle rendererBounds = Game.Instance.RendererBounds;
            VirtualScreenDimensions virtualScreenDimensions = Game.Instance.VirtualScreenDimensions;
            // Check X and Y
            if ((position.X-rendererBounds.X) * ((float)virtualScreenDimensions.Width/(float)rendererBounds.Width) > target.Left
              && (position.X-rendererBounds.X) * ((float)virtualScreenDimensions.Width/(float)rendererBounds.Width) < target.Right
              && (position.Y-rendererBounds.Y) * ((float)virtualScreenDimensions.Height/(float)rendererBounds.Height) > target.Top
              && (position.Y-rendererBounds.Y) * ((float)virtualScreenDimensions.Height/(float)rendererBounds.Height) < target.Bottom)
            {
                return true;
            }
            return false;
        }
    }
}
