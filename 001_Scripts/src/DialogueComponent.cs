/*
 * Shows a speech bubble over an entity: NewDialogue picks a random line for a label, fills the
 * text widgets and starts a countdown, and Update moves the bubble toward the entity's screen
 * position while the countdown lasts and parks it off screen afterwards. The bubble hides whenever
 * its parent is inactive or dead, or when DialogueManager.HideAll is set. DialogueManager.StopAll
 * clears any running line every frame. After AssumeControl, Update no longer moves or times the
 * bubble, so only outside calls change what it shows.
 */
using System.Collections.Generic;

/*!***************************************************************************
@class  DialogueComponent
@brief  Keeps track of displayed dialogues
*****************************************************************************/
public class DialogueComponent : Template
{
    /// <summary>
    /// Added to the entity's screen position so the bubble sits a little up and to the right of it.
    /// </summary>
    Vector3 positionAppend = new Vector3(0.03f, 0.095f, 0);
    /// <summary>
    /// Parking spot used when no line is showing.
    /// </summary>
    Vector3 offScreenPosition = new Vector3(0f, 99f, 0f);
    public GameObject parent;
    float dialogueTimer = 0f;
    string currentText = null;
    int stringLength = 0;
    float lerpSpeed = 8.0f;
    /// <summary>
    /// If the lerp leaves the bubble farther than this from its target, it snaps there, so a large
    /// jump is not animated across the screen.
    /// </summary>
    float teleportThreshold = 5f;
    public bool dialogueOn = false;
    public bool BeingControlled = false;

    Enemy_Manager EnemyManager = null;

    public DialogueComponent(uint e) : base(e){}
    public override void Start()
    {
        // The manager supplies the most recently killed enemy name that replaces '@' in a line.
        EnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();

        dialogueTimer = 0f;
        UI.Widget_UpdateText(goId, 1,"");

        UI.Widget_SetScale(goId, 0, new Vector2(100f, 40f));
    }
    public override void Update()
    {
        if (parent != null)
        {
            // This is checked before the HideAll and StopAll flags, so a dead or inactive parent
            // hides the bubble whatever those flags say.
            if (parent.transform.isActive == false ||
                parent.GetComponent<Component_Enemy>().GetCurrentState() == eEnemyState.Dead
                )
            {
                transform.isActive = false;
                return;
            }
        }

        if (DialogueManager.HideAll)
        {
            transform.isActive = false;
        }
        else
        {
            transform.isActive = true;

            // Without control this runs every frame while StopAll is set, so no line can survive;
            // NewDialogue also refuses new lines then.
            if (DialogueManager.StopAll && !BeingControlled)
            {
                StopDialogue();
                transform.isActive = false;
                return;
            }

            if (BeingControlled)
                return;

            // A line shows only while time remains and text has been set; otherwise the bubble is
            // parked.
            if (dialogueTimer > 0f && currentText != null)
            {
                dialogueTimer -= Time.deltaTime;
                Vector3 pos = UI.ScreenPosFromEntity(goId) + positionAppend;
                // Lerp factor is deltaTime × 8, so at 60 fps about 13% of the gap closes each
                // frame.
                transform.position = MathHelper.Lerp(transform.position, pos, Time.deltaTime * lerpSpeed);
                if ((transform.position - pos).GetMagnitude() > teleportThreshold)
                    transform.position = pos;
                transform.isActive = true;
            }
            else
            {
                transform.position = offScreenPosition;
            }
        }
    }

    public float GetTimer()
    {
        return dialogueTimer;
    }

    public void StopDialogue()
    {
        dialogueTimer = 0f;
    }

    //Retrieves a random dialogue from the same label, based on probability
    public string GetDialogueFromLabel(string label)
    {
        return Dialogue.GetRandomDialogueFromSameLabel(label);
    }


    //Displays dialogue
    public void NewDialogue(string label, float time, string enemyName)
    {
        if (DialogueManager.StopAll)
            return;

        dialogueOn = true;
        dialogueTimer = time;
        string dialogue = Dialogue.GetRandomDialogueFromSameLabel(label);
        string pre = "";
        string mid = "";
        string post = "";
        bool needModSentence = false;

        // Only the first '@' is handled, because of the break below.
        for (int i = 0; i < dialogue.Length; i++)
        {
            if (dialogue[i] == '@')
            {
                if (EnemyManager != null && EnemyManager.CheckNameListHaveEntry())
                {
                    if (i > 0)
                        pre = dialogue.Substring(0, i) + " ";

                    mid = EnemyManager.GetTopNameFromKillList();

                    // Example "Hi @ now" with i = 3: post starts as " @ now", and removing two
                    // characters leaves " now". With pre "Hi  " and the latest name, the sentence
                    // reads "Hi  <name> now".
                    if (i < dialogue.Length - 1)
                    {
                        post = " " + dialogue.Substring(i, dialogue.Length - i);
                        if (post.Length > 1)
                            post = post.Remove(0, 2);
                    }

                    needModSentence = true;
                }
                else
                {
                    // With no killed names the '@' is dropped and the rest of the line shows
                    // unchanged.
                    dialogue = dialogue.Remove(i, 1);
                }
                break;
            }

        }

        // Three extra characters allow for the " : " after the name, plus three more when a name
        // is inserted. Example: a 10-character line and a 5-character name give 18, so the widgets
        // are 200 + 18 × 25 = 650 wide.
        stringLength = dialogue.Length + enemyName.Length + 3 + (needModSentence ? (mid.Length + 3) : 0);

        UI.Widget_SetPosition(goId, 0, new Vector2(0f, 0f));
        UI.Widget_SetScale(goId, 0, new Vector2(200f + stringLength * 25f, 40f));
        UI.Widget_SetScale(goId, 1, new Vector2(200f + stringLength * 25f, 40f));
        
        UI.Widget_UpdateText(goId, 1, enemyName + " : ");

        // Widgets 2 to 4 hold the text before the name, the name, and the text after it; for a
        // plain line, 3 and 4 are blanked.
        if (!needModSentence)
        {
            currentText = dialogue;
            UI.Widget_UpdateText(goId, 2, dialogue);

            UI.Widget_UpdateText(goId, 3, "");
            UI.Widget_UpdateText(goId, 4, "");
        }
        else
        {
            currentText = pre + mid + post;
            UI.Widget_UpdateText(goId, 2, pre);
            UI.Widget_UpdateText(goId, 3, mid);
            UI.Widget_UpdateText(goId, 4, post);
        }

        transform.isActive = true;
    }

    /*!***************************************************************************
    @brief     Makes the dialogue component unable to change values. It only displays what it is told 'externally'
    *****************************************************************************/
    public void AssumeControl()
    {
        // Clearing the timer and hiding the bubble stops any running line from coming back.
        BeingControlled = true;
        StopDialogue();
        transform.isActive = false;
    }
}
