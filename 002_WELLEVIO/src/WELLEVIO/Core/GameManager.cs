/*
 * Abstract game shell that builds the shared services, loads queued assets one per frame, and
 * draws the whole display tree into an offscreen target that is then stretched into a letterboxed
 * part of the window. Initialize derives the window-to-virtual scale and the renderer rectangle
 * from VirtualScreenDimensions, which a subclass has to assign before this base Initialize runs.
 * Each Update advances scenes, tweens, audio, one queued asset, transitions, the FPS counter and
 * delays, in that order. Each Draw renders the stage, then runs the InteractionManager, then
 * presents the target. renderTarget, manifest and DefaultFont are not assigned in this class, so a
 * subclass provides them.
 */
using System.Collections.Generic;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Newtonsoft.Json.Linq;
using WELLEVIO.Rendering;
using WELLEVIO.Core;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using System;

namespace WELLEVIO.Core
{
    public abstract class GameManager : Microsoft.Xna.Framework.Game
    {
        public AssetManager Assets { get; protected set; }
        public SceneManager Scene { get; protected set; }
        public Tweener Tweener { get; protected set; } = new Tweener();
        public Container TransitionsContainer { get; protected set; } = new Container();

        public Common Common;

        /// <summary>
        /// Nothing in this class sets this to true; while it is true, Update loads one manifest
        /// item per frame and clears the flag once the list is empty.
        /// </summary>
        protected bool loading;
        protected float loadProgress;
        protected int loadTotal;
        protected SpriteBatch spriteBatch;
        protected bool showFPS;
        /// <summary>
        /// Incremented in Draw only while showFPS is on, then copied into fps and reset each time
        /// elapsedTime reaches a second.
        /// </summary>
        protected int totalFrames;
        protected float elapsedTime;
        protected int fps;
        protected RenderTarget2D renderTarget;
        /// <summary>
        /// Items are taken from the end, so the last entry added is loaded first; it must hold at
        /// least one item whenever loading is true, because Update indexes Count - 1 without
        /// checking.
        /// </summary>
        protected List<ManifestItem> manifest;

        public Action BackAction { get; set; }
        public Action MinimizeAction { get; set; }

        public Action ShowKeyboardAction { get; set; }
        public Action HideKeyboardAction { get; set; }

        public Effect MaskEffect { get; protected set; }

        public VirtualScreenDimensions VirtualScreenDimensions { get; protected set; }
        public Rectangle RendererBounds { get; protected set; }
        public Vector2 ScreenScale { get; protected set; }

        public GraphicsDeviceManager Graphics { get; protected set; }
        public Application App { get; protected set; }
        public Renderer Renderer { get; protected set; }

        public SpriteFont DefaultFont { get; protected set; }
        public AlphaTestEffect AlphaTestEffect { get; protected set; }

        /// <summary>
        /// Root of everything Renderer draws: the scene view is added first and
        /// TransitionsContainer second, both in Initialize.
        /// </summary>
        protected readonly Container stage = new Container();

        public abstract void Resize();
        public abstract void OnLoadingComplete();

        /// <summary>
        /// An empty name selects the Assets.Load overload without a name for Spine and sound-effect
        /// items; the other asset types ignore name.
        /// </summary>
        protected struct ManifestItem
        {
            public string uri;
            public AssetType type;
            public string name;            
            public ManifestItem(string uri, AssetType type)
            {
                name = "";
                this.uri = uri;
                this.type = type;
            }
            public ManifestItem(string name, string uri, AssetType type)
            {
                this.name = name;
                this.uri = uri;
                this.type = type;
            }
        }

