using System;
using System.Collections.Generic;

/*!***************************************************************************
@class  Component_Enemy_Harmless
@brief  Contains the base enemy state for the harmless enemy
@component_override Used to link a game script to each enemy that is harmless
*****************************************************************************/
public class Component_Enemy_Harmless : Component_Enemy
{
    public Component_Enemy_Harmless(uint e) : base(e)
    {
        // Do nothing.
    }

    /*!***************************************************************************
    @Brief Parses the new enemy state for state specific changes.
    @Params
      newState - New state of the enemy.
    @Returns New state of the enemy.
    *****************************************************************************/
    protected eEnemyState StateHarmlessParse(eEnemyState newState)
    {
        // Harmless enemies never fight. Aggro turns into panic, and hunting turns into fleeing to
        // light after recording where the player is.
        switch (newState)
        {
            case eEnemyState.AggroPause:
                newState = eEnemyState.PanicPause;
                break;
            case eEnemyState.HuntPlayer:
                UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
                newState = eEnemyState.HideInLight;
                break;
        }
        return newState;
    }

    /*!***************************************************************************
    @Brief  Base enemy class's SetNextState function modified for parsing for harmless variant of enemy.
    @Params
      newState - New state to be set.
    *****************************************************************************/
    public override void SetNextState(eEnemyState newState)
    {
        base.SetNextState(StateHarmlessParse(newState));
    }

    /*!***************************************************************************
    @Brief  Base enemy class's SetNextStateHighPriority function modified for parsing for harmless variant of enemy.
    @Params
      newState - New state to be set.
    *****************************************************************************/
    public override void SetNextStateHighPriority(eEnemyState newState)
    {
        base.SetNextStateHighPriority(StateHarmlessParse(newState));
    }

    /*!***************************************************************************
      @Brief  Overridden function to hide in light when the player kills an ally
  *****************************************************************************/
    protected override void HideInLightStateUpdate()
    {
        Vector3 safeLightPos;
        if (SafeLightFound(out safeLightPos))
        {
            Vector2 pos = new Vector2(safeLightPos.x, safeLightPos.y);
            Vector2 parentPos = new Vector2(transform.globalPosition.x, transform.globalPosition.y);
            // Runs to the light until within mSafeInLightDistance. Once there, it waits
            // mHideInLightDuration before going back to investigate. The wait restarts whenever
            // the player is seen.
            if ((pos - parentPos).GetSquaredMagnitude() > mSafeInLightDistance * mSafeInLightDistance)
            {
                PathfindMoveTowards(safeLightPos);
                mEnemyManager.PingAllSuspicious(transform.position, 10.0f);
                mStoppedRunningAway = false;
            }
            else
            {
                StopMove();
                mStoppedRunningAway = true;
                mTimeSpentHiding += Time.deltaTime;

                if(mTimeSpentHiding > mHideInLightDuration)
                {
                    AddDialogue("WorkerScaredInvestigate", mDialogueTime);
                    InvestigateNearby();
                    SetNextState(eEnemyState.Investigate);
                }
            }
        }
        else
        {
            // Try to get to a dead end.
            Vector3 playerPos = mEnemyManager.GetPlayer().transform.globalPosition;
            Vector3 currentPos = transform.globalPosition;
            // Reflects the player through this enemy's position, giving a point the same distance
            // away directly opposite the player.
            Vector3 runPos = 2 * currentPos - playerPos;
            SetMoveTowards(new Vector2(runPos.x, runPos.y));

            mStoppedRunningAway = false;

            // Staying within 0.3 units of the same spot counts as stuck. Being stuck for more than
            // 2.6 seconds in a row means the enemy is cornered at a dead end.
            if (Vector3.GetDistance(mPrevPosition, transform.position) < 0.3f)
            {
                mTimeOnSameLocation += Time.deltaTime;
                if(mTimeOnSameLocation > 2.6f)
                {
                    AddDialogue("WorkerDeadEndStart", mDialogueTime); 
                    SetNextState(eEnemyState.DeadEnd);
                }
            }
            else
            {
                mTimeOnSameLocation = 0f;
                mPrevPosition = transform.position;
            }
            
            mEnemyManager.PingAllSuspicious(transform.position, 10.0f);
        }
        if (PlayerInSight())
        {
            mTimeSpentHiding = 0f;
        }
        PingSpawnTent(transform.globalPosition, 10f);
        PingSpawnTent(transform.globalPosition, 10f);
    }

