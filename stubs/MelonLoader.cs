// Stand-in for MelonLoader, which no registry serves: a mod's registration, base class and console logger.
using System;
using System.Reflection;

namespace MelonLoader
{
    public class MelonInfoAttribute : Attribute
    {
        /// <summary>
        /// Version and author are dropped in this stub, unlike MelonLoader, whose attribute keeps
        /// them as properties.
        /// </summary>
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
            Name = name;
        }

        public Type SystemType { get; }
        public string Name { get; }
    }

    public abstract class MelonMod
    {
        public MelonLogger.Instance LoggerInstance
            => new MelonLogger.Instance(GetType().Assembly.GetCustomAttribute<MelonInfoAttribute>().Name);

        public virtual void OnInitializeMelon() { }

        public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }

        public virtual void OnUpdate() { }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            private readonly string _name;

            public Instance(string name) => _name = name;

            public void Msg(string txt) => Console.WriteLine($"[{_name}] {txt}");

            public void Warning(string txt) => Console.WriteLine($"[{_name}] [WARNING] {txt}");
        }
    }
}
