/*
 * A drop that carries an Amount and uses the base pickup unchanged.
 */
using UnityEngine;

public sealed class DropLight : Drop
{
    public int Amount;

}
