// Stand-in for the NGUI widget kit: a bitmap font; labels only hold a reference to it.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
