using System;
using System.Collections.Generic;
using ZenlalioAssets.Scripts;

/// <summary>
/// Central registry for enemies, spawners, patrol paths and lights. It also tracks the live enemy
/// count, the concurrent dialogue budget and the names of killed enemies.
/// </summary>
public class Enemy_Manager : Template
{
    public PlayerControllerComponent mPlayer;

    // Pathfinding
    // pathIndex -> enemy nodes
    private Dictionary<int, List<Component_PatrolNode>> mPatrolPaths = new Dictionary<int, List<Component_PatrolNode>>();

    // Enemies
    private List<Component_Enemy> mAllEnemies = new List<Component_Enemy>();
    /// <summary>
    /// Goes up for each enemy registered alive and down on each death report. EnemyLimitReached and
    /// IsEveryEnemyDead depend on it staying in step with both.
    /// </summary>
    private int mLiveEnemyCount = 0;
    private int mMaxEnemyCount = 30;
    private Random rand = new Random();

    // Spawners
    private List<Component_Enemy_Spawner> mAllSpawners = new List<Component_Enemy_Spawner>();
    public List<Vector3> deadWorkerPos = new List<Vector3>();
    public List<Vector3> deadPriestPos = new List<Vector3>();

    // Lights
    private List<LightComponentCS> mLightList = new List<LightComponentCS>();

    // Dialogues
    const int mDialogueMaxCount = 4;
    public int mDialogueCount = 0;
    List<string> mKillList = new List<string>();

    /// <summary>
    /// Static, so it outlives this instance. Start resets it for each loaded level.
    /// </summary>
    public static bool m_GrandPriestDead = false;
    private float m_EndLevelTimer = 3f;
    private bool m_EndPlayerFrozen = false;

    /*!***************************************************************************
    @Brief Initializes an enemy manager component when it is created.
    @Params
      e - Entity parent ID to associate this component with.
    *****************************************************************************/
    public Enemy_Manager(uint e) : base(e)
    {
        // Do nothing.
    }

    /*!***************************************************************************
    @Brief Initializes any variables within the enemy manager.
    *****************************************************************************/
    public override void Start()
    {
        // Setup
        mDialogueCount = 0;
        ComputePatrolPaths();
        DebugLogPatrolPaths();

        List<GameObject> lightGOList = GOList.GetAllGameObjectWithComponent<LightComponentCS>();
        foreach (GameObject go in lightGOList)
            mLightList.Add(go.GetComponent<LightComponentCS>());

        Debug.Log("Light Count: " + mLightList.Count);

        mPlayer = GOList.GetGameObjectWithComponent<PlayerControllerComponent>().GetComponent<PlayerControllerComponent>();
        // GetComponent is called on the found object before this check, so this catches only a
        // found object without the component.
        if (mPlayer == null)
            throw new AccessViolationException("Enemy Manager: missing player");

        m_GrandPriestDead = false;
    }

    public override void Update()
    {
        if (m_GrandPriestDead)
        {
            // If is boss level, and tutorial player script is there, disable all input
            if (!m_EndPlayerFrozen && (mPlayer as Scripted_TutorialPlayer) != null)
            {
                (mPlayer as Scripted_TutorialPlayer).DisableAllControls();
                KillAllEnemies();
                m_EndPlayerFrozen = true;
            }

            m_EndLevelTimer -= Time.deltaTime;
            if (m_EndLevelTimer < 0f)
            {
                m_EndLevelTimer = 3f;
                m_GrandPriestDead = false;
                SpiderTransition.StartTransitionTo(goId, NextMap);
            }
        }
    }

    private void NextMap()
    {
        Map.LoadNextMap();
    }

    /*!***************************************************************************
    @Brief Checks whether the enemy limit has been reached.
    @Returns Returns true if live enemy count has reached the max enemy count.
    *****************************************************************************/
    public bool EnemyLimitReached()
    {
        // Once the live count reaches the cap of 30, this returns true.
        return (mLiveEnemyCount < mMaxEnemyCount) ? false : true;
    }

