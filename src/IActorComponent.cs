/// <summary>
/// A component that lives beside an Actor and is driven by it: initialized in the actor's Awake,
/// updated from the actor's OnUpdate and deinitialized in its OnDestroy. Activation is left to the
/// actor's subclasses.
/// </summary>
public interface IActorComponent
{
    void OnInitialize(IActor actor);
    void OnDeinitialize();
    void OnActivated();
    void OnDeactivated();
    void OnUpdate();
}
