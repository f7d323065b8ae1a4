/// <summary>
/// An item an agent carries in a slot: enabled and disabled with its owner, activated when it is
/// used (a cast spell, a drunk elixir).
/// </summary>
public interface IActorItem
{
    void ActivateItem();
    void DeactivateItem();
    void EnableItem();
    void DisableItem();
}
