// Stand-in for the game's player rig component, which no registry serves: the mod only finds it and
// walks the objects below it.
using UnityEngine;

namespace Il2CppSLZ.Marrow
{
    public class RigManager : MonoBehaviour { }
}
