/*!***************************************************************************
@class  EnemyReactionsComponent
@brief  Keeps track of the current bubble based on the enemy's state
*****************************************************************************/
public class EnemyReactionsComponent : Template
{
    /// <summary>
    /// The parent's enemy component, read every frame to choose the bubble; Start must run before
    /// Update.
    /// </summary>
    private Component_Enemy mEnemComp = null;

    /// <summary>
    /// Bubble objects that are expected to be assigned from outside, since Update uses all five
    /// without a null check.
    /// </summary>
    public GameObject mScared = null;
    public GameObject mCurious = null;
    public GameObject mAttacking = null;
    public GameObject mIdle = null;
    public GameObject mFrustrated = null;

    /*!***************************************************************************
    @Brief Initializes the Reaction bubble component with the respective entity parent ID.
    @Params
      e - Entity parent ID to associate this component with.
    *****************************************************************************/
    public EnemyReactionsComponent(uint e) : base(e) { }

    /*!***************************************************************************
    @Brief Gets the parent's enemy component for access and sets up pointers
    *****************************************************************************/
    public override void Start()
    {
        // The parent of this object must carry an enemy component.
        mEnemComp = GOList.GetGo(transform.GetParent()).GetComponent<Component_Enemy>();
    }

    /*!***************************************************************************
    @Brief Determines the bubble display based on the enemy state
    *****************************************************************************/
    public override void Update()
    {
        // The branches are checked in order, and each one sets all five bubbles, so at most one
        // bubble is visible. Fleeing, panic and dead-end states show the scared bubble.
        if (mEnemComp.GetCurrentState() == eEnemyState.HideInLight || mEnemComp.GetCurrentState() == eEnemyState.PanicPause || mEnemComp.GetCurrentState() == eEnemyState.DeadEnd)
        {
            mScared.transform.isActive = true;
            mCurious.transform.isActive = false;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = false;
            mFrustrated.transform.isActive = false;
        }
        else if (mEnemComp.GetCurrentState() == eEnemyState.HuntPlayer || mEnemComp.GetCurrentState() == eEnemyState.Attack || mEnemComp.GetCurrentState() == eEnemyState.AggroPause)
        {
            // Hunting, attacking and the aggro pause show the attacking bubble.
            mScared.transform.isActive = false;
            mCurious.transform.isActive = false;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = true;
            mFrustrated.transform.isActive = false;
        }
        else if (mEnemComp.GetCurrentState() == eEnemyState.Investigate || mEnemComp.GetCurrentState() == eEnemyState.Suspicious || mEnemComp.GetCurrentState() == eEnemyState.InvestigatePause)
        {
            // Investigating, suspicious and the investigate pause show the curious bubble.
            mScared.transform.isActive = false;
            mCurious.transform.isActive = true;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = false;
            mFrustrated.transform.isActive = false;
        }
        else if (mEnemComp.GetCurrentState() == eEnemyState.Idle)
        {
            // Idle hides every bubble, including mIdle, so nothing in this method ever shows the
            // idle bubble.
            mScared.transform.isActive = false;
            mCurious.transform.isActive = false;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = false;
            mFrustrated.transform.isActive = false;
        }
        else if(mEnemComp.GetCurrentState() == eEnemyState.NoPathIsConfused)
        {
            // The confused state, set when no path is found, shows the frustrated bubble.
            mScared.transform.isActive = false;
            mCurious.transform.isActive = false;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = false;
            mFrustrated.transform.isActive = true;
        }
        else
        {
            // Any other state, such as Patrol or Dead, shows no bubble.
            mScared.transform.isActive = false;
            mCurious.transform.isActive = false;
            mIdle.transform.isActive = false;
            mAttacking.transform.isActive = false;
            mFrustrated.transform.isActive = false;
        }
    }
}