        public GameManager()
        {
            // Depth24Stencil8 provides the stencil buffer that Draw clears each frame along with
            // the colour target.
            Graphics = new GraphicsDeviceManager(this)
            {
                PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8
            };
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Window pixels per virtual unit on each axis; a 1920x1080 window over a 1280x720
            // virtual screen gives 1.5 on both.
            ScreenScale = new Vector2(
                (float)Window.ClientBounds.Width / ((float)VirtualScreenDimensions.Width),
                (float)Window.ClientBounds.Height / ((float)VirtualScreenDimensions.Height)
            );

            Assets = new AssetManager(Content, GraphicsDevice);
            Scene = new SceneManager();
            stage.AddChild(Scene.View);
            stage.AddChild(TransitionsContainer);

            // Subclass Resize runs before the scenes resize; this class computes ScreenScale and
            // RendererBounds only in Initialize, so after a window change they keep their old
            // values unless Resize recomputes them.
            Window.ClientSizeChanged += (sender, e) =>{
                Resize();
                Scene.Resize();
            };

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // A full-height strip, TargetAspectRatio times the window height wide, centred
            // horizontally: Width * ScreenScale.X is the window width, so X is half the leftover.
            // A 1920x1080 window with ratio 4/3 gives a strip 1440 wide at X = 240; a window
            // narrower than the strip gives a negative X.
            RendererBounds = new Rectangle(
                (int)((VirtualScreenDimensions.Width * ScreenScale.X - Window.ClientBounds.Height * VirtualScreenDimensions.TargetAspectRatio) * .5f),
                GraphicsDevice.Viewport.Bounds.Y,
                (int)(Window.ClientBounds.Height * VirtualScreenDimensions.TargetAspectRatio),
                GraphicsDevice.Viewport.Bounds.Height
            );

            App = new Application();
            Renderer = new Renderer(GraphicsDevice, spriteBatch);
            
            Renderer.InteractionManager = new InteractionManager();

            // Maps virtual coordinates with the origin at the top left and y growing downward,
            // across the full virtual screen size.
            Matrix projection = Matrix.CreateOrthographicOffCenter(
            0, VirtualScreenDimensions.Width,
            VirtualScreenDimensions.Height, 0,
            0, 1);
            AlphaTestEffect = new AlphaTestEffect(GraphicsDevice) { Projection = projection };
            base.Initialize();
        }


