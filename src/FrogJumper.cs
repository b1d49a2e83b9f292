using UnityEngine;

/// <summary>
/// The frog; a platform parents it so it rides along.
/// </summary>
public class FrogJumper : MonoBehaviour
{
}
