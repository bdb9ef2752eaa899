using WELLEVIO.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.Timers;
using Newtonsoft.Json.Linq;

namespace WELLEVIO {
    public class Game : GameManager {
        /// <summary>
        /// Lazily created single instance; the constructor is protected so callers go through
        /// Instance.
        /// </summary>
        private static Game _instance;
        public static Game Instance {
            get {
                // The null check and assignment are not locked, so the first access should come
                // from one thread.
                if (_instance == null)
                    _instance = new Game();
                return _instance;
            }
        }
        PreloaderScene preloader;
        bool backDown;
        protected Game() {
            Utils.TextureCorrection = true;
            showFPS = false;
            Graphics.IsFullScreen = true;
            Graphics.SupportedOrientations = Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft | Microsoft.Xna.Framework.DisplayOrientation.LandscapeRight;
            Common = new Common();
            Common.selectedCharacter = "catboy";
            // An existing save is loaded and marks this as a return visit; otherwise a fresh save
            // is written right away, so it exists on the next launch, and firstPlay keeps whatever
            // value Common starts with.
            if(SaveData.Exists())
            {
                Common.save = SaveData.LoadGame();
                Common.firstPlay = false;
            }
            else
            {
                SaveData save = new SaveData();
                save.SaveGame();
                Common.save = save;
            }
            // Fixed virtual resolution of 1664x768 that the render target, edge and bounds
            // calculations are based on.
            VirtualScreenDimensions = new VirtualScreenDimensions(1664, 768);
        }

