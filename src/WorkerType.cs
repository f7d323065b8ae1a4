/// <summary>
/// The building a GUIWorker tile stands for. NOT_WORKER is the unassigned default of a new tile.
/// </summary>
public enum WorkerType
{
    NOT_WORKER,
    Herbalist,
    Lightweaver,
    ClanHall,
    CrystalVault,
    Sage,
    Fenrenex
}
