using UnityEngine;

/// <summary>
/// Shows a field as read-only in the inspector; it has no effect at run time.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
