// Stand-in for the hoMove path-walker plug-in: the civilians' walker, with no members of its own;
// the scripts only stop its coroutines.
using UnityEngine;

public class hoMove : MonoBehaviour
{
}
