/*!***************************************************************************
@class  Component_EnemyFOV
@brief  Keeps track of a Enemy's Field of View
@component_override Used to link a game script to each enemy that has an FOV component
*****************************************************************************/
public class Component_EnemyFOV : Template
{
    public Component_Enemy mParentEnemy;
    public float offset;
    public float zOffset;
    /*!***************************************************************************
    @Brief Initializes the FOV cone component when it is created.
    @Params
      e - Entity parent ID to associate this component with.
    *****************************************************************************/
    public Component_EnemyFOV(uint e) : base(e)
    {
        // Do nothing.
    }

    /*!***************************************************************************
    @Brief Gets the respective enemy component this FOV belongs to
    *****************************************************************************/
    public override void Start()
    {
        // Get parent enemy.
        GameObject parent = GOList.GetGo(transform.GetParent());
        mParentEnemy = parent.GetComponent<Component_Enemy>();

        if(mParentEnemy == null)
        {
            // Throws at startup if the FOV cone is not a child of an enemy.
            throw new System.FieldAccessException("Component_EnemyFOV does not have a valid parent!");
        }
        mParentEnemy.fovComponent = this;
    }

    /*!***************************************************************************
    @Brief Updates the FOV cone's rotation
    *****************************************************************************/
    public override void Update()
    {
        // The cone mesh is rotated 90 degrees less than the facing angle, so its forward axis
        // lines up with the facing. It is also placed offset units ahead along that facing. For
        // example, at 90 degrees it sits at (0, offset).
        float currentAngle = mParentEnemy.GetCurrentFacingAngle();

        transform.rotation = new Vector3(0f, 0f, currentAngle - 90);
        double rad = currentAngle * (System.Math.PI / 180);
        transform.position = new Vector3(offset * (float)System.Math.Cos(rad), offset * (float)System.Math.Sin(rad), zOffset);
    }
}
