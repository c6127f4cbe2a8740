// Stand-in for the game and its loader: starts the mod, then runs a frame a line of "load" and key names.
using System;
using System.IO;
using System.Reflection;
using Il2CppSLZ.Marrow;
using MelonLoader;
using UnityEngine;

namespace BodyRigTools.Example
{
    public static class Host
    {
        public static void Main() => Run(Console.In);

        /// <summary>
        /// Loads the mod assembly, creates the type its MelonInfo attribute names and initializes
        /// it once; each input line then counts as one frame that ends in exactly one OnUpdate
        /// call, until ReadLine returns null at the end of input.
        /// </summary>
        public static void Run(TextReader input)
        {
            var info = Assembly.Load("BodyRigTools").GetCustomAttribute<MelonInfoAttribute>();
            var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
            mod.OnInitializeMelon();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                // Keys only count for the frame whose line names them, so a key held over several
                // lines must be written on each of them.
                Input.KeysDown.Clear();
                foreach (var word in line.Split(' '))
                {
                    if (word == "load")
                    {
                        LoadLevel();
                        // The level is built and announced as soon as "load" is read, before
                        // OnUpdate runs, so keys on the same line, even those before "load", act
                        // on the new level.
                        mod.OnSceneWasInitialized(1, "Level");
                    }
                    else if (Enum.TryParse(word, out KeyCode key)) Input.KeysDown.Add(key);
                }
                mod.OnUpdate();
            }
        }

        // Empties the scene, then builds a rig and some world objects around it.
        private static void LoadLevel()
        {
            // Objects are dropped from the list without Destroy, so nothing from the previous
            // level survives a reload.
            GameObject.Scene.Clear();
            // Positions are local: the rig stands at y 1, so the head ends at world y 1.8, the
            // feet at 0.1 and the hands at x ±0.4, y 1.
            var rig = Add("Rig", null, 0f, 1f, 0f);
            rig.AddComponent<RigManager>();
            var body = Add("Body", rig, 0f, 0f, 0f);
            body.AddComponent<Rigidbody>().mass = 60f;
            Capsule(body, 0.2f, 1.4f, 1);
            Add("Head", body, 0f, 0.8f, 0f).AddComponent<SphereCollider>().radius = 0.12f;
            Add("Feet", body, 0f, -0.9f, 0f).AddComponent<MeshCollider>();
            var left = Add("LeftHand", rig, -0.4f, 0f, 0f);
            left.AddComponent<Rigidbody>().mass = 0.4f;
            var palm = left.AddComponent<BoxCollider>();
            palm.center = new Vector3(0f, 0f, 0.05f);
            palm.size = new Vector3(0.1f, 0.04f, 0.2f);
            var right = Add("RightHand", rig, 0.4f, 0f, 0f);
            right.AddComponent<Rigidbody>().mass = 0.6f;
            // Direction 0 lays the hand capsule along X, and its height of 0.08 is below its
            // diameter of 0.1.
            Capsule(right, 0.05f, 0.08f, 0);

            Add("Crate", null, 2f, 0.5f, 0f).AddComponent<BoxCollider>().size = Vector3.one;
            Add("Ball", null, 0f, 0.3f, 3f).AddComponent<SphereCollider>().radius = 0.3f;
            Capsule(Add("Log", null, -1f, 0.2f, 1f), 0.2f, 2f, 2);
            Add("Floor", null, 0f, 0f, 0f).AddComponent<MeshCollider>();
            Add("FarRock", null, 10f, 0.5f, 0f).AddComponent<SphereCollider>().radius = 0.5f;
        }

        private static GameObject Add(string name, GameObject parent, float x, float y, float z)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent?.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        private static void Capsule(GameObject go, float radius, float height, int direction)
        {
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = radius;
            capsule.height = height;
            capsule.direction = direction;
        }
    }
}