    //Add Position to list of dead enemies for computeVec to use
    public void AddDeadWorkerPositionToList(Component_Enemy enemy){
        deadWorkerPos.Add(enemy.transform.globalPosition);
    }

        //Add Position to list of dead enemies for computeVec to use
    public void AddDeadPriestPositionToList(Component_Enemy enemy){
        deadPriestPos.Add(enemy.transform.globalPosition);
    }

    public void AddDeadEnemyNameToList(string name)
    {
        mKillList.Add(name);
    }

    public string GetRandomNameFromKillList()
    {
        // Throws when the list is empty. Callers should check CheckNameListHaveEntry first.
        return mKillList[rand.Next() % mKillList.Count];
    }

    public string GetTopNameFromKillList()
    {
        // Returns the most recently added name, and also throws when the list is empty.
        return mKillList[mKillList.Count - 1];
    }

    public bool CheckNameListHaveEntry()
    {
        return mKillList.Count > 0;
    }

    public List<string> GetKillList()
    {
        // Returns the live list, not a copy, so changes by callers affect the manager.
        return mKillList;
    }

    /*!***************************************************************************
    @Brief  Computes the patrol paths from the loaded node list.
    *****************************************************************************/
    private void ComputePatrolPaths()
    {
        // Groups nodes by path index and keeps each list ordered by node index with an insertion
        // sort. Nodes with equal indices go after existing ones. For example, node indices 2, 0, 1
        // give the order 0, 1, 2.
        mPatrolPaths.Clear();
        List<GameObject> patrolNodes = GOList.GetAllGameObjectWithComponent<Component_PatrolNode>();

        foreach(GameObject node in patrolNodes)
        {
            Component_PatrolNode patrolNode = node.GetComponent<Component_PatrolNode>();

            // Add a dictionary key if doesn't exist
            if( !mPatrolPaths.ContainsKey(patrolNode.mPathIndex) )
            {
                mPatrolPaths.Add(patrolNode.mPathIndex, new List<Component_PatrolNode>());
            }

            // Sort this node into empty space
            List<Component_PatrolNode> path = mPatrolPaths[patrolNode.mPathIndex];
            int nodeNum = 0;
            for (; nodeNum < path.Count; ++nodeNum)
            {
                if (patrolNode.mNodeIndex < path[nodeNum].mNodeIndex)
                {
                    break;
                }
            }
            path.Insert(nodeNum, patrolNode);
        }
    }

    /*!***************************************************************************
    @Brief  Logs information about each of the loaded patrol paths.
    *****************************************************************************/
    private void DebugLogPatrolPaths()
    {
        foreach (KeyValuePair<int, List<Component_PatrolNode>> patrolPath in mPatrolPaths)
        {
            string nodeString = "Path " + patrolPath.Key + ":";
            foreach (Component_PatrolNode patrolNode in patrolPath.Value)
            {
                nodeString += " (" + patrolNode.mPathIndex + ":" + patrolNode.mNodeIndex + ")";
            }
            Debug.Log(nodeString);
        }
    }

    /*!***************************************************************************
    @Brief  Registers an enemy to the store in the enemy manager.
    @Params
     enemy  - Enemy object to be registered.
    *****************************************************************************/
    public void RegisterEnemy(Component_Enemy enemy)
    {
        // Duplicates are ignored, so an enemy is counted at most once. An enemy that is already
        // dead is stored but not counted as live.
        if (mAllEnemies.Contains(enemy))
            return;

        mAllEnemies.Add(enemy);

        if (enemy.GetCurrentState() != eEnemyState.Dead)
            mLiveEnemyCount++;
    }

    /*!***************************************************************************
    @Brief  Registers a spawner to the store in the enemy manager.
    @Params
     spawner  - Spawner object to be registered.
    *****************************************************************************/
    public void RegisterSpawner(Component_Enemy_Spawner spawner)
    {
        if (mAllSpawners.Contains(spawner))
            return;

        mAllSpawners.Add(spawner);
    }

