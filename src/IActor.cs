/// <summary>
/// Anything the ActorManager keeps in its list and updates once a frame while it is active.
/// </summary>
public interface IActor
{
    void OnUpdate();
}
