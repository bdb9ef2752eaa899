/// <summary>
/// Static wrappers that forward to engine-side internal calls. One returns a random dialogue line,
/// and the other returns a random line for a given label; the choosing happens in the engine.
/// </summary>
public class Dialogue
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    static extern string Internal_Dialogue_GetRandomDialogue();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    static extern string Internal_Dialogue_GetRandomDialogueFromSameLabel(string label);

    public Dialogue() { }

    public static string GetRandomDialogue()
    {
        return Internal_Dialogue_GetRandomDialogue();
    }

    public static string GetRandomDialogueFromSameLabel(string label)
    {
        return Internal_Dialogue_GetRandomDialogueFromSameLabel(label);
    }
}
