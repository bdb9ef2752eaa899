/*!***************************************************************************
@class  DialogueStruct
@brief  Used to store dialogue informations to then use during update
*****************************************************************************/
public class DialogueStruct
{
    /// <summary>
    /// Tag picks the speaker. Delay gives the position in the queue, and Sfx, when not null, is
    /// played when the entry is taken from the queue.
    /// </summary>
    public Scripted_EnemyTag Tag;
    public string Context;
    public float Duration;
    public float Delay;
    public string Sfx;

    /*!***************************************************************************
    @brief Constructs an instance to put into dialogue* queue (refer to
           DialogueManager for more info)
    @params
      - tag      - Determines who says this dialogue
      - context  - The string content of the dialogue
      - dur      - The duration of the dialogue
      - delay    - Represents where in the queue the enemy is supposed to go
      - sfx      - The sound emitted when dialogue is popped off queue
    *****************************************************************************/
    public DialogueStruct(Scripted_EnemyTag tag, string context, float dur, float delay = 0.0f, string sfx = null)
    {
        Tag = tag;
        Context = context;
        Duration = dur;
        Delay = delay;
        Sfx = sfx;
    }
}
