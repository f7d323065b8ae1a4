/*
 * Empty Unity property attribute that Condition places on its date string fields.
 */
using UnityEngine;

public sealed class DateTimeAttribute : PropertyAttribute
{
}
