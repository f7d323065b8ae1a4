/// <summary>
/// Lists the achievements by name, numbered from zero in order.
/// </summary>
public enum E_Achievement
{
    SPARK_OF_LIGHT,
    ANNELORE,
    SEFARINA,
    LIBERATOR_OF_BERYL_SHIRE,
    LIBERATOR_OF_INDIGO_MOUNTAINS,
    GREEN_MAGIC_APPRENTICE,
    BLUE_MAGIC_APPRENTICE,
}
