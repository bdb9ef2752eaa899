/*
 * Scene light that tracks what stands in it and can be broken by thrown objects. Trigger callbacks
 * keep a per-light count, inTrigCount, alongside the mInLight counters on the player, enemies and
 * throwables. Counts are added on entry only while the light is on, and released on exit or, once
 * the light is off, on later overlap frames. A non-priest light breaks when a thrown object
 * overlaps it within 2 units of gameplayPos, and Update then breaks the parent destructible once
 * every count is released. A priest light goes out when its parent enemy dies.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightComponentCS : Template
{
  /// <summary>
  /// When true the light needs a Component_Enemy parent and goes out when that enemy dies; when
  /// false it looks for a destructible parent instead.
  /// </summary>
  public bool IsOnPriest = false;

  public float LightDistance = 0;
  bool m_IsBroken;
  float breakableDistance = 2.0f;
  float breakableSqrDistance = 0.0f;
  /// <summary>
  /// LightInit is the intensity read in Start; LightCurrent oscillates around it and only feeds the
  /// player-entry threshold.
  /// </summary>
  float LightInit = 1.0f, LightCurrent = 1.0f;
  public float LerpIntensity = 1;
  float lerpTimer = 0.0f;
  public bool isOn = true;
  /// <summary>
  /// Centre of the break test, paint and enemy ping, in the x-y plane with z 0; zero at Start means
  /// unset.
  /// </summary>
  public Vector3 gameplayPos = new Vector3(0, 0, 0);
  /// <summary>
  /// Counted player, enemy and throwable overlaps; a broken light breaks its destructible only
  /// after this returns to 0.
  /// </summary>
  int inTrigCount = 0;

  Component_Enemy parentEnemComp = null;

  private Component_Destructible destrComp = null;


  // flicker
  float m_TotalFlickerTimer = 0.0f;
  /// <summary>
  /// Time until the next flicker toggle; m_flick says whether the light is currently blanked.
  /// </summary>
  float m_NextFlickerTimer = 0.0f;
  bool m_flick = false;
  private float defIntensity = 0.0f;

  // 2d vars
  private float m_LightOnIntensity = 45f;

  public LightComponentCS(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    // goId 5000 and parent 5000 are treated as "no object". Start stops early and the light keeps
    // its defaults; a priest light under parent 5000 is also deactivated.
    if (goId == 5000)
      return;

    // A zero gameplayPos takes this light's own world x and y; LightPropCSComponent can write a
    // child's position here instead.
    if (gameplayPos == Vector3.ZERO)
    {
      gameplayPos.x = transform.globalPosition.x;
      gameplayPos.y = transform.globalPosition.y;
      gameplayPos.z = 0;
    }

    m_IsBroken = false;

    //get initial info data here
    m_IsBroken = false;
    lerpTimer = 0;
    LightCurrent = LightInit = Light.GetIntensity(goId);
    LightDistance = Light.GetDistance(goId);
    inTrigCount = 0;
    // Squared once so break tests compare squared distances: the default 2.0 gives 4.0.
    breakableSqrDistance = breakableDistance * breakableDistance;

    GameObject parentGO = GOList.GetGo(transform.GetParent());

    if (parentGO.goId == 5000)
    {
      if (IsOnPriest)
        transform.isActive = false; //disable light, not parented to priest
      return;
    }

    // A priest light without a Component_Enemy parent is deactivated, so its Update returns at
    // once.
    if (IsOnPriest)
    {
      if (parentGO.HasComponent<Component_Enemy>())
      {
        parentEnemComp = parentGO.GetComponent<Component_Enemy>();
      }
      if (parentEnemComp == null)
      {
        transform.isActive = false; //disable light, not parented to priest
        Debug.Log("priest light cannot get enemy component");
      }
    }
    else
    {
      // Without a destructible parent destrComp stays null and Update never breaks anything.
      if (parentGO.HasComponent<Component_Destructible>())
      {
        destrComp = parentGO.GetComponent<Component_Destructible>();
        if (destrComp == null)
          throw new AccessViolationException("Light: Missing Destructible Component");
      }
    }
    defIntensity = Light.GetIntensity(goId);

  }

  public override void Update()
  {
    if (!transform.isActive)
      return;

    if (!isOn)
      SetIntensity(0);

    if (IsOnPriest)
    {
      if (parentEnemComp.GetCurrentState() == eEnemyState.Dead)
      {
        isOn = false;
        transform.isActive = false;
      }
    }

    if (isOn)
    {
      //light is on, do some tweennings for lights
      lerpTimer += Time.deltaTime;
      // With LightInit 1 and LerpIntensity 1 this swings from -9 to 11 with period pi seconds; the
      // light itself is driven at m_LightOnIntensity.
      LightCurrent = LightInit + (float)Math.Cos(lerpTimer * 2) * 10 * LerpIntensity;
      SetIntensity(m_LightOnIntensity);
    }
    else
    {
      // Off: the light stays dark, and a broken light waits for every count to be released, then
      // breaks its destructible and deactivates.
      if (inTrigCount == 0)
      {
        SetIntensity(0);

        if (destrComp == null)
          return;

        if (m_IsBroken)
        {
          destrComp.BreakDestructible();
          transform.isActive = false;
        }
      }
    }
  }

  public void SetIntensity(float intensity)
  {
    Light.SetIntensity(goId, intensity);
  }

  public float GetLightDistance()
  {
    return LightDistance;
  }

  //duplicate function if lights are off or on first before adding to how alert enemy
  public override void OnTriggerEnter(UInt32 other)
  {
    // Counted only while on; the chain is exclusive, and a player is counted only while
    // LightCurrent exceeds 0.1.
    if (isOn)
    {
      if (LightCurrent > 0.1f && HasComponent<PlayerControllerComponent>(other))
      {
        Debug.Log("[[[[[ LIGHT: PLAYER HAS ENTERED");
        PlayerControllerComponent.mInLight += 1;
        inTrigCount += 1;
      }
      else if (HasComponent<Component_Enemy>(other))
      {
        Component_Enemy enemyComp = GetComponent<Component_Enemy>(other);
        enemyComp.mInLight += 1;
        inTrigCount += 1;
      }
      else if (HasComponent<Component_Throwable>(other))
      {
        Component_Throwable comp = GetComponent<Component_Throwable>(other);
        comp.mInLight += 1;
        inTrigCount += 1;
      }
    }
  }

  public override void OnTriggerUpdate(UInt32 other)
  {
    if (isOn)
    {
      // Each overlapping frame raises the player and light counts to at least 1, recovering an
      // entry the threshold skipped.
      if (HasComponent<PlayerControllerComponent>(other))
      {
        if (PlayerControllerComponent.mInLight <= 0)
          PlayerControllerComponent.mInLight = 1;
        if (inTrigCount <= 0)
          inTrigCount = 1;
      }

      // Only non-priest lights can break, and the tests run every frame an object overlaps.
      if (!IsOnPriest && HasComponent<Component_Throwable>(other))
      {
        Component_Throwable comp = GetComponent<Component_Throwable>(other);
        BreakLightFunction(comp);
      }
      else if (!IsOnPriest && HasComponent<Component_Enemy>(other))
      {
        Component_Enemy comp = GetComponent<Component_Enemy>(other);
        BreakLightFunction(comp);
      }
    }
    else
    {
      // While off, each overlap frame releases one count for an object still inside, clamped at 0,
      // so Update need not wait for objects to leave.
      if (inTrigCount > 0)
      {
        if (HasComponent<PlayerControllerComponent>(other))
        {
          Debug.Log("[[[[[ LIGHT: PLAYER HAS LEFT");
          if (PlayerControllerComponent.mInLight > 0)
            PlayerControllerComponent.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
        else if (HasComponent<Component_Enemy>(other))
        {
          Component_Enemy enemyComp = GetComponent<Component_Enemy>(other);
          if (enemyComp.mInLight > 0)
            enemyComp.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
        else if (HasComponent<Component_Throwable>(other))
        {
          Component_Throwable comp = GetComponent<Component_Throwable>(other);
          if (comp.mInLight > 0)
            comp.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
      }
    }
  }

  public override void OnTriggerExit(UInt32 other)
  {
    // Exit releases the count in either state; the clamps stop counters going below 0 after an
    // earlier release.
    if (isOn)
    {
      if (HasComponent<PlayerControllerComponent>(other))
      {
        Debug.Log("[[[[[ LIGHT: PLAYER HAS LEFT");
        if (PlayerControllerComponent.mInLight > 0)
          PlayerControllerComponent.mInLight -= 1;
        if (inTrigCount > 0)
          inTrigCount -= 1;
      }
      else if (HasComponent<Component_Enemy>(other))
      {
        Component_Enemy enemyComp = GetComponent<Component_Enemy>(other);
        if (enemyComp.mInLight > 0)
          enemyComp.mInLight -= 1;
        if (inTrigCount > 0)
          inTrigCount -= 1;
      }
      else if (HasComponent<Component_Throwable>(other))
      {
        Component_Throwable comp = GetComponent<Component_Throwable>(other);
        if (comp.mInLight > 0)
          comp.mInLight -= 1;
        if (inTrigCount > 0)
          inTrigCount -= 1;
      }
    }
    else
    {
      if (inTrigCount > 0)
      {
        if (HasComponent<PlayerControllerComponent>(other))
        {
          Debug.Log("[[[[[ LIGHT: PLAYER HAS LEFT");
          if (PlayerControllerComponent.mInLight > 0)
            PlayerControllerComponent.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
        else if (HasComponent<Component_Enemy>(other))
        {
          Component_Enemy enemyComp = GetComponent<Component_Enemy>(other);
          if (enemyComp.mInLight > 0)
            enemyComp.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
        else if (HasComponent<Component_Throwable>(other))
        {
          Component_Throwable comp = GetComponent<Component_Throwable>(other);
          if (comp.mInLight > 0)
            comp.mInLight -= 1;
          if (inTrigCount > 0)
            inTrigCount -= 1;
        }
      }
    }

  }
  public bool IsOn()
  {
    return isOn;
  }

  public void SetLightOn(bool lightOn = true)
  {
    isOn = lightOn;
  }

  public Component_Destructible GetDestrComp()
  {
    return destrComp;
  }

  /// <summary>
  /// Breaks only for a thrown throwable strictly within breakableDistance of gameplayPos in x-y:
  /// offset (1,1) gives 2 &lt; 4 and breaks, (2,0) gives 4 and does not. A break stops the
  /// throwable, pings enemies within LightDistance and marks the light off and broken.
  /// </summary>
  public void BreakLightFunction(Component_Throwable throwable)
  {
    Vector3 throwablePos = new Vector3(throwable.transform.globalPosition.x, throwable.transform.globalPosition.y, 0.0f);
    if (throwable.mThrown && Vector3.GetSquaredDistance(throwablePos, gameplayPos) < breakableSqrDistance)
    {
      Debug.Log("BROKE THE LIGHT");

      Audio.PlaySfx(goId, "GlassPop");
      CameraControllerComponent.AddScreenshake(2f);
      Render.PaintArea(gameplayPos,
        new Vector3(0.1f, 0.0f, 0.375f), 10);
      throwable.SetRigidBodyVelocity(Vector2.ZERO);

      GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>()
        .PingAllConfusedResponse(gameplayPos, LightDistance, 100, 0.0f, 0.0f);

      isOn = false;
      m_IsBroken = true;
    }
  }

  public void BreakLightFunction(Component_Enemy enemyComp)
  {
    // As the throwable version, but only for a thrown enemy in the Throwable state, which also
    // takes 1 damage.
    if (enemyComp.GetCurrentState() == eEnemyState.Throwable)
    {
      Vector3 enemyPos = new Vector3(enemyComp.transform.globalPosition.x, enemyComp.transform.globalPosition.y, 0.0f);
      if (enemyComp.mThrown && Vector3.GetSquaredDistance(enemyPos, gameplayPos) < breakableSqrDistance)
      {
        enemyComp.DealDamage(1);
        Debug.Log("BROKE THE LIGHT");

        Audio.PlaySfx(goId, "GlassPop");
        CameraControllerComponent.AddScreenshake(2f);
        Render.PaintArea(gameplayPos,
          new Vector3(0.1f, 0.0f, 0.375f), 10);
        enemyComp.SetRigidBodyVelocity(Vector2.ZERO);

        GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>()
          .PingAllConfusedResponse(gameplayPos, LightDistance, 100, 0.0f, 0.0f);

        isOn = false;
        m_IsBroken = true;
      }
    }
  }

  public void FlickerFB(float duration)
  {
    m_TotalFlickerTimer = duration;
  }

  private void FlickerUpdate()
  {
    if (m_TotalFlickerTimer > 0)
    {
      float deltaTime = Time.deltaTime;
      m_TotalFlickerTimer -= deltaTime;

      if (m_NextFlickerTimer > 0)
      {
        m_NextFlickerTimer -= deltaTime;
      }
      else
      {
        Random rnd = new Random();
        // rnd.Next(6, 8) gives 6 or 7, so the light toggles between 0 and defIntensity every 0.6
        // or 0.7 seconds.
        m_NextFlickerTimer = rnd.Next(6, 8) / 10f;

        if (m_flick)
        {
          m_flick = false;
          Light.SetIntensity(goId, defIntensity);
        }
        else
        {
          m_flick = true;
          Light.SetIntensity(goId, 0);
        }
      }
    }

    else
    {
      if (m_flick)
        m_flick = false;
      if (Light.GetIntensity(goId) != defIntensity)
        Light.SetIntensity(goId, defIntensity);
    }
  }
}
