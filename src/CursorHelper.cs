using UnityEngine;

public class CursorHelper : MonoBehaviour
{
}
