/*
 * Places its object at the player's position, 0.75 further along z, every frame, using the object
 * named Player found in Start; with no such object it does not move.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class PlayerSmoke : Template
{
  GameObject playerGO;
  private float blinkTimer = 0.0f;

  public PlayerSmoke(UInt32 e) : base(e) { }

  public override void Start()
  {
    blinkTimer = 0.0f;
    playerGO = GOList.FindGameObjectName("Player");
  }


  public override void Update()
  {
    if (playerGO != null)
    {
      Vector3 newPos = new Vector3(playerGO.transform.position.x, playerGO.transform.position.y, playerGO.transform.position.z + 0.75f);
      transform.position = newPos;
    }
  }
}
