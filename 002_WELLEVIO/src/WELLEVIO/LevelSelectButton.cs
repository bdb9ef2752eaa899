/*
 * Button for level select that builds its decoration tree under the base Button's Animation
 * container. That tree holds a track-type base with an empty icon slot, and a star panel with
 * three hidden star sprites. The panel also has a large number for the level index, a small scaled
 * number for the score, and a hidden lock. The Index, Data, Reveal, Time and Locked properties
 * only store values; nothing in this file reads them.
 */
using System;
using Microsoft.Xna.Framework;
using MonoGame.Extended.BitmapFonts;
using System.Linq.Expressions;
using WELLEVIO.Particles;
using Newtonsoft.Json.Linq;

namespace WELLEVIO
{
    public class LevelSelectButton : Button
    {
        public uint Index { get; set; }
        public JToken Data { get; set; }
        public bool Reveal { get; set; }
        public int Time { get; set; }

        public Sprite Type { get; set; }
        public Sprite Icon { get; set; }
        public Sprite Panel { get; set; }
        public NumberSprite IndexLabel { get; set; }
        public NumberSprite ScoreLabel { get; set; }
        public Sprite Star1 { get; set; }
        public Sprite Star2 { get; set; }
        public Sprite Star3 { get; set; }
        public Sprite Lock { get; set; }
        public Emitter emitter;

        public bool Locked { get; set; }

        public LevelSelectButton(
            TextureRegion2D normal, 
            TextureRegion2D over = null, 
            TextureRegion2D down = null, 
            TextureRegion2D icon = null) : base(normal, over, down, icon)
        {
            // Anchored at its bottom-left and placed at (46, -80). Icon uses the same anchor and
            // keeps an empty texture until one is assigned.
            Type = new Sprite(Game.Instance.Assets.GetTextureRegion("level_tracktype_base"));
            Type.SetPosition(46, -80);
            Type.SetAnchor(0, 1);
            // Added to Animation rather than to the button itself, so it follows whatever the base
            // class does with Animation.
            Animation.AddChild(Type);

            Icon = new Sprite(TextureRegion2D.Empty);
            Icon.SetAnchor(0, 1);
            Type.AddChild(Icon);

            Panel = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_level_stars_bg"));
            Panel.SetAnchor(0.5f);
            Animation.AddChild(Panel);

            // All three stars are centred on the panel and stacked on top of each other, and each
            // starts hidden.
            Star1 = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_level_star_1_on"));
            Star1.SetAnchor(0.5f);
            Star1.Visible = false;
            Panel.AddChild(Star1);

            Star2 = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_level_star_2_on"));
            Star2.SetAnchor(0.5f);
            Star2.Visible = false;
            Panel.AddChild(Star2);

            Star3 = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_level_star_3_on"));
            Star3.SetAnchor(0.5f);
            Star3.Visible = false;
            Panel.AddChild(Star3);

            IndexLabel = new NumberSprite("number_yellow_large");
            // NumberSprite.SetAnchor only stores the anchor, so it must come before Value is
            // assigned for the digits to use it.
            IndexLabel.SetAnchor(0.5f);
            IndexLabel.Y = -44;
            IndexLabel.Value = 99;
            Panel.AddChild(IndexLabel);

            ScoreLabel = new NumberSprite("number_white_small");
            ScoreLabel.SetPosition(0, 62);
            ScoreLabel.SetAnchor(0.5f);
            ScoreLabel.SetScale(0.7f);
            ScoreLabel.Value = 999;
            Panel.AddChild(ScoreLabel);

            // Hidden at Y 78, just below the score at Y 62.
            Lock = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_lock_locked"));
            Lock.SetPosition(0, 78);
            Lock.SetAnchor(0.5f);
            Lock.Visible = false;
            Panel.AddChild(Lock);
        }
    }
}