    /*!***************************************************************************
        @Brief  Overridden function to face against the wall
    *****************************************************************************/
    protected override void DeadEndStateUpdate()
    {
        LerpLookTowards(VectorToDeg(transform.globalPosition, playerLastSeenPos), 10f);
        if (PlayerInSight())
        {
            UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
        }
        else if ((mEnemyManager.GetPlayer().transform.globalPosition - transform.globalPosition).GetSquaredMagnitude() > mPlayerIsFarAwayRange * mPlayerIsFarAwayRange)
        {
            AddDialogue("WorkerScaredInvestigate", mDialogueTime);
            InvestigateNearby();
            SetNextState(eEnemyState.Investigate);
        }
    }

    /*!***************************************************************************
    @Brief Check whether a given light is good enough to be a safe light.
    @Params
      lightFoundPos - Global position of the light.
    @Returns Whether the light found is a safe light.
    *****************************************************************************/
    protected override bool SafeLightFound(out Vector3 lightFoundPos)
    {
        Vector2 thisPos = new Vector2(transform.globalPosition.x, transform.globalPosition.y);
        LightComponentCS lightFound = null;
        float lightFoundDist = float.MaxValue;
        List<LightComponentCS> lightList;
        List<float> distanceList;

        mEnemyManager.GetLightsInRange(thisPos, mLightFoundRange, out lightList, out distanceList);
        if (lightList.Count > 0)
        {
            for(int index = 0; index < lightList.Count; ++index)
            {
                Vector3 lightPosition = lightList[index].transform.globalPosition;
                Vector2 lightPos = new Vector2(lightPosition.x, lightPosition.y);
                if ((lightPos - thisPos).GetSquaredMagnitude() < mLightFoundRange * mLightFoundRange)
                {
                    // A negative dot product means the light lies on the opposite side from where
                    // the player was last seen. Only such lights count, and the nearest one is
                    // chosen.
                    Vector2 playerToEnemy = (new Vector2(playerLastSeenPos.x, playerLastSeenPos.y) - thisPos).Normalize();
                    Vector2 enemyToLight = (lightPos - thisPos).Normalize();
                    if(playerToEnemy.x * enemyToLight.x + playerToEnemy.y * enemyToLight.y < 0)
                    {
                        // Both vectors are pointing away from each other.
                        if (lightFound == null)
                        {
                            lightFound = lightList[index];
                            lightFoundDist = distanceList[index];
                        }
                        else
                        {
                            if (distanceList[index] < lightFoundDist)
                            {
                                lightFound = lightList[index];
                                lightFoundDist = distanceList[index];
                            }
                        }
                    }
                }
            }
        }
        else
        {
            lightFoundPos = Vector3.ZERO;
            return false;
        }
            
        if(lightFound == null)
        {
            lightFoundPos = Vector3.ZERO;
            return false;
        }
        else
        {
            lightFoundPos = lightFound.transform.globalPosition;
            return true;
        }
    }

    /*!***************************************************************************
    @class AddDialogue
    @brief Adds a dialogue to the enemy with which to display using the enemy's
           dialogue comp (which is a part of this component)
    @params
      - label - String that represents the label to identify your dialogue type
                as well as match a certain type for probability rolls.
      - time - How long you want the dialogue to appear on the enemy component.
               Take note that some dialogues are attached to loop timers instead
               (which is only dependent on the enemy's mDialogueTime).
      - forceDialogue (default = false) - Whether you want to override other dialogues
                                          (sound is a priority for danger!)
    *****************************************************************************/
    public override void AddDialogue(string label, float time, bool forceDialogue = false)
    {
        // Harmless workers never show aggressive lines. Aggro labels are swapped for the panic
        // line.
        if (label == "WorkerSeePlayerSmallAggro" || label == "WorkerAggroFromDeadEnd")
            label = "WorkerSeePlayerNightmarePanic";
        base.AddDialogue(label, time, forceDialogue);
    }
}
