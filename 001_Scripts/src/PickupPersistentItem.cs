/*
 * Pickup that spins until the player is within 1.5 units, then is drawn toward the player;
 * touching the player plays a sound, heals them by 100 and destroys the pickup.
 */
using System;
using System.Runtime.CompilerServices;

public class PickupPersistentItem : Template
{
  bool move = true;
  bool absorbed = false;
  float absorbSpeed = 0;
  float rotationSpd = 300;
  float tiltAmt = 12;

  public PickupPersistentItem(UInt32 e) : base(e) { }

  public override void Start()
  {
    absorbed = false;
    move = true;
    transform.scale = new Vector3(0.35f, 0.35f, 0.35f);
    // Start angles come from the x position: x = 4.5 gives a y turn of 45 and a z tilt of
    // 12*cos(4.5), about -2.5.
    transform.rotation += new Vector3(0.0f, (transform.position.x * 10) % 360, (float)(tiltAmt * Math.Cos(transform.position.x)));
  }

  public override void Update()
  {
    // multi = clamp(10 - distance, 0, 10): 8.5 at 1.5 units and 0 at 10 or more, so the pull
    // builds faster up close.
    float multi = MathHelper.Clamp(10 - ((transform.position - PlayerControllerComponent.position).GetMagnitude()), 0, 10);
    if (absorbed)
    {
      absorbSpeed += Time.deltaTime * multi;
      transform.position = MathHelper.Lerp(transform.position, PlayerControllerComponent.position, Time.deltaTime * absorbSpeed);
    }
    else
    {
      if ((transform.position - PlayerControllerComponent.position).GetMagnitude() < 1.5f)
        absorbed = true;
      transform.rotation += new Vector3(0, rotationSpd, 0) * Time.deltaTime;
      if (transform.rotation.y > 360)
      {
        transform.rotation -= new Vector3(0, 360, 0);
      }
    }
  }


  public override void OnTriggerEnter(UInt32 other)
  {
    if (HasComponent<PlayerControllerComponent>(other))
    {
      PlayerControllerComponent player = GOList.GetGo(other).GetComponent<PlayerControllerComponent>();

      Audio.Play1Shot("Sounds/SFX/UI Sounds/UI_HoverOverButton.oga");

      absorbed = true;

      player.HealPlayer(100);
      Destroy(goId);
    }
  }
}
