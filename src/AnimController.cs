/// <summary>
/// Animation settings of an agent.
/// </summary>
[System.Serializable]
public class AnimController
{
    /// <summary>
    /// Set for agents that are not animated through an Animator.
    /// </summary>
    public bool DoNotUse;
}