    /*!***************************************************************************
    @Brief  Enemy will report if they are dead to allow enemy manager to determine
            whether there is still any live enemies on the map.
    *****************************************************************************/
    public void ReportEnemyDead()
    {
        // Nothing guards against double reports. Each extra call pushes the count below the true
        // number and can break IsEveryEnemyDead.
        mLiveEnemyCount--;
    }

    /*!***************************************************************************
    @Brief Gets nearby enemies from a position within a distance.
    @Params
      position - Position of the center of the area to be checked.
      distance - The distance away from the center which will be checked.
    @Returns Returns a list of enemy components.
    *****************************************************************************/
    public List<Component_Enemy> GetNearbyEnemies(Vector3 position, float distance)
    {
        List<Component_Enemy> closeEnemies = new List<Component_Enemy>();
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            // Squared distances are compared, so no square root is needed. The test is strict, so
            // an enemy exactly at the distance is left out.
            if((enemy.transform.globalPosition - position).GetSquaredMagnitude() < distance * distance)
            {
                closeEnemies.Add(enemy);
            }
        }
        return closeEnemies;
    }

    /*!***************************************************************************
    @Brief Finds the closest light to a position.
    @Params
      position - Position to check against.
      lightOut - Light component found to be the closest.
      distanceOut - Distance the light was from the position given.
    *****************************************************************************/
    public void GetClosestLight(Vector2 position, out LightComponentCS lightOut, out float distanceOut)
    {
        lightOut = null;
        distanceOut = float.MaxValue;
        for (int index = 0; index < mLightList.Count; ++index)
        {
            LightComponentCS light = mLightList[index];
            if (light.IsOn() == false)
                continue;

            Vector2 lightPos = new Vector2(light.transform.globalPosition.x, light.transform.globalPosition.y);
            float distance = (lightPos - position).GetSquaredMagnitude();
            if (distance < distanceOut)
            {
                lightOut = light;
                distanceOut = distance;
            }
        }
        // The search compares squared distances, so the root is taken once at the end.
        distanceOut = (float)Math.Sqrt(distanceOut);
    }

    /// <summary>
    /// Sums the directions away from every other live enemy within radius; false when there is none
    /// to avoid, else dir is the unit direction to steer.
    /// </summary>
    public bool FlockingAvoidanceBehaviour(Vector3 position, float radius, out Vector2 dir)
    {
        dir = Vector2.ZERO;
        foreach (Component_Enemy enemy in GetNearbyEnemies(position, radius))
        {
            Vector3 away = position - enemy.transform.globalPosition;
            if (enemy.GetCurrentState() != eEnemyState.Dead && away.GetSquaredMagnitude() > 0.0f)
                dir += new Vector2(away).Normalize();
        }
        if (dir == Vector2.ZERO)
            return false;
        dir.Normalize();
        return true;
    }

    public void GetLightsInRange(Vector2 position, float range, out List<LightComponentCS> lightListOut, out List<float> distanceListOut)
    {
        lightListOut = new List<LightComponentCS>();
        distanceListOut = new List<float>();
        for (int index = 0; index < mLightList.Count; ++index)
        {
            LightComponentCS light = mLightList[index];
            if (light.IsOn() == false)
                continue;

            Vector2 lightPos = new Vector2(light.transform.globalPosition.x, light.transform.globalPosition.y);
            float distanceSq = (lightPos - position).GetSquaredMagnitude();
            if (distanceSq < range * range)
            {
                lightListOut.Add(light);
                distanceListOut.Add((float)Math.Sqrt(distanceSq));
            }
        }
    }

    public void AttackEnemies(Vector3 origin, float radius)
    {
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            // Enemies that are inactive, dead, at zero health or standing in light are immune.
            // Each enemy hit also grants the player one bite reward.
            if (!enemy.transform.isActive || enemy.GetCurrentState() == eEnemyState.Dead || enemy.GetCurrHealth() <= 0 || enemy.mInLight > 0)
            {
                continue; //Dead, Shouldn't have to worry.
            }
            float dist = Vector3.GetDistance(origin, enemy.transform.globalPosition);
            if (dist <= radius)
            {
                enemy.DealDamage(1);
                mPlayer.BiteReward();
            }
        }
        
    }
    /// <summary>
    /// Returns the first eligible enemy in registration order within the radius, which is not
    /// necessarily the closest. It returns null if none qualify.
    /// </summary>
    public Component_Enemy ChewAttack(Vector3 origin, float radius)
    {
        Component_Enemy target = null;
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            if (!enemy.transform.isActive || enemy.GetCurrentState() == eEnemyState.Dead || enemy.GetCurrHealth() <= 0 || enemy.mInLight > 0)
            {
                continue; //Dead, Shouldn't have to worry.
            }
            float dist = Vector3.GetDistance(origin, enemy.transform.globalPosition);
            if (dist <= radius)
            {
                target = enemy;
                return target;
            }
        }
        return target;
    }

    /*!***************************************************************************
    @Brief Damages all enemies in a given radius from a vector point
    @Params
      origin - Point at which the center of the sphere's will spawn from
      radius - How far away the aoe should range
      force - how much to push the enemies away from origin point
    *****************************************************************************/
    public void ExplodeEnemies(Vector3 origin, float radius, float force)
    {
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            if (!enemy.transform.isActive || enemy.GetCurrentState() == eEnemyState.Dead)
            {
                continue; //Dead, Shouldn't have to worry.
            }
            float dist = Vector3.GetDistance(origin, enemy.transform.globalPosition);
            if (dist <= radius)
            {
                enemy.DealDamage(1);
                // The push vector is divided by the distance, so the result has length about force
                // in the XY plane. An enemy exactly at the origin makes it divide by zero.
                float distance = (origin - enemy.transform.globalPosition).GetMagnitude();   //Player - Enemy to get direction           
                Vector3 push = enemy.transform.globalPosition - origin;
                Vector2 newPush = new Vector2(push.x, push.y) * force * 1f / distance;  //Push enemies away from origin lol.
                enemy.ThrowWithForce(ref newPush);
            }
        }
    }

    /*!***************************************************************************
    @Brief Check whether all enemies are dead.
    @Returns Returns true if all enemies are dead.
    *****************************************************************************/
    public bool IsEveryEnemyDead()
    {
        return mLiveEnemyCount == 0;
    }

    // ********** Pathfinding Functions **********
    /*!****************************************************************************
    @Brief  Gets the length of a patrol path.
    @Params
      pathIndex - Index of a patrol path.
    @Returns  Returns the length (number of nodes) in a given patrol path.
    ******************************************************************************/
    public int GetPathLength(int pathIndex)
    {
        // Unknown path indices report a length of 0. GetPathNode, by contrast, throws on them.
        return !mPatrolPaths.ContainsKey(pathIndex) ? 0 : mPatrolPaths[pathIndex].Count;
    }

    /*!***************************************************************************
    @Brief Gets the global position of a patrol node.
    @Params
      pathIndex - Index the patrol node's path.
      nodeIndex - Index of the patrol node.
    @Returns Returns the global position of that patrol node.
    *****************************************************************************/
    public Vector3 GetPathNode(int pathIndex, int nodeIndex)
    {
        return mPatrolPaths[pathIndex][nodeIndex].transform.globalPosition;
    }

    /*!****************************************************************************
    @Brief  Gets the player.
    @Returns  Returns the player.
    ******************************************************************************/
    public PlayerControllerComponent GetPlayer()
    {
        return mPlayer;
    }

    /*!***************************************************************************
    @Brief Gets the closest node on a path to the given origin input.
    @Params
      origin - Position to check.
      pathIndex - Path to get check against.
    @Returns Returns the node index for the closest node.
    *****************************************************************************/
    public int GetClosestNodeInPath(Vector3 origin, int pathIndex)
    {
        // Returns -1 when the path does not exist or has no nodes.
        int nodeIndex = -1;
        if(mPatrolPaths.ContainsKey(pathIndex))
        {
            float minDistanceSq = float.MaxValue;
            List<Component_PatrolNode> path = mPatrolPaths[pathIndex];
            for(int nodeNum = 0; nodeNum < path.Count; ++nodeNum)
            {
                float distanceSq = (path[nodeNum].transform.globalPosition - origin).GetSquaredMagnitude();
                if (distanceSq < minDistanceSq)
                {
                    minDistanceSq = distanceSq;
                    nodeIndex = nodeNum;
                }
            }
        }
        return nodeIndex;
    }

    /*!***************************************************************************
    @Brief Gets the closes node on any path to the given origin input.
    @Params
      origin - Position to check.
      pathIndex - (out) Path that the closest node is found in.
      nodeIndex - (out) Node index of the closest node.
    *****************************************************************************/
    public void GetClosestNodeAndPath(Vector3 origin, out int pathIndex, out int nodeIndex)
    {
        // Both outputs stay -1 when no patrol nodes are loaded.
        pathIndex = nodeIndex = -1;
        float minDistanceSq = float.MaxValue;
        foreach (KeyValuePair<int, List<Component_PatrolNode>> patrolPath in mPatrolPaths)
        {
            for (int nodeNum = 0; nodeNum < patrolPath.Value.Count; ++nodeNum)
            {
                float distanceSq = (patrolPath.Value[nodeNum].transform.globalPosition - origin).GetSquaredMagnitude();
                if (distanceSq < minDistanceSq)
                {
                    minDistanceSq = distanceSq;
                    pathIndex = patrolPath.Key;
                    nodeIndex = nodeNum;
                }
            }
        }
    }

    //Party time
    public void RequestBackup(int contractorCount, int priestCount, Vector3 requestOrigin, float maxDistance, int backupType = 0)  //0 = Investigate, 1 = Attack
    {
        if (contractorCount <= 0 && priestCount <= 0)
            return; //no support needed

        float distanceSq = maxDistance * maxDistance; //Compare using SqrMagnitude
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            EnemySpawnParams.Type it = EnemySpawnParams.Type.Contractor;
            if (enemy.mIsPriest)
                it = EnemySpawnParams.Type.Priest;
            if ((enemy.transform.globalPosition - requestOrigin).GetSquaredMagnitude() < distanceSq)
            {
                if (backupType == 0)  //Goes to investigate location first
                {
                    // Calm or searching enemies reply and investigate. Any other enemy does the
                    // same unless it is hiding in light and still running away.
                    if (enemy.GetCurrentState() == eEnemyState.Patrol || enemy.GetCurrentState() == eEnemyState.Idle ||
                        enemy.GetCurrentState() == eEnemyState.Investigate || enemy.GetCurrentState() == eEnemyState.InvestigatePause ||
                        enemy.GetCurrentState() == eEnemyState.DeadEnd)
                    {
                        if (it == EnemySpawnParams.Type.Contractor)
                        {
                            enemy.AddDialogue("WorkerSearchCallResponse", enemy.mDialogueTime, true);
                        }
                        enemy.InvestigateNearby(); 
                    }      
                    else if (enemy.GetCurrentState() != eEnemyState.HideInLight || enemy.GetStoppedRunningAway())
                    {
                        if (it == EnemySpawnParams.Type.Contractor)
                        {
                            enemy.AddDialogue("WorkerSearchCallResponse", enemy.mDialogueTime, true);
                        }
                        enemy.InvestigateNearby(); 
                    }
                        

                }
                else if (backupType == 1)  //Immediatley run to the attack location
                {
                    if (it == EnemySpawnParams.Type.Contractor)
                    {
                        enemy.AddDialogue("WorkerAttackCallResponse", enemy.mDialogueTime, true);
                    }
                    enemy.PingInstantAggro(true);
                    
                }
                
                // Every enemy in range is counted, even one whose state took no action, so the
                // counts can go below zero.
                switch (it)
                {
                    case EnemySpawnParams.Type.Contractor:
                        contractorCount--;
                        break;
                    case EnemySpawnParams.Type.Priest:
                        priestCount--;
                        break;
                    default:
                        break;
                }
            }
        }
        RequestForSpawn(contractorCount, priestCount, requestOrigin, maxDistance, backupType);  
    }

    public void RequestForSpawn(int contractorCount, int priestCount, Vector3 requestOrigin, float maxDistance, int backupType = 0)  // 0 = investigate, 1 = attack
    {
        if (contractorCount <= 0 && priestCount <= 0)
            return; //no support needed

        //First calculate spawners
        List<Component_Enemy_Spawner> mCloseSpawners = new List<Component_Enemy_Spawner>();
        float distanceSq = maxDistance * maxDistance; //Compare using SqrMagnitude
        foreach (Component_Enemy_Spawner enemy in mAllSpawners)
        {
            if ((enemy.transform.globalPosition - requestOrigin).GetSquaredMagnitude() < distanceSq)
            {
                mCloseSpawners.Add(enemy);
            }
        }

        // With no spawner in range, the remaining request is dropped silently.
        if (mCloseSpawners.Count == 0)
            return;

        //Then shove enemies
        int it = 0;
        
        // Spawns are dealt round robin across the nearby spawners. Priests continue from the
        // spawner after the last contractor. For example, 3 contractors and 1 priest over 2
        // spawners give A, B, A for the contractors and B for the priest.
        while (contractorCount-- > 0)
        {
            if (backupType == 0) // investigate
                mCloseSpawners[it].AddSpawn(new EnemySpawnParams(EnemySpawnParams.BackupType.INVESTIGATE, EnemySpawnParams.Type.Contractor));
            else if (backupType == 1) // attack
                mCloseSpawners[it].AddSpawn(new EnemySpawnParams(EnemySpawnParams.BackupType.AGGRO, EnemySpawnParams.Type.Contractor));
            it = (it + 1) % mCloseSpawners.Count;
        }
        while (priestCount-- > 0)
        {
            if (backupType == 0) // investigate
                mCloseSpawners[it].AddSpawn(new EnemySpawnParams(EnemySpawnParams.BackupType.INVESTIGATE, EnemySpawnParams.Type.Priest));
            else if (backupType == 1) // attack
                mCloseSpawners[it].AddSpawn(new EnemySpawnParams(EnemySpawnParams.BackupType.AGGRO, EnemySpawnParams.Type.Priest));
            it = (it + 1) % mCloseSpawners.Count;
        }
    }

    public void PingAllInvestigation(Vector3 target, float maxDistance)
    {
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            enemy.PingInvestigation(target, maxDistance);
        }
    }

    public void PingAllAggroPause(Vector3 target, float maxDistance)
    {
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            enemy.PingAggroPause(target, maxDistance);
        }
    }

    public void PingAllSuspicious(Vector3 target, float maxDistance)
    {
        // Only the first registered enemy says the response line, while every enemy gets the ping.
        Component_Enemy first = null;
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            if(first == null)
            {
                first = enemy;
                enemy.AddDialogue("SuspiciousResponse", enemy.mDialogueTime, false);
            }
            enemy.PingSuspicious(target, maxDistance);
        }
    }

    public void PingAllConfusedResponse(Vector3 target, float maxDistance, float investigateChance = 33.0f, float suspiciousChance = 0.0f, float panicChance = 0.0f)
    {
        // rand.Next(1, 100) returns 1 to 99. The chance bands stack in order: investigate, then
        // suspicious, then panic, with the remainder becoming confused. With defaults of 33/0/0,
        // rolls 1 to 32 investigate and the rest are confused.
        Random rand = new Random();
        foreach(Component_Enemy enemy in mAllEnemies)
        {
            int randResult = rand.Next(1, 100);
            // Priests get their own reaction here and then also go through the general chain
            // below, so they receive two pings.
            if(enemy.mIsPriest)
            {   // Prob dont want priests to be too confused lol...
                if(randResult < suspiciousChance)
                    enemy.PingSuspicious(target, maxDistance);
                else
                    enemy.InvestigateNearby();
            }
            if (randResult < investigateChance)
                enemy.PingInvestigation(target, maxDistance);
            else if (randResult - investigateChance < suspiciousChance)
                enemy.PingSuspicious(target, maxDistance);
            else if (randResult - investigateChance - suspiciousChance < panicChance)
                enemy.PingPanic(target, false);
            else
                enemy.SetNextState(eEnemyState.NoPathIsConfused);
        }
    }

    public void PingAllPanic(Vector3 target, float maxDistance, Component_Enemy ignoreMe = null)
    {
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            if(enemy.mIsPriest == false)
            {
                // Only workers within maxDistance panic. The optional enemy passed in is skipped.
                if (ignoreMe == null || enemy != ignoreMe)
                {
                    if ((enemy.transform.globalPosition - target).GetMagnitude() < maxDistance)
                        enemy.PingPanic(target, false);
                }
            }
        }
    }

    public List<Component_Enemy_Spawner> FindNearbySpawners(Vector3 target, float maxDistance)
    {
        List<Component_Enemy_Spawner> result = new List<Component_Enemy_Spawner>();

        foreach(Component_Enemy_Spawner enemy in mAllSpawners)
        {
            if( (target - enemy.transform.globalPosition).GetMagnitude() < maxDistance)
            {
                result.Add(enemy);
            }
        }

        return result;
    }

    public bool FindNearbyPriest(Vector3 target, float maxDistance)
    {
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            if (enemy.mIsPriest)
            {
                if ((enemy.transform.globalPosition - target).GetMagnitude() < maxDistance)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// At most 4 dialogues may run at once. Each true result must be matched by one EndedDialogue
    /// call.
    /// </summary>
    public bool AttemptDialogue()
    {
        if (mDialogueCount < mDialogueMaxCount)
        {
            ++mDialogueCount;
            return true;

        }
        else
            return false;
    }

    public void EndedDialogue()
    {
        --mDialogueCount;

        // Clamped at zero, so extra end calls cannot create spare slots.
        if (mDialogueCount < 0)
            mDialogueCount = 0;
    }

    public bool MeChewedEnemy(Component_Enemy me)
    {
        if (mPlayer.WhoChewEnemy() != null)
        {
            if (mPlayer.WhoChewEnemy() == me)
            {
                return true;
            }
        }
        return false;
    }

    public bool MaxChewCount()
    {
        return mPlayer.MaxChew();
    }

    public Component_Enemy FindTaggedEnemy(string tag)
    {
        foreach (Component_Enemy enemy in mAllEnemies)
        {
            if (!enemy.gameObject.HasComponent<Scripted_EnemyTag>())
                continue;

            if (enemy.gameObject.GetComponent<Scripted_EnemyTag>().mScriptedTag == tag)
            {
                return enemy;
            }
        }
        Debug.Log("Enemy tagged [" + tag + "] not found.");
        return null;
    }

    public void KillAllEnemies(List<Scripted_EnemyTag> ignoreEnemies = null)
    {
        // Works on a copy, so DealDamage can change state without disturbing the enumeration.
        // Ignored tags that are not found are skipped.
        List<Component_Enemy> enemiesToKill = new List<Component_Enemy>(mAllEnemies);

        if (ignoreEnemies != null && ignoreEnemies.Count > 0)
        {
            // Remove the ignored enemies from the list
            List<Component_Enemy> ignoredEnemies = new List<Component_Enemy>();

            foreach (Scripted_EnemyTag tag in ignoreEnemies)
            {
                Component_Enemy tagged = FindTaggedEnemy(tag.mScriptedTag);
                if (tagged != null)
                    ignoredEnemies.Add(tagged);
            }

            foreach (Component_Enemy item in ignoredEnemies)
            {
                enemiesToKill.Remove(item);
            }
        }

        if (enemiesToKill.Count > 0)
        {
            foreach (Component_Enemy enemy in enemiesToKill)
            {
                // Deals only one point of damage, so this kills only enemies whose health is 1.
                if (enemy.GetCurrentState() != eEnemyState.Dead)
                {
                    enemy.DealDamage(1);
                }
            }
        }
    }
}
