/*
 * Spawns enemies from a queue of spawn requests while the destructible object it sits under is
 * unbroken. Start finds the Enemy_Manager and the parent's Component_Destructible, registers this
 * spawner with the manager, and primes the cooldown. AddSpawn queues requests, and Update turns
 * one request into an enemy each time the cooldown runs out, until m_MaxSpawnSize enemies exist.
 * IncreaseReinforceLevel adds frame time to a level, and once that level passes
 * m_MaxReinforceLevel, Update queues an extra investigating contractor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using ZenlalioAssets.Scripts;

public class Component_Enemy_Spawner : Template
{
  public PrefabAsset m_contractorPrefab;
  public PrefabAsset m_priestPrefab;
  public float m_spawnCooldown;
  private float m_currentCooldown;

  private Enemy_Manager m_enemyManager;
  private Component_Destructible m_destrComp;

  public float m_MaxReinforceLevel = 1.0f; //<--- SET PER LEVEL
  private float m_ReinforceLevel = 0.0f;

  public int m_MaxSpawnSize = 5; //<-- SET ITERATIONS PER LEVEL
  private int m_SpawnSize = 0;
  /// <summary>
  /// Pending spawn requests, used as a stack: Update takes the most recently added one first.
  /// </summary>
  private List<EnemySpawnParams> m_spawnParams = new List<EnemySpawnParams>();
  public Component_Enemy_Spawner(UInt32 e) : base(e)
  {
  }

  public override void Start()
  {
    // find manager
    m_enemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
    if (m_enemyManager == null)
      throw new AccessViolationException("Enemy Spawner: Missing Enemy Manager");

    m_destrComp = GOList.GetGo(transform.GetParent()).GetComponent<Component_Destructible>();
    if (m_destrComp == null)
      throw new AccessViolationException("Enemy Spawner: Missing Component Destructible");

    //register with manager
    m_enemyManager.RegisterSpawner(this);

    // Reinforcement starts part way up: with the default maximum of 1.0, about 0.2 seconds of
    // IncreaseReinforceLevel time queues the first extra contractor.
    m_ReinforceLevel = 0.8f;

    // The first spawn waits one full cooldown.
    m_currentCooldown = m_spawnCooldown;
  }

  public void AddSpawn(EnemySpawnParams param)
  {
    m_spawnParams.Add(param);
  }

  public override void Update()
  {
    //if destructable is broken stop spawning
    if (m_destrComp.mIsBroken)
      return;

    // Both early returns come before the reinforcement step, so a broken or full spawner also
    // stops queuing reinforcements.
    if (m_SpawnSize >= m_MaxSpawnSize )
      return;

    // With an empty queue the cooldown stays at or below 0, so the next queued request spawns on
    // the following frame.
    if (m_currentCooldown > 0)
    {
      m_currentCooldown -= Time.deltaTime;
    }
    else if ( m_spawnParams.Count > 0)
    {
      //spawn
      EnemySpawnParams spawn = m_spawnParams[m_spawnParams.Count-1];
      m_spawnParams.RemoveAt(m_spawnParams.Count-1);

      //get prefab
      PrefabAsset selectedPrefab = m_contractorPrefab;
      switch (spawn.type)
      {
        case EnemySpawnParams.Type.Priest:
          selectedPrefab = m_priestPrefab;
          break;
      }

      //spawn enemy prefab at location
      uint enemy = Instantiate(selectedPrefab);
      m_SpawnSize += 1;

      Debug.Log($"SPAWNING: {selectedPrefab}, REMAINING SPAWNS: {m_MaxSpawnSize - m_SpawnSize}");

      //set position
      Component_Enemy enemyComp = GetComponent<Component_Enemy>(enemy);
      enemyComp.transform.globalPosition = transform.globalPosition + new Vector3(0, 1, 0);

      //set backup behaviors
      switch (spawn.backupType)
      {
        case EnemySpawnParams.BackupType.INVESTIGATE:
          enemyComp.PingInstantInvestigateNearby();
          break;
        case EnemySpawnParams.BackupType.AGGRO:
          enemyComp.PingInstantAggro(true);
          break;
      }

      //set cooldown
      m_currentCooldown = m_spawnCooldown;
    }

    if (m_ReinforceLevel > m_MaxReinforceLevel)
    {
      EnemySpawnParams newSpawn = new EnemySpawnParams(EnemySpawnParams.BackupType.INVESTIGATE, EnemySpawnParams.Type.Contractor);
      AddSpawn(newSpawn);
      m_ReinforceLevel = 0;
    }

  }

  public void IncreaseReinforceLevel()
  {
    m_ReinforceLevel += Time.deltaTime;
  }
}
