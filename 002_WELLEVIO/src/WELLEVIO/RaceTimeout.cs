/*
 * Shows a 3-2-1 countdown sprite over a looping engine idle sound, then fades out, plays the go
 * sounds and calls back. Start resets state and drives a chain of tweens that Update must advance.
 * Paused both freezes those tweens and stops or restarts the idle loop. Reset cancels everything
 * without calling back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class RaceTimeout : Container
    {
        public bool Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                _paused = value;
                
                // Pausing stops the idle loop; unpausing starts a new looping instance only if one
                // existed, so it stays silent before Start, after Reset and after the countdown.
                if(_paused == true){
                    if(idleSFX != null){
                        idleSFX.Stop();
                    }
                }
                else{
                    if(idleSFX != null){
                        idleSFX = Audio.PlaySound(idleSoundName, true);
                    }
                }
            }
        }
        bool _paused = false;
        
        /// <summary>
        /// The current count. It indexes textures as time - 1, so it stays between 1 and 3 while
        /// Play runs.
        /// </summary>
        int time = 3;
        TextureRegion2D[] textures;

        Tweener tweener = new Tweener();
        Sprite view;

        public string idleSoundName = "sfx_rover_idle_looping_02";
        public string raceSoundName = "sfx_rover_idle_to_race_00";
        private SoundEffectInstance idleSFX;

        public RaceTimeout()
        {
            Visible = false;

            textures = new TextureRegion2D[] {
                Game.Instance.Assets.GetTextureRegion("countdown_1"),
                Game.Instance.Assets.GetTextureRegion("countdown_2"),
                Game.Instance.Assets.GetTextureRegion("countdown_3")
            };

            view = new Sprite(textures[0]);
            view.SetAnchor(0.5f);
            AddChild(view);
        }

        public void Update(float deltaTime)
        {
            if (Paused == false)
                tweener.Update(deltaTime);
        }

        /// <summary>
        /// Each digit waits 80 and then scales from 0 to 1 over 440 with BackOut, so three digits
        /// take 1560. The fade-out adds 440, giving about 2000 before callback runs.
        /// </summary>
        public void Start(Action callback)
        {
            Reset();

            Visible = true;
            view.Alpha = 1;

            idleSFX = Audio.PlaySound(idleSoundName, true);

            Play();

            void Play()
            {
                // A time of 3 shows textures[2] (countdown_3) first, counting down to textures[0].
                view.TextureRegion = textures[time - 1];
                view.SetScale(0);

                tweener.TweenTo(view, a => a.Scale, new Vector2(1, 1), 440, 80)
                    .Easing(EasingFunctions.BackOut)
                    .OnEnd(() => {
                        time = time - 1;

                        if (time > 0) {
                            Play();
                        } else {
                            tweener.TweenTo(view, a => a.Alpha, 0, 440, 0)
                                .Easing(EasingFunctions.QuadraticInOut)
                                .OnEnd(() => {
                                    Visible = false;
                                    Audio.PlayOneShot(raceSoundName);
                                    Audio.PlayOneShot("sfx_pjrobot_reaction_gogo_00");
                                    // idleSFX is nulled so that a later unpause does not restart
                                    // the idle loop.
                                    idleSFX.Stop();
                                    idleSFX = null;
                                    callback();
                                });
                        }
                    });
            }
        }

        public void Reset()
        {
            time = 3;
            Visible = false;
            // Cancelling drops the pending tween chain, so a Start interrupted by Reset never
            // calls its callback.
            tweener.CancelAll();

            if(idleSFX != null){
                idleSFX.Stop();
                idleSFX = null;
            }
        }

        /// <summary>
        /// Unlike Reset, this keeps the instance, so setting Paused to false afterwards starts the
        /// loop again.
        /// </summary>
        public void StopAudio()
        {
            if(idleSFX != null){
                idleSFX.Stop();
            }
        }
    }
}
