// Stand-in for Il2CppInterop, which no registry serves: here an Il2Cpp object is a plain C# object,
// and an Il2Cpp array a list.
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        // This object as T, or null when it is not one.
        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppArrayBase<T> : List<T>
    {
        public Il2CppArrayBase(IEnumerable<T> items) : base(items) { }
    }
}