        protected override void Update(GameTime gameTime)
        {
            // Milliseconds is the whole-millisecond component of the TimeSpan, so a 16.67 ms frame
            // becomes 0.016 s.
            float deltaTime = gameTime.ElapsedGameTime.Milliseconds * .001f;            
            Scene.Update(deltaTime);
            Tweener.Update(deltaTime);            
            Audio.Update(gameTime.ElapsedGameTime.Milliseconds);

            if (loading)
            {
                // Loading one item per frame spreads the work across frames; the out values below
                // are not used here.
                ManifestItem item = manifest[manifest.Count - 1];
                manifest.RemoveAt(manifest.Count - 1);
                switch (item.type)
                {
                    case AssetType.AtlasFile:
                        Assets.Load(item.uri, out TextureAtlas pack);
                        break;
                    case AssetType.ImageFile:
                        Assets.Load(item.uri, out Texture2D texture);
                        break;
                    case AssetType.SpineFile:
                        // An item built without a name loads by its uri alone; a named item passes
                        // its name as well.
                        if (item.name == "") Assets.Load(item.uri, out SpineData spine);
                        else Assets.Load(item.name, item.uri, out SpineData spine);
                        break;
                    case AssetType.DataFile:
                        Assets.Load(item.uri, out JToken token);
                        break;
                    case AssetType.MusicFile:
                        Assets.Load(item.uri, out Song song);
                        break;
                    case AssetType.SFXFile:
                        if (item.name == "") Assets.Load(item.uri, out SoundEffect sfx);
                        else Assets.Load(item.name, item.uri, out SoundEffect sfx);
                        break;
                    case AssetType.FontFile:
                        Assets.Load(item.uri, out SpriteFont font);
                        break;
                    case AssetType.BitmapFontFile:
                        Assets.Load(item.uri, out BitmapFont bitmapFon);
                        break;
                    default:
                        break;
                }
                // RemoveScene only queues a pop of the top scene for the next Scene.Update; a
                // transition queued inside OnLoadingComplete replaces that request, because
                // SceneManager holds only one pending transition.
                if (manifest.Count == 0)
                {
                    Scene.RemoveScene();
                    loading = false;
                    OnLoadingComplete();
                }
            }

            // Each child of TransitionsContainer is cast to Transition, so any other node type
            // added there throws here.
            for (int i = 0; i < TransitionsContainer.Children.Count; i++)
            {
                ((Transition)TransitionsContainer.Children[i]).Update(deltaTime);
            }

            if (showFPS)
            {
                // Reset the counters every second
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Overshoot past 1000 ms is dropped when elapsedTime resets, so each count spans
                // slightly more than one second.
                if (elapsedTime >= 1000.0f)
                {
                    // Breifly store the framecount as our current fps
                    fps = totalFrames;

                    // Reset our counters
                    totalFrames = 0;
                    elapsedTime = 0;
                }
            }
            Utils.DelayManager.Update(deltaTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Scenes draw at the render target's size; the window sees them only through the
            // scaled blit below.
            GraphicsDevice.SetRenderTarget(renderTarget);
            // Colour is cleared to transparent and stencil to 0; depth is not among the clear
            // flags.
            GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);

            Renderer.BeginRender();
            Renderer.Render(stage);
            Renderer.EndRender();

            // Runs after rendering and empties its node list when done, so it acts on the nodes
            // registered since its last run.
            Renderer.InteractionManager.Update();

            GraphicsDevice.SetRenderTarget(null);
            // Opaque blending copies the target's pixels as they are, so areas left transparent
            // come out black.
            spriteBatch.Begin(
                sortMode: SpriteSortMode.Immediate,
                blendState: BlendState.Opaque);
                
            // Stretches the whole target into RendererBounds; InteractionManager maps pointer
            // positions back through this same rectangle.
            spriteBatch.Draw(renderTarget, RendererBounds, Color.White);
            spriteBatch.End();

            // GUI Elements
            if (showFPS)
            {
                // Counted here rather than in Update, so fps reports frames actually drawn.
                totalFrames++;
                spriteBatch.Begin();
                // Shows the last second's frame count and this frame's draw-call count near the
                // top right corner.
                spriteBatch.DrawString(DefaultFont, fps.ToString() + " : " + GraphicsDevice.Metrics.DrawCount, new Vector2(GraphicsDevice.Viewport.Width - 140, 20), Color.Beige);
                spriteBatch.End();
            }
            
            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
            Content.Unload();
            base.UnloadContent();
        }

        /// <summary>
        /// Looks up localized text in Common.copy for Common.language; an empty key returns an
        /// empty string.
        /// </summary>
        public string GetTranslation(string key)
        {
            string output = "";
            if(key.Length > 0)
            {
                // Only the first two segments are used: "menu.play.title" reads
                // copy["menu"]["play"] and ignores "title".
                List<string> path = new List<string>(key.Split('.',StringSplitOptions.None));
                if(path.Count == 1)
                {
                    output = (string)Common.copy[key][Common.language];
                }
                else
                {
                    output = (string)Common.copy[path[0]][path[1]][Common.language];
                }
            }
            return output;
        }

        protected void DrawDebugRect(Vector2 position, int width, int height)
        {
            // Builds a new texture of the full size and fills every pixel with one colour on each
            // call; multiplying White by .5f halves all four channels, so it draws at half
            // opacity.
            Texture2D SinglePixel = new Texture2D(GraphicsDevice, width, height);
            Color[] colors = new Color[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = Color.Chocolate;
            SinglePixel.SetData(colors);
            spriteBatch.Begin();
            spriteBatch.Draw(SinglePixel, position, Color.White*.5f);
            spriteBatch.End();
        }
        /// <summary>
        /// Same as above, with size and position taken from the rectangle.
        /// </summary>
        protected void DrawDebugRect(Rectangle rect)
        {
            Texture2D SinglePixel = new Texture2D(GraphicsDevice, rect.Width, rect.Height);
            Color[] colors = new Color[rect.Width * rect.Height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = Color.Chocolate;
            SinglePixel.SetData(colors);
            spriteBatch.Begin();
            spriteBatch.Draw(SinglePixel, new Vector2(rect.X,rect.Y), Color.White*.5f);
            spriteBatch.End();
        }
    }
}