        protected override void Initialize()
        {
            // PreserveContents keeps the render target's pixels when it is rebound instead of
            // leaving them undefined.
            renderTarget = new RenderTarget2D(Graphics.GraphicsDevice, VirtualScreenDimensions.Width, VirtualScreenDimensions.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
            // Forcing full screen to sit over the status bar
            Graphics.PreferredBackBufferWidth = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Graphics.PreferredBackBufferHeight = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            Graphics.ApplyChanges();

            // A separate ContentManager for level content, so it can be unloaded without affecting
            // assets held by the main Content manager.
            Common.levelContent = new ContentManager(Services, Content.RootDirectory);
            base.Initialize();
        }
        public override void Resize()
        {
#if ANDROID
            // Forcing full screen to sit over the status bar
            int uiOptions = (int)Android.Views.SystemUiFlags.LayoutStable | (int)Android.Views.SystemUiFlags.LayoutHideNavigation | (int)Android.Views.SystemUiFlags.LayoutFullscreen | (int)Android.Views.SystemUiFlags.HideNavigation | (int)Android.Views.SystemUiFlags.Fullscreen | (int)Android.Views.SystemUiFlags.ImmersiveSticky;
            // Re-applied on every resize, since these visibility flags are set on the window's
            // decor view and have to be set again to keep the bars hidden.
            Microsoft.Xna.Framework.Game.Activity.Window.DecorView.SystemUiVisibility = (Android.Views.SystemUiFlags)uiOptions;
#endif
            Graphics.PreferredBackBufferWidth = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Graphics.PreferredBackBufferHeight = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            Graphics.ApplyChanges();
        }
        protected override void LoadContent()
        {
            DefaultFont = Assets.GetSpriteFont("Noto-Small");

            Texture2D splash;

            // The same local receives each texture in turn; only the loads matter here, as splash
            // is never read.
            Assets.Load("images/localised/pj_masks_logo_en", out splash);
            Assets.Load("images/ui_bg_loot_1x", out splash);

            TextureAtlas preloaderTextures;
            // The preloader atlas is loaded up front, outside the manifest, since the loading
            // screen has to draw while the manifest is still being consumed.
            Assets.Load("images/pj_loading_1x", out preloaderTextures);
            IntroScene intro = new IntroScene();
            Scene.ShowScene(intro);

            Tracking.Track("game_launched", "language", Common.language);

            // The preloader is added to the scene list only once the intro signals next; loading
            // is switched on after a 0.1 second delay, so the preloader scene is in place before
            // Update starts pushing progress to it.
            intro.Signals.next.Add((sender, e) =>
            {
                Scene.RemoveAllScenes();
                intro.Visible = false;
                intro.Destroy();
                intro = null;
                // preloader is assigned further down in LoadContent; this runs later, when the
                // intro finishes, so it is set by then.
                Scene.AddScene(preloader, false);
                Utils.Delay(0.1f, () =>
                {
                    loading = true;
                });
            });
            Assets.Load("images/ui_loading_1x", out splash);
            // Must exist before the intro's next signal fires, because the handler above adds it
            // as a scene and Update calls OnLoaderProgress on it once loading is true.
            preloader = new PreloaderScene();

            manifest = new List<ManifestItem>() {
                new ManifestItem("images/pj_buttons_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_gameplay_assets_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_rocket_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_romeo_lab_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_level_select_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_results_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_character_select_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_helpscreens_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_menus_1x", AssetType.AtlasFile),
                new ManifestItem("images/pj_env_combined_bg_1x", AssetType.AtlasFile),

                new ManifestItem("images/ui_bg_menu_splash_1x", AssetType.ImageFile),
                new ManifestItem("images/level_select_bg_5x", AssetType.ImageFile),
                new ManifestItem("images/ui_bg_results_1x", AssetType.ImageFile),
				
                new ManifestItem("images/localised/game_title_cn", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_de", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_en", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_es", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_es-LA", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_fr", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_it", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_kr", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_pl", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_pt", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_ru", AssetType.ImageFile),
                new ManifestItem("images/localised/game_title_tr", AssetType.ImageFile),

                new ManifestItem("spine/char_select_0.4x", AssetType.SpineFile),
                new ManifestItem("lunagirl", "spine/lunagirl_0.4x", AssetType.SpineFile),
                new ManifestItem("romeo_pod", "spine/romeo_pod_ingame_0.2x", AssetType.SpineFile),
                new ManifestItem("romeo_robot", "spine/romeo_robot_ingame_0.25x", AssetType.SpineFile),
                new ManifestItem("pj_robot", "spine/pj_robot_0.25x", AssetType.SpineFile),
                new ManifestItem("lunagirl_menus", "spine/lunagirl_menus_0.25x", AssetType.SpineFile),
                new ManifestItem("romeo_robot_menu", "spine/romeo_robot_menu_0.25x", AssetType.SpineFile),
                new ManifestItem("romeo_ball_menu", "spine/romeo_ball_menu_0.2x", AssetType.SpineFile),
                new ManifestItem("reward_wheel", "spine/reward_wheel", AssetType.SpineFile),

                new ManifestItem("data/strings", AssetType.DataFile),

                new ManifestItem("data/themes/theme_boulder", AssetType.DataFile),
                new ManifestItem("data/themes/theme_crater", AssetType.DataFile),
                new ManifestItem("data/themes/theme_crystal", AssetType.DataFile),
                new ManifestItem("data/themes/theme_lunar", AssetType.DataFile),
                new ManifestItem("data/themes/theme_lunar_canyon", AssetType.DataFile),
                new ManifestItem("data/themes/theme_rocket", AssetType.DataFile),
                new ManifestItem("data/themes/theme_rocket_earth", AssetType.DataFile),

                new ManifestItem("data/levels", AssetType.DataFile),
                new ManifestItem("data/config", AssetType.DataFile),

                new ManifestItem("particles/particle_asteroid_explode_01", AssetType.DataFile),
				new ManifestItem("particles/particle_boulder_explode_01", AssetType.DataFile),
				new ManifestItem("particles/particle_crystal_cage_explode_01", AssetType.DataFile),
				new ManifestItem("particles/particle_damage_emitter_00", AssetType.DataFile),
				new ManifestItem("particles/particle_damage_emitter_end_explosion_00", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_pjrobot_race_win", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_results_loot_crate_full_00", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_results_star_stamp_00", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_rover_01", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_rover_offtrack_01", AssetType.DataFile),
				new ManifestItem("particles/particle_emitter_smoke_01", AssetType.DataFile),
				new ManifestItem("particles/particle_labtruck_dust_emitter_00", AssetType.DataFile),
				new ManifestItem("particles/particle_loot_crate_burst_open_00", AssetType.DataFile),
				new ManifestItem("particles/particle_new_level_attract_00", AssetType.DataFile),
				new ManifestItem("particles/particle_shrunken_rover_emitter_00", AssetType.DataFile),
				new ManifestItem("particles/particle_slime_burst_00", AssetType.DataFile),
				new ManifestItem("particles/particle_stars_menu_background_00", AssetType.DataFile),
				
                new ManifestItem("fonts/MidaRo-Small", AssetType.FontFile),
                new ManifestItem("fonts/MidaRo-Regular", AssetType.FontFile),
                new ManifestItem("fonts/MidaRo-Message", AssetType.FontFile),
                new ManifestItem("fonts/arial_regular_white_42", AssetType.BitmapFontFile),
                new ManifestItem("fonts/pj_regular_white_42", AssetType.BitmapFontFile),
                new ManifestItem("fonts/noto_sans_kr_42pt", AssetType.BitmapFontFile),
                new ManifestItem("fonts/midaro_reg_82", AssetType.BitmapFontFile),
                new ManifestItem("fonts/noto_sans_kr_32pt", AssetType.BitmapFontFile),
                new ManifestItem("fonts/noto_sans_sc_32pt", AssetType.BitmapFontFile),
                new ManifestItem("fonts/pj_masks_bold_32pt", AssetType.BitmapFontFile),

                new ManifestItem("audio/music/music_boss_fight_loop_01", AssetType.MusicFile),
                new ManifestItem("audio/music/music_follow_stealth_one_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_levels_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_levels_loop_01", AssetType.MusicFile),
                new ManifestItem("audio/music/music_loot_crate_reveal_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_navigate_race_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_race_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_results_loop_01", AssetType.MusicFile),
                new ManifestItem("audio/music/music_results_loop_02", AssetType.MusicFile),
                new ManifestItem("audio/music/music_rocket_race_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_settings_menu_loop_00", AssetType.MusicFile),
                new ManifestItem("audio/music/music_title_theme_00", AssetType.MusicFile),

                new ManifestItem("audio/sfx/music_finish_stage_complete_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/music_finish_stage_complete_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/music_finish_stage_complete_03", AssetType.SFXFile),
                new ManifestItem("audio/sfx/music_loot_crate_unlocked_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_amulet_boost_ready_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_amulet_emp_launch_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_amulet_icon_pickup_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_amulet_power_activates_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_falling_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_falling_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_land_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_land_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_land_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_land_03", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_land_04", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_launch_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_boulder_launch_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_btn_click_light_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_btn_rollover_light_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_crystal_counter_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_crystal_crumb_pickup_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_crystal_pickup_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_emp_hit_lunagirl_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_fizzle_ball_infected_loop_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_hit_fizzleball_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lootbox_icons_float_loop_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lootbox_lights_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lootbox_lights_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lootbox_lights_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lootbox_whir_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_lunagirl_fire_fizzleball_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_blink_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_blink_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_moves_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_moves_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_moves_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_moves_03", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_gogo_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_great_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_happy_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_hello_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_sigh_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_sigh_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_pjrobot_reaction_tutut_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_powerball_pickup_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ramp_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_results_star_reward_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_results_star_reward_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_results_star_reward_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_results_window_appear_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_idle_to_race", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_land", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_loop_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_loop_boost_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_loop_start_idle_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_race_to_boost", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rocket_zoom_off_to_earth", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_lab_drive_loop_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_lab_driveby_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_laser_attack_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_pod_impact_attack_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_pod_spin_attack_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeo_pod_spin_turn_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_03", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_04", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_romeorobot_runsteps_05", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_boost_loop_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_driveby_left_to_right", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_gravel_loop_layer_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_hit_obstacle_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_hit_obstacle_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_hit_shrink_slime_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_hit_shrinkray_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_idle_looping_02", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_idle_to_race_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_loop_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_powerboost_trigger_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_powerboost_trigger_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_race_to_boost_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_shrink_slime_resize_to_normal_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_rover_start_play_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_throw_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_btn_click_dead_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_btn_rollover_01", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_level_icon_appear_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_level_icon_locked_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_level_icon_pressed_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_level_icon_rollover_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_level_unlocked_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_lootbox_opening_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_lootbox_unlocking_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_rover_next_whoosh_00", AssetType.SFXFile),
                new ManifestItem("audio/sfx/sfx_ui_rover_upgrade_applied_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_catboy_activating_pjrovers_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_catboy_rocketmode_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_catboy_selected_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_catboy_supercatspeed_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_catboy_tothepj_rovers_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_en_midaro_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_gekko_eugh_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_gekko_selected_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_gekko_yeah_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_hahaha_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_hahaha_01", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_hahaha_02", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_hahaha_03", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_notfair_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_whaaa_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_lunagirl_whaaa_01", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_owlette_oof_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_owlette_selected_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_owlette_yeah_00", AssetType.SFXFile),
                new ManifestItem("audio/vo/vo_owlette_yess_00", AssetType.SFXFile),
								
								new ManifestItem("audio/vo/narrator/vo_rg_char_004_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_char_004_narrator_01c_tv", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_char_006_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_char_007_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_char_008_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_081_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_082_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_083_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_084_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_085_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_086_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_087_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_088_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_089_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_090_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_091_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_092_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_093_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_094_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_095_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_end_096_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_015_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_016_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_017_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_018_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_019_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_020_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_021_narrator_02a", AssetType.SFXFile),
								new ManifestItem("vo_rg_game_027_narrator_01a", Utils.Device.TV ? "audio/vo/narrator/vo_rg_game_027_narrator_01a_tv" : "audio/vo/narrator/vo_rg_game_027_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_029_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_030_narrator_01c", AssetType.SFXFile),
								new ManifestItem("vo_rg_game_035_narrator_01a", Utils.Device.TV ? "audio/vo/narrator/vo_rg_game_035_narrator_01a_tv" : "audio/vo/narrator/vo_rg_game_035_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_043_narrator_02b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_044_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_045_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_046_narrator_02a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_047_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_048_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_049_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_050_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_051_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_052_narrator_01b", AssetType.SFXFile),
								new ManifestItem("vo_rg_game_053_narrator_01a", Utils.Device.TV ? "audio/vo/narrator/vo_rg_game_053_narrator_01a_tv" : "audio/vo/narrator/vo_rg_game_053_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_054_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_055_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_056_narrator_02a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_057_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_058_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_059_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_060_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_061_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_062_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_063_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_064_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_065_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_066_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_068_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_069_narrator_02a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_070_narrator_03b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_071_narrator_02c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_072_narrator_03b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_073_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_074_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_075_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_076_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_077_narrator_01b", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_078_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_079_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_game_080_narrator_01c", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_level_009_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_level_014_narrator_01a", AssetType.SFXFile),
								new ManifestItem("audio/vo/narrator/vo_rg_splash_001_narrator_02b", AssetType.SFXFile),
                new ManifestItem("audio/vo/narrator/vo_rg_splash_002_narrator_01a", AssetType.SFXFile),
                };

            // Level tracks are queued as data/levels/level1 through level36, matching the "level"
            // + number key that SetLevel reads; raising the level count in data/levels without
            // raising this bound leaves SetLevel with no track data for the extra levels.
            for (int i = 1; i <= 36; i++)
            {
                manifest.Add(new ManifestItem("data/levels/level" + i.ToString(), AssetType.DataFile));
            }

            // loadTotal must be captured after the level files are appended and before any loading
            // starts, because Update derives progress from how far manifest.Count has dropped
            // below it; a zero total would make the progress division produce NaN.
            loadTotal = manifest.Count;
        }

        protected override void Update(GameTime gameTime)
        {
            // Back button or Escape prefers the current BackAction; the app is minimised only when
            // no back handler is set, and the press does nothing if neither is set. Only the frame
            // the press starts counts, so holding it doesn't pause and resume on alternate frames.
            bool back = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            if (back && !backDown)
            {
                if (BackAction != null)
                {
                    BackAction();
                }
                else if (MinimizeAction != null)
                {
                    MinimizeAction();
                }
            }
            backDown = back;

            base.Update(gameTime);

            // preloader is only touched while loading is true, which is set only after it has been
            // added as a scene.
            if (loading) {
                // Fraction of the manifest already consumed: items are removed from manifest as
                // they load, so progress runs from 0 to 1. Example: loadTotal 300 with 75 still
                // queued gives (300 - 75) / 300 = 0.75.
                loadProgress = ((float)(loadTotal - manifest.Count)) / (float)loadTotal;
                preloader.OnLoaderProgress(loadProgress);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public void SetLevel(int levelNumber)
        {
            // levelNumber is 1-based while the "data" array is 0-based, so level 1 reads element
            // 0; a number of 0 or above the array length throws.
            JObject levelData = (JObject)((JArray)Assets.GetJson("levels")["data"])[levelNumber - 1];
            // Track data is looked up by "level" + levelNumber, the key the manifest loop
            // registered, and must be loaded before this call.
            JObject trackData = (JObject)Assets.GetJson("level" + levelNumber);
            Common.level = new LevelData();
            Common.level.ID = (int)levelData["id"];
            Common.level.Track = (string)levelData["track"];
            Common.level.Mode = (string)levelData["mode"];
            Common.level.Locked = (bool)levelData["locked"];
            Common.level.Villain = (string)levelData["villain"];
            var defaultSec = (JArray)levelData["default_sections"];
            var sect = (JArray)levelData["sections"];
            Common.level.DefaultSections = defaultSec.ToObject<string[]>();
            Common.level.Sections = sect.ToObject<string[]>();  
            Common.level.Menu = (bool)levelData["menu"];
            JToken wall = levelData["wall"];
            // Wall is packed as a fixed three-slot array in the order distance, height, step; code
            // reading Wall by index depends on this order.
            Common.level.Wall = new int[3];
            Common.level.Wall[0] = (int)wall["distance"];
            Common.level.Wall[1] = (int)wall["height"];
            Common.level.Wall[2] = (int)wall["step"];
            Common.level.MaxScore = (int)levelData["max_score"];
            Common.level.ScoreScale = (int)levelData["score_scale"];
            // speed_offset is optional in the level JSON and falls back to 0; every other field
            // read here is required, and a missing one makes its cast throw.
            if (levelData.ContainsKey("speed_offset"))
            {
                Common.level.SpeedOffset = (float)levelData["speed_offset"];
            }
            else
            {
                Common.level.SpeedOffset = 0;
            }
            // The raw JSON is kept as well, so fields not copied into LevelData can still be read
            // from it.
            Common.level.Data = levelData;
            Common.track = trackData;
            Common.themeId = (string)trackData["theme"];
        }

        public void RecalculateBounds()
        {
            // Centres a rectangle with the target aspect ratio horizontally. Its width is the
            // window height times the ratio, and X is half the gap between the scaled virtual
            // width and that width; Y and height come from the viewport.
            RendererBounds = new Rectangle((int)((VirtualScreenDimensions.Width * ScreenScale.X - Window.ClientBounds.Height * VirtualScreenDimensions.TargetAspectRatio) * 0.5f), GraphicsDevice.Viewport.Bounds.Y, (int)(Window.ClientBounds.Height * VirtualScreenDimensions.TargetAspectRatio), GraphicsDevice.Viewport.Bounds.Height);
        }

        public bool UseNoto() {
            // Only the "cn" and "kr" language codes select the Noto fonts; any other code,
            // including an unset language, returns false.
            return Common.language == "cn" || Common.language == "kr";
        }

        public int GetLeftEdge() {
            // Converts the window width into virtual units via ScreenScale.Y and centres it on the
            // 1664-wide virtual screen. Example: a window 2000 px wide at scale 1.0 gives (1664 -
            // 2000) * 0.5 = -168, so the visible area starts left of virtual x = 0.
            return (int)((VirtualScreenDimensions.Width - (Window.ClientBounds.Width / ScreenScale.Y)) * 0.5f);
        }
        public int GetRightEdge() {
            // Mirror of GetLeftEdge: with a 2000 px window at scale 1.0 this gives (1664 + 2000) *
            // 0.5 = 1832.
            return (int)((VirtualScreenDimensions.Width + (Window.ClientBounds.Width / ScreenScale.Y)) * 0.5f);
        }

        public override void OnLoadingComplete() {
            // The language is taken from the save only once loading finishes, so until then
            // Common.language keeps its default, which is the value sent with the game_launched
            // event.
            Common.language = Common.save.language;
            // config and strings are queued in the manifest as data/config and data/strings and
            // are looked up here by base name; App.Init runs last so it sees both.
            Common.config = (JObject)Assets.GetJson("config");
            Common.copy = (JObject)Assets.GetJson("strings");
            App.Init();
        }
    }
}
