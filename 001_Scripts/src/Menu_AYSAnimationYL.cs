using System;

/// <summary>
/// Wires and scales the yes/no confirmation dialog. The caller supplies what each choice does.
/// </summary>
public class Menu_AYSAnimationYL : Template
{

    /* The class was created to animate Menu SceneKeep's
     * Are You Sure modal
    */


    private GameObject m_AYSTitle;
    private GameObject m_AYSDesc;
    private GameObject m_AYSyes;
    private GameObject m_AYSno;

    // Actions to execute on button press
    public Action m_Yes, m_No;

    public Menu_AYSAnimationYL(uint e)
    : base(e)
    {
    }

    /* Allows the AYSModal object to pass in actions to be executed upon choice.
     * Allows the "Menu_AYSAnimationYL" object to be attacted to any new GameObjects in the future.
     * Scales all UI elements used in this modal.
    */
    public void AssignMe(Action yes, Action no)
    {
        // Fetch UI elements
        m_AYSTitle = GOList.FindGameObjectName("Confirm Text");
        m_AYSDesc = GOList.FindGameObjectName("Confirm Descript");
        m_AYSyes = GOList.FindGameObjectName("Confirm Yes");
        m_AYSno = GOList.FindGameObjectName("Confirm No");

        ScaleUI();
        
        // Pass in Actions
        m_Yes = yes;
        m_No = no;
        // AssignMe must be called before either button is used. Otherwise m_Yes and m_No are null
        // when invoked.
        m_AYSyes.GetComponent<ButtonComponent>().ButtonAction = YesMe;
        m_AYSno.GetComponent<ButtonComponent>().ButtonAction = NoMe;
    }

    // Execute upon No.  Calls the action provided by the AreYourSureModal that constructed this, and destroys this object.
    private void NoMe()
    {
        // The callback runs before Destroy, so it can still use this object.
        m_No();
        Destroy(goId);
    }

    // Execute upon Yes.  Calls the action provided by the AreYourSureModal that constructed this, and does not destroy this object.
    private void YesMe()
    {
        // Yes leaves the dialog alive. The yes action must close or replace it.
        m_Yes();
    }

    // Scales all UI elements in this modal
    private void ScaleUI()
    {
        // Multiplies the current values, so each call to AssignMe compounds the scale again.
        float scale = MainMenuYL.scale;

        if (!(m_AYSTitle is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_AYSTitle;
            for (int i = 0; i < changeAmount; i++)
            {
                // Only widget index 0 is scaled for the title. Position is scaled around the
                // origin, so 0.5 with scale 2 becomes 1.0.
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_AYSDesc is null))
        {
            // The other dialog parts scale their transform rather than their widgets.
            m_AYSDesc.transform.scale *= scale;
        }

        if (!(m_AYSyes is null))
        {
            m_AYSyes.transform.scale *= scale;
        }

        if (!(m_AYSno is null))
        {
            m_AYSno.transform.scale *= scale;
        }
    }

    public void ChangeText(String text)
    {
        if (!(m_AYSDesc is null))
        {
            UI.Widget_UpdateText(m_AYSDesc.goId, 0, text);
        }
    }
}
