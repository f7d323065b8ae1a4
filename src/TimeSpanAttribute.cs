using UnityEngine;
using System;

/// <summary>
/// Allow user to edit TimeSpan property as all other .net structures in Inspector
/// </summary>
public sealed class TimeSpanAttribute :PropertyAttribute { }
