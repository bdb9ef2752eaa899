/*
 * Builds the results screen layout: a star rank plate with a level badge, a track-type icon and
 * three stars, a crystal counter, an XP fill bar, and a score box with the high score. Everything
 * is created once in the constructor from the current level in Game.Instance.Common. Most parts
 * start hidden or at zero, and the public fields are how other code reveals, fills and updates
 * them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.BitmapFonts;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class ScorePanel : Container
    {
        public Sprite star1;
        public Sprite star2;
        public Sprite star3;
        public Sprite score;
        public Sprite crystals;
        public Sprite crystalIcon;
        public Sprite rank;
        public Sprite loot;
        public Sprite lootIcon;
        public Sprite lootFill;
        public Sprite lootFillOverlay;
        public Sprite lootFillMask;
        public Text crystalLabel;
        public Text scoreLabel;
        public Text highScoreLabel;
        public SpriteText levelLabel;
        public Sprite level;

        public ScorePanel()
        {           
            AssetManager assets = Game.Instance.Assets;

            // BACKGROUND

            rank = new Sprite(assets.GetTextureRegion("ui_results_stars_bg"));
            // The level badge, track-type icon and stars are children of rank, so their offsets
            // are measured from rank's position rather than the panel's.
            rank.SetPosition(236, 36);  
            rank.SetAnchor(1);
            rank.Visible = false;
            AddChild(rank);

            level = new Sprite(assets.GetTextureRegion("ui_results_level_bg"));
            level.SetPosition(-228, -268);
            level.SetAnchor(0.5f, 0.8f);
            level.Visible = false;
            rank.AddChild(level);

            // The badge text is the localized "level" copy for the current language, a space, and
            // the level ID.
            int lvl = Game.Instance.Common.level.ID;
            BitmapFont lvlFont;
            // When UseNoto is true, the Korean Noto font is used and the label is placed 10 higher
            // further down (-80 instead of -70).
            if(Game.Instance.UseNoto()){
                lvlFont = assets.GetBitmapFont("noto_sans_kr_42pt");
            }
            else{
                lvlFont = assets.GetBitmapFont("pj_regular_white_42");
            }
            SpriteText lvlLbl = new SpriteText((string)Game.Instance.Common.copy["level"][Game.Instance.Common.language] + " " + lvl, lvlFont);
            lvlLbl.SetTint("#FFF001");

            if(Game.Instance.UseNoto()){
                lvlLbl.SetPosition(0, -80);
            }
            else{
                lvlLbl.SetPosition(0, -70);
            }
            
            lvlLbl.SetAnchor(0.5f, 0);
            lvlLbl.SetScale(1.25f);
            level.AddChild(lvlLbl);
            levelLabel = lvlLbl;

            TextureRegion2D levelTrackType = assets.GetTextureRegion("level_tracktype_chase");
            // Unknown modes keep the chase texture loaded above. rocket_earth shares the rocket
            // icon, fight uses the battle icon and navigate uses the follow icon.
            switch(Game.Instance.Common.level.Mode){
                case "chase":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_chase");
                    break;
                case "fight":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_battle");
                    break;
                case "navigate":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_follow");
                    break;
                case "race":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_race");
                    break;
                case "rocket":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_rocket");
                    break;
                case "rocket_earth":
                    levelTrackType = assets.GetTextureRegion("level_tracktype_rocket");
                    break;
            }

            Sprite trackType = new Sprite(levelTrackType);
            trackType.SetPosition(-230, -96);
            trackType.SetAnchor(0.5f);
            rank.AddChild(trackType);

            // The three stars start hidden and are reachable only through the public star fields.
            star1 = new Sprite(assets.GetTextureRegion("ui_results_star_1_on"));
            star1.SetPosition(-342, -176);
            star1.SetAnchor(0.5f);
            star1.Visible = false;
            rank.AddChild(star1);
            star2 = new Sprite(assets.GetTextureRegion("ui_results_star_2_on"));
            star2.SetPosition(-230, -206);
            star2.SetAnchor(0.5f);
            star2.Visible = false;
            rank.AddChild(star2);
            star3 = new Sprite(assets.GetTextureRegion("ui_results_star_3_on"));
            star3.SetPosition(-118, -174);
            star3.SetAnchor(0.5f);
            star3.Visible = false;
            rank.AddChild(star3);

            crystals = new Sprite(assets.GetTextureRegion("ui_results_crystals_bg"));
            crystals.SetPosition(-184, 124);
            crystals.Visible = false;
            AddChild(crystals);            
            crystalIcon = new Sprite(assets.GetTextureRegion("ui_results_crystal_00"));    
            crystalIcon.SetPosition(144, 78);
            crystalIcon.SetAnchor(0.5f);  
            crystalIcon.Visible = false;            
            crystals.AddChild(crystalIcon);

            // The counter text starts as "0" and is centred horizontally on x 220 inside the
            // crystal plate.
            crystalLabel = new Text("0",
                new TextStyle(assets.GetSpriteFont("MidaRo-Regular"), Color.White)
            );
            crystalLabel.SetPosition(220, 44);
            crystalLabel.SetAnchor(0.5f, 0);
            crystalLabel.SetScale(0.9f);
            crystals.AddChild(crystalLabel);

            loot = new Sprite(assets.GetTextureRegion("ui_results_xp_bar"));
            loot.SetPosition(144, 46);
            loot.SetAnchor(0f, 0.5f);
            loot.Visible = false;
            AddChild(loot);

            // A mask for the XP fill: a white sprite anchored at its bottom-left, as wide as the
            // fill texture and 0 high. The fill therefore starts fully covered, and growing the
            // mask's Height uncovers it from the bottom up.
            lootFillMask = new Sprite(TextureRegion2D.White);
            lootFillMask.SetAnchor(0, 1);
            loot.AddChild(lootFillMask);

            lootFill = new Sprite(assets.GetTextureRegion("ui_results_xp_fill"));
            lootFill.SetPosition(150, -20);
            lootFill.SetAnchor(0.5f);
            loot.AddChild(lootFill);            
            // An additive copy of the fill, parented to it, kept invisible and at alpha 0 until
            // something fades it in.
            lootFillOverlay = new Sprite(assets.GetTextureRegion("ui_results_xp_fill"));
            lootFillOverlay.Alpha = 0;
            lootFillOverlay.SetAnchor(0.5f);
            lootFillOverlay.Material.blendState = BlendState.Additive;
            lootFillOverlay.Visible = false;
            lootFill.AddChild(lootFillOverlay);

            lootFillMask.Width = lootFill.TextureRegion.Size.X;
            lootFillMask.Height = 0;
            // Puts the mask's corner on the fill's bottom-left edge, since the fill is centred on
            // (150, -20). For example, a 100x60 fill texture gives (-50 + 150, 30 - 20) = (100,
            // 10).
            lootFillMask.SetPosition(-lootFill.TextureRegion.Size.X * 0.5f + lootFill.X, lootFill.TextureRegion.Size.Y * 0.5f + lootFill.Y);
            lootFill.Mask = lootFillMask;

            lootIcon = new Sprite(assets.GetTextureRegion("ui_results_xp_bg"));
            lootIcon.SetPosition(148, -154);
            lootIcon.SetAnchor(0.5f, 0.8f);
            lootIcon.Visible = false;
            loot.AddChild(lootIcon);

            score = new Sprite(assets.GetTextureRegion("ui_results_score_bg"));
            score.SetPosition(0, 54);
            score.SetAnchor(0.5f);
            score.Visible = false;
            AddChild(score);

            scoreLabel = new Text("0",
                new TextStyle(assets.GetSpriteFont("MidaRo-Regular"), Color.White)
            );
            scoreLabel.SetPosition(0, -60);
            scoreLabel.SetAnchor(0.5f, 0);
            score.AddChild(scoreLabel);

            highScoreLabel = new Text("0",
                new TextStyle(assets.GetSpriteFont("MidaRo-Small"), Color.White)
            );
            highScoreLabel.SetPosition(0, 14);
            highScoreLabel.SetAnchor(0.5f, 0);
            score.AddChild(highScoreLabel);

            Sprite highScoreIcon = new Sprite(assets.GetTextureRegion("ui_results_icon_trophy"));
            // Places the trophy left of the high-score text with a 10 gap, using widths measured
            // now while the label reads "0". Later text changes do not move it, and the icon is
            // kept only in a local variable.
            highScoreIcon.SetPosition(-(highScoreLabel.Width + highScoreIcon.Width) - 10, 38);
            highScoreIcon.SetAnchor(0.5f);
            score.AddChild(highScoreIcon);
        }
    }
}
