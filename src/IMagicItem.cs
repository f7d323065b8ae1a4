using UnityEngine;

/// <summary>
/// A magic effect that runs while it is active, with its stats worked out from the spell power it
/// is activated with.
/// </summary>
public interface IMagicItem
{
    void Activate(float spellPower);
    void Deactivate();
    Vector3 SetPosition { set; }
}
