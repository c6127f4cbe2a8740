/*
 * Adds hotkeys that inspect and change the player rig. They log its transform hierarchy, scale its
 * rigidbody masses against remembered originals, and toggle colored primitive overlays on its
 * colliders or on colliders near it. OnUpdate polls the keys and dispatches, and each action looks
 * up the rig again through GetRig and does nothing when none is found. The two overlay lists act
 * as toggles: a press clears a non-empty list, otherwise it builds the overlays. Scene
 * initialization resets the recorded masses, the scale and both lists.
 */
using System.Collections.Generic;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppSLZ.Marrow;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(BodyRigTools.Mod), "BodyRigTools", "1.0.0", "BodyRigTools developers")]

namespace BodyRigTools
{
    public class Mod : MelonMod
    {
        /// <summary>
        /// Keyed by instance ID and filled the first time ApplyMass meets a body, so every later
        /// scale multiplies the original mass instead of compounding.
        /// </summary>
        private readonly Dictionary<int, float> _origMass = new Dictionary<int, float>();
        /// <summary>
        /// F7 and F8 keep this between 0.25 and 4.
        /// </summary>
        private float _massScale = 1f;
        private readonly List<GameObject> _rigViz = new List<GameObject>();
        private readonly List<GameObject> _worldViz = new List<GameObject>();
        /// <summary>
        /// Both toggles reset this before building, and MakeViz increments it, so the log only
        /// reports the latest build.
        /// </summary>
        private int _skippedMeshColliders;

        public override void OnInitializeMelon()
            => LoggerInstance.Msg("BodyRigTools loaded. F6 dump rig | F7/F8 body mass | F9 reset mass | F10 show body+hands colliders | F11 show nearby world colliders");

        public override void OnSceneWasInitialized(int buildIndex, string sceneName)
        {
            // Bodies in the new scene record their own masses on the next ApplyMass.
            _origMass.Clear();
            _massScale = 1f;
            _rigViz.Clear();   // scene reload destroyed the visuals anyway
            _worldViz.Clear();
        }

        public override void OnUpdate()
        {
            if (Input.GetKeyDown(KeyCode.F6))  DumpRig();
            if (Input.GetKeyDown(KeyCode.F7))
            {
                // Starting from 1, presses give 1.25, 1.5625, … up to 3.81 after six; the seventh
                // would give 4.77 and is clamped to 4.
                _massScale = Mathf.Min(_massScale * 1.25f, 4f);
                ApplyMass();
            }
            if (Input.GetKeyDown(KeyCode.F8))
            {
                // From 1, six presses reach about 0.262; the seventh would give 0.21 and is
                // clamped to 0.25.
                _massScale = Mathf.Max(_massScale / 1.25f, 0.25f);
                ApplyMass();
            }
            if (Input.GetKeyDown(KeyCode.F9))
            {
                // Recorded bodies return to their saved mass; a body never recorded keeps its
                // current mass.
                _massScale = 1f;
                ApplyMass();
            }
            if (Input.GetKeyDown(KeyCode.F10)) ToggleRigColliders();
            if (Input.GetKeyDown(KeyCode.F11)) ToggleWorldColliders();
        }

        private RigManager GetRig()
        {
            // Callers treat a null result as nothing to do.
            var rig = Object.FindObjectOfType<RigManager>();
            if (rig == null) LoggerInstance.Warning("No RigManager found (are you in a level?).");
            return rig;
        }

        private void ToggleRigColliders()
        {
            if (ClearViz(_rigViz))
            {
                LoggerInstance.Msg("Body/hand colliders hidden.");
                return;
            }
            var rig = GetRig();
            if (rig == null) return;
            _skippedMeshColliders = 0;
            // Passing true includes inactive children, so disabled colliders get overlays too.
            foreach (var col in rig.GetComponentsInChildren<Collider>(true))
            {
                var viz = MakeViz(col, new Color(0.1f, 1f, 0.2f));
                if (viz != null) _rigViz.Add(viz);
            }
            LoggerInstance.Msg($"Showing {_rigViz.Count} body/hand colliders (green). Skipped {_skippedMeshColliders} mesh colliders.");
        }

        private const float WorldRadius = 4f;
        private const int WorldMax = 400;

        private void ToggleWorldColliders()
        {
            if (ClearViz(_worldViz))
            {
                LoggerInstance.Msg("World colliders hidden.");
                return;
            }
            var rig = GetRig();
            if (rig == null) return;
            _skippedMeshColliders = 0;
            // The sphere is centered on the rig root, and the results include the rig's own
            // colliders, which the loop filters out.
            var cols = Physics.OverlapSphere(rig.transform.position, WorldRadius);
            foreach (var col in cols)
            {
                // Only overlays actually made count toward the cap, so skipped colliders do not
                // use it up.
                if (_worldViz.Count >= WorldMax) break;
                if (col.GetComponentInParent<RigManager>() != null) continue; // skip our own body/hands
                var viz = MakeViz(col, new Color(1f, 0.6f, 0.1f));
                if (viz != null) _worldViz.Add(viz);
            }
            LoggerInstance.Msg(
                $"Showing {_worldViz.Count} nearby colliders (orange, within {WorldRadius} m). Skipped {_skippedMeshColliders} mesh colliders.");
        }

