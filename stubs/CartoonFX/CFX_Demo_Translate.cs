// Stand-in for Cartoon FX's demo component CFX_Demo_Translate (moves an effect in the demo scenes; only switched off here).
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
}
