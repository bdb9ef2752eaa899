/*
 * Animates a randomly placed UI particle whose behaviour depends on mode. Reset draws a random
 * speed, a position of roughly 0 to 1 on each axis and a mode-specific scale. Update then moves
 * and reshapes the transform every frame by amounts scaled with randSpeed and frame time. When
 * either scale axis has gone below zero, the Fast, Slow and Static modes call Reset again so the
 * particle respawns, while GameSplat instead parks it at (99, 99). GameSplat also drives two
 * widget cutoffs from timer over bleedTimer, which Start and Reset set before Update reads them.
 */
using System;

public class UIParticleComponent : Template
{
    public enum ParticleState
    {
        Fast,
        Slow,
        Static,
        GameSplat
    }
    public ParticleState mode;

    /// <summary>
    /// One generator per instance, reused by every draw in Reset.
    /// </summary>
    Random rand = new Random();

    public float Speed = 1.0f;

    private float randSpeed = 1.0f;

    public float moveAmount = 0.03f;

    /// <summary>
    /// timer counts scaled seconds since the last Reset. bleedTimer is the time the GameSplat
    /// cutoffs take to reach 1, and it is only set for GameSplat.
    /// </summary>
    private float timer = 0.0f, bleedTimer = 0.0f;

    public UIParticleComponent(uint e) : base(e)
    { }
    public override void Start()
    {
        bleedTimer = 0.0f;
        timer = 0.0f;
        Reset();
    }
    public override void Update()
    {
        // The check runs before this frame's change, so a particle whose scale crossed zero last
        // frame respawns at the start of this one.
        if (transform.scale.x < 0 || transform.scale.y < 0)
        {
            if (mode != ParticleState.GameSplat)
            {
                Reset();
            }
            else
            {
                // GameSplat never respawns itself. Moving it far outside the 0 to 1 range takes it
                // out of that area while its scale keeps shrinking.
                Vector3 pos;
                pos.x = 99.0f;
                pos.y = 99.0f;
                pos.z = 1.0f;

                transform.position = pos;
            }
        }

        timer += Time.deltaTime;

        Vector3 targetPos;
        Vector3 targetScale;
        switch (mode)
        {
            // Fast falls at 25 times randSpeed per second while narrowing and stretching, so
            // randSpeed 0.1 moves it 2.5 units per second.
            case ParticleState.Fast:
                targetPos.x = transform.position.x;
                targetPos.y = transform.position.y - (randSpeed * 25.0f * Time.deltaTime);
                targetPos.z = transform.position.z;

                targetScale.x = transform.scale.x - (randSpeed * (Time.deltaTime));
                targetScale.y = transform.scale.y + (randSpeed * (Time.deltaTime));
                targetScale.z = transform.scale.z;

                transform.scale = targetScale;
                transform.position = targetPos;
                break;

            case ParticleState.Slow:
                targetPos.x = transform.position.x;
                targetPos.y = transform.position.y - (randSpeed * 2.0f * Time.deltaTime);
                targetPos.z = transform.position.z;

                targetScale.x = transform.scale.x - (randSpeed * (Time.deltaTime) / 2.0f);
                targetScale.y = transform.scale.y + (randSpeed * (Time.deltaTime) / 2.0f);
                targetScale.z = transform.scale.z;

                transform.scale = targetScale;
                transform.position = targetPos;

                break;
            case ParticleState.Static:

                targetPos.x = transform.position.x;
                targetPos.y = transform.position.y;
                targetPos.z = transform.position.z;

                targetScale.x = transform.scale.x - (randSpeed * (Time.deltaTime));
                targetScale.y = transform.scale.y - (randSpeed * (Time.deltaTime));
                targetScale.z = transform.scale.z;

                transform.scale = targetScale;
                transform.position = targetPos;
                break;

            case ParticleState.GameSplat:

                targetPos.x = transform.position.x;
                targetPos.y = transform.position.y;
                targetPos.z = transform.position.z;

                targetScale.x = transform.scale.x - (randSpeed / 20.0f * (Time.deltaTime));
                targetScale.y = transform.scale.y - (randSpeed / 20.0f * (Time.deltaTime));
                targetScale.z = transform.scale.z;

                // With bleedTimer 4, at timer 2 the ratio is 0.5, so cutoff 0 is held at its 0.8
                // floor and cutoff 1 is 0.5. Both reach 1 after 4 seconds.
                UI.Widget_SetCutoff(goId, 0, MathHelper.Clamp(timer/bleedTimer, 0.8f, 1.0f));
                UI.Widget_SetCutoff(goId, 1, MathHelper.Clamp(timer/bleedTimer, 0.0f, 1.0f));

                transform.scale = targetScale;

                transform.scale = targetScale;
                transform.position = targetPos;
                break;
        }
            
            
    }
    public void Reset()
    {
        // Restarting timer here also restarts the GameSplat cutoff ramp.
        timer = 0.0f;
        Vector3 pos;
        Vector3 targetScale = new Vector3();
        switch (mode)
        {
            case ParticleState.Fast:
                // System.Random.Next excludes its upper bound, so draws of 1 to 9 give randSpeed
                // 0.1 to 0.5. The position draws of -100 to 99 give 0 to 0.995.
                randSpeed = (float)(rand.Next(1, 10) / 20.0f) + 0.05f;
                pos.x = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.y = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.z = 1.0f;
                // x starts between about 0.011 and 0.021 and y between 0.33 and 0.575, so x
                // reaches zero first. For the narrowest draw at randSpeed 0.1 that takes about
                // 0.11 seconds.
                targetScale.x = ((float)(rand.Next(50, 100) / 400.0f + 0.005f))/12;
                targetScale.y = (float)(rand.Next(50, 100) / 200.0f + 0.08f);
                targetScale.z = 1.0f;

                transform.position = pos;
                transform.scale = targetScale;
                break;

            case ParticleState.Slow:
                // Draws of 1 to 99 give randSpeed 0.055 to 0.545.
                randSpeed = (float)(rand.Next(1, 100) / 200.0f) + 0.05f;
                pos.x = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.y = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.z = 1.0f;
                targetScale.x = ((float)(rand.Next(5, 10) / 40.0f + 0.005f))/1.5f;
                targetScale.y = (float)(rand.Next(5, 10) / 20.0f) / 0.7f;
                targetScale.z = 1.0f;

                transform.position = pos;
                transform.scale = targetScale;
                break;
            case ParticleState.Static:
                randSpeed = (float)(rand.Next(1, 10) / 20.0f) + 0.05f;
                pos.x = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.y = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.z = 1.0f;
                // y is drawn separately but divided by 0.3, so it starts at about 0.172 or more
                // while x is at most about 0.085. Both shrink at the same rate, so x always goes
                // negative first.
                targetScale.x = (float)(rand.Next(5, 10) / (120.0f) + 0.01f);
                targetScale.y = (float)((float)(rand.Next(5, 10) / (120.0f) + 0.01f)) / 0.3f;
                targetScale.z = 1.0f;

                transform.position = pos;
                transform.scale = targetScale;
                break;
            case ParticleState.GameSplat:
                // Sets the ramp length that Update divides timer by. The cutoffs go back to 1.0
                // and 0.05 before the ramp restarts.
                bleedTimer = 4.0f;
                randSpeed = (float)(rand.Next(1, 10) / 20.0f) + 0.005f;
                UI.Widget_SetCutoff(goId, 0, 1.0f);
                UI.Widget_SetCutoff(goId, 1, 0.05f);
                pos.x = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.y = (float)(rand.Next(-100, 100) / 200.0f) + 0.5f;
                pos.z = 1.0f;
                // The same value, 0.4225 to 0.7475, is used on both axes. With a shrink rate of
                // randSpeed over 20, a splat takes from about 18 to about 270 seconds to reach
                // zero.
                targetScale.x = ((float)(rand.Next(5, 10) / 40.0f + 0.005f))*3.25f;
                targetScale.y = targetScale.x;
                targetScale.z = 1.0f;

                Vector3 rot;
                rot.x = transform.rotation.x;
                rot.y = transform.rotation.y;
                // Only z gets a random whole number from 0 to 359; the x and y rotation are kept.
                rot.z = (float)(rand.Next(0, 360));
                transform.rotation = rot;

                transform.position = pos;
                transform.scale = targetScale;
                break;
        }



    }
}
