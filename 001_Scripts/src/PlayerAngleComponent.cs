/*
 * Keeps a light on the player, 0.2 higher in y and 0.2 further in z, turned about y toward the
 * player's attack direction; Start finds the object named Player and sets the intensity to 0.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;



public class PlayerAngleComponent : Template
{
  GameObject playerGO;
  float timer;
  public PlayerAngleComponent(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    timer = 0;
    playerGO = GOList.FindGameObjectName("Player");
    Light.SetIntensity(goId, 0);

  }
  public override void Update()
  {
    if (playerGO != null)
    {
      // While attacking, the light keeps its last position and rotation.
      if (PlayerControllerComponent.GetCurrState() != ePlayerState.Attack)
      {
        timer += Time.deltaTime;
        if (PlayerControllerComponent.AimedObject && !PlayerControllerComponent.GrabbingObject)
        {
          Light.SetIntensity(goId, 0);
        }
        else
        {
          Light.SetIntensity(goId, 0);
        }
        Vector3 newPos = new Vector3(playerGO.transform.position.x, playerGO.transform.position.y + 0.2f, playerGO.transform.position.z + 0.2f);

        transform.position = newPos;

        Vector2 targetDir = PlayerControllerComponent.StaticAttackDirection().Normalize() * 1;
        // Direction (1,0) gives 180 + 180 = 360 and (0,1) gives -90 + 180 = 90, so the angle lies
        // in (0, 360].
        transform.rotation = new Vector3(0.0f, (float)Math.Atan2(-targetDir.y, -targetDir.x) / (float)Math.PI * 180f + 180, 0.0f);
      }
    }
  }
}
