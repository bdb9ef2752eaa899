/*
 * Checks the scenegraph's rules: world matrices compose a parent's position and scale, `AddChild`
 * reorders and reparents, a container measures its visible children, a click finds its target, and
 * the `Renderer` draws and masks. The first three tests use bare `Container`s and `Sprite`s. The
 * last two need the game from `GameRunner`: one for its window and mouse, the other for its
 * graphics device.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELLEVIO;
using Xunit;

public class ScenegraphTests
{
    [Fact]
    public void ChildWorldPositionFollowsParentScaleAndPosition()
    {
        var parent = new Container();
        var child = new Container();
        parent.AddChild(child);
        parent.SetPosition(100, 50);
        parent.SetScale(2);
        child.SetPosition(10, -5);
        // The child's world position is (100, 50) + 2 × (10, -5) = (120, 40).
        Assert.Equal(new Vector2(120, 40), child.WorldMatrix.Translation);

        parent.SetScale(3, 1);
        parent.X = 0;
        // With scale (3, 1) and X at 0, it becomes (0 + 3 × 10, 50 + 1 × -5) = (30, 45).
        Assert.Equal(new Vector2(30, 45), child.WorldMatrix.Translation);
    }

    [Fact]
    public void AddingAChildAgainMovesItOnTopAndOutOfItsOldParent()
    {
        var a = new Container();
        var b = new Container();
        var first = new Container();
        var second = new Container();
        a.AddChild(first);
        a.AddChild(second);

        // Adding a child that is already there moves it to the end, the topmost place, without
        // duplicating it.
        a.AddChild(first);
        Assert.Equal(new Node[] { second, first }, a.Children);

        // Adding it to another parent removes it from the old one and sets its `parent`.
        b.AddChild(first);
        Assert.Equal(new Node[] { second }, a.Children);
        Assert.Same(b, first.parent);
    }

    [Fact]
    public void ContainerSizeIsItsVisibleContentTimesItsScale()
    {
        var holder = new Container();
        var left = new Sprite(TextureRegion2D.White) { Width = 20, Height = 10 };
        var right = new Sprite(TextureRegion2D.White) { Width = 30, Height = 40 };
        right.SetPosition(50, 5);
        var hidden = new Sprite(TextureRegion2D.White) { Width = 500, Height = 500, Visible = false };
        holder.AddChild(left);
        holder.AddChild(right);
        holder.AddChild(hidden);
        holder.SetScale(2);

        // `left` covers 0..20 × 0..10 and `right` covers 50..80 × 5..45. Their union is 80 × 45,
        // with the hidden 500 × 500 sprite ignored, and scale 2 makes it 160 × 90.
        Assert.Equal(160, holder.Width);
        Assert.Equal(90, holder.Height);
    }

    [Fact]
    public void ClickGoesToTheTopmostInteractiveNodeInsideItsHitAreaAndNotToAHiddenOne()
    {
        // On the game's title, with its window and mouse.
        var g = GameRunner.Reset();
        var clicks = new List<string>();
        // Each target is added to the live scene's view and records its name when clicked.
        Container Target(string name, Rectangle area)
        {
            var node = new Container { Interactive = true, HitArea = area };
            node.Click = data => clicks.Add(name);
            g.Scene.View.AddChild(node);
            return node;
        }
        // The click at (800, 400) lies in both `below` (600..1000, 200..600) and `top` (700..1100,
        // 300..700). Only `top`, added later and so above it, may receive it.
        var below = Target("below", new Rectangle(600, 200, 400, 400));
        var top = Target("top", new Rectangle(700, 300, 400, 400));
        // With `top` at (700, 300), the click's local point should be (800, 400) − (700, 300) =
        // (100, 100).
        top.SetPosition(700, 300);
        var local = Vector2.Zero;
        top.Click += data => local = data.Local;
        // `hidden` covers the whole 1664 × 768 screen, but it is invisible. `elsewhere` does not
        // contain the point.
        var hidden = Target("hidden", new Rectangle(0, 0, 1664, 768));
        hidden.Visible = false;
        var elsewhere = Target("elsewhere", new Rectangle(1300, 0, 200, 200));
        try
        {
            Input.Click(new Vector2(800, 400));
        }
        finally
        {
            below.Destroy();
            top.Destroy();
            hidden.Destroy();
            elsewhere.Destroy();
            GameRunner.Reset();
        }
        Assert.Equal(new[] { "top" }, clicks);
        // The click's point on the node, in the virtual screen's units, whatever the window's size.
        Assert.InRange(local.X, 99, 101);
        Assert.InRange(local.Y, 99, 101);
    }

    [Fact]
    public void SpritesDrawWhereTheirWorldMatrixPutsThemAndAMaskClipsItsSprite()
    {
        // Drawn as the game draws its stage: into a target of the virtual screen's size, with the sprites' own materials.
        var g = GameRunner.Start();
        var device = g.GraphicsDevice;
        int width = g.VirtualScreenDimensions.Width, height = g.VirtualScreenDimensions.Height;
        // `Depth24Stencil8` gives the target a stencil buffer, which the `Clear` resets to 0 along
        // with the colour.
        using var target = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
        using var texture = new Texture2D(device, 2, 2);
        // The data is row-major, so the top row of texels is red and the bottom row blue.
        texture.SetData(new[] { Color.Red, Color.Red, Color.Blue, Color.Blue });
        var renderer = new Renderer(device, new SpriteBatch(device));

        var stage = new Container();
        var group = new Container();
        group.SetPosition(10, 20);
        group.SetScale(2);
        stage.AddChild(group);
        var sprite = new Sprite(new TextureRegion2D(texture));
        sprite.SetScale(5); // 2x2 texels scaled 10 in all: (10, 20) to (30, 40), red above blue, filtered where they meet
        group.AddChild(sprite);
        // The mask spans x 60..70 and y 0..100. The lime square spans 50..80 on both axes, so only
        // 60..70 × 50..80 of it should show.
        var mask = new Sprite(TextureRegion2D.White) { Width = 10, Height = 100, X = 60 };
        var masked = new Sprite(TextureRegion2D.White) { Width = 30, Height = 30, X = 50, Y = 50, Tint = Color.Lime };
        stage.AddChild(mask);
        stage.AddChild(masked);
        masked.Mask = mask; // also resets both materials
        // If it were drawn, this 100 × 100 white square at the origin would cover the red sample.
        var hidden = new Sprite(TextureRegion2D.White) { Width = 100, Height = 100, Visible = false };
        stage.AddChild(hidden);

        device.SetRenderTarget(target);
        device.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);
        renderer.BeginRender();
        renderer.Render(stage);
        renderer.EndRender();
        device.SetRenderTarget(null);
        var pixels = new Color[width * height];
        target.GetData(pixels);
        Color At(int px, int py) => pixels[py * width + px];

        // (12, 22) lies in the red half and (27, 37) in the blue half. (35, 25) lies just right of
        // the sprite's edge at x 30.
        Assert.Equal(Color.Red, At(12, 22));
        Assert.Equal(Color.Blue, At(27, 37));
        Assert.Equal(Color.Transparent, At(35, 25));
        Assert.Equal(Color.Lime, At(65, 70)); // masked sprite inside the mask
        Assert.Equal(Color.Transparent, At(55, 70)); // masked sprite outside the mask
        Assert.Equal(Color.Transparent, At(65, 20)); // the mask itself draws nothing
    }
}