        /// <summary>
        /// Returns true if it had something to clear (so the caller can toggle off).
        /// </summary>
        private static bool ClearViz(List<GameObject> list)
        {
            // An empty list is the "off" state, so the caller builds instead.
            if (list.Count == 0) return false;
            // Visuals whose collider was destroyed along with its object compare equal to null
            // here and are skipped.
            // Destroying a visual leaves the material copy MakeViz gave it, so that goes first.
            foreach (var go in list)
                if (go != null) { Object.Destroy(go.GetComponent<Renderer>().material); Object.Destroy(go); }
            list.Clear();
            return true;
        }

        /// <summary>
        /// Parents a collider-less primitive shaped like the collider, colored for visibility,
        /// to the collider's transform (stays glued to follow it).
        /// Returns null for mesh colliders / none (counted instead).
        /// </summary>
        private GameObject MakeViz(Collider col, Color color)
        {
            try
            {
                PrimitiveType type;
                Vector3 localCenter, localSize;
                Quaternion localRot = Quaternion.identity;

                // TryCast returns null when the collider is not that type, so exactly one branch
                // below matches a box, sphere or capsule.
                var box = col.TryCast<BoxCollider>();
                var sphere = col.TryCast<SphereCollider>();
                var capsule = col.TryCast<CapsuleCollider>();

                if (box != null)
                {
                    type = PrimitiveType.Cube;
                    localCenter = box.center;
                    localSize = box.size;
                }
                else if (sphere != null)
                {
                    type = PrimitiveType.Sphere;
                    localCenter = sphere.center;
                    // The sphere primitive has diameter 1 at scale 1. A radius of 0.3 therefore
                    // gives a uniform scale of 0.6.
                    localSize = Vector3.one * (sphere.radius * 2f);
                }
                else if (capsule != null)
                {
                    type = PrimitiveType.Capsule;
                    localCenter = capsule.center;
                    var d = capsule.radius * 2f;
                    // The height is never shorter than the diameter. With radius 0.2 and height
                    // 1.0, the scale becomes (0.4, 0.5, 0.4).
                    var h = Mathf.Max(capsule.height, d);
                    localSize = new Vector3(d, h / 2f, d); // Unity's capsule primitive is 2 high/1 wide at scale 1
                    // The primitive's long axis is Y. Direction 0 (X) turns it 90° about Z,
                    // direction 2 (Z) turns it 90° about X, and 1 keeps the identity.
                    if (capsule.direction == 0) localRot = Quaternion.Euler(0f, 0f, 90f);
                    else if (capsule.direction == 2) localRot = Quaternion.Euler(90f, 0f, 0f);
                }
                else
                {
                    _skippedMeshColliders++;
                    return null;
                }

                var viz = GameObject.CreatePrimitive(type);
                viz.name = "BRT_ColliderViz";

                // Removing the primitive's own collider keeps the overlay from colliding with
                // anything or showing up in a later overlap query.
                var own = viz.GetComponent<Collider>();
                if (own != null) Object.DestroyImmediate(own);

                // Passing false makes the local values below relative to the collider's transform,
                // so its scale and rotation apply to the overlay as they do to the collider.
                viz.transform.SetParent(col.transform, false);
                viz.transform.localPosition = localCenter;
                viz.transform.localRotation = localRot;
                viz.transform.localScale = localSize;

                var rend = viz.GetComponent<Renderer>();
                // Reading material gives this renderer its own copy, which ClearViz destroys.
                if (rend != null) rend.material.color = color;

                return viz;
            }
            catch (System.Exception e)
            {
                LoggerInstance.Warning("Could not draw a collider: " + e.Message);
                return null;
            }
        }

        private void ApplyMass()
        {
            var rig = GetRig();
            if (rig == null) return;
            var bodies = rig.GetComponentsInChildren<Rigidbody>(true);
            int n = 0;
            foreach (var rb in bodies)
            {
                int id = rb.GetInstanceID();
                if (!_origMass.ContainsKey(id)) _origMass[id] = rb.mass;
                // An original mass of 70 at scale 1.5625 becomes 109.375.
                rb.mass = _origMass[id] * _massScale;
                n++;
            }
            LoggerInstance.Msg($"Body mass scale x{_massScale:0.00} applied to {n} rigidbodies.");
        }

        private void DumpRig()
        {
            var rig = GetRig();
            if (rig == null) return;
            var sb = new System.Text.StringBuilder("\nRig hierarchy:\n");
            Walk(rig.transform, 0, sb);
            LoggerInstance.Msg(sb.ToString());
        }

        private static void Walk(Transform t, int depth, System.Text.StringBuilder sb)
        {
            // Each depth level is indented two spaces, and children are visited recursively in
            // index order.
            sb.Append(' ', depth * 2).Append(t.name).Append('\n');
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), depth + 1, sb);
        }
    }
}
