// Drives the mod through the example host; one class, since the scene and the console are shared.
using System;
using System.IO;
using System.Linq;
using BodyRigTools.Example;
using UnityEngine;
using Xunit;

namespace BodyRigTools.Tests
{
    public class ModTests
    {
        /// <summary>
        /// Captures everything the host writes to the console and restores the old writer even when
        /// the run throws; the scene list is static, so objects from one run stay for the next
        /// unless a "load" line clears them.
        /// </summary>
        private static string Run(string lines)
        {
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try { Host.Run(new StringReader(lines)); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        /// <summary>
        /// Counts occurrences by splitting: "a x b x" split on "x" gives three pieces, so the count
        /// is two.
        /// </summary>
        private static int Count(string log, string text) => log.Split(text).Length - 1;

        private static float Mass(string part) => GameObject.Scene.Single(go => go.name == part).GetComponent<Rigidbody>().mass;

        /// <summary>
        /// Single throws unless exactly one shape hangs under an object of that name.
        /// </summary>
        private static Transform Shape(string parent)
            => GameObject.Scene.Single(go => go.name == "BRT_ColliderViz" && go.transform.parent.name == parent).transform;

        [Fact]
        public void StartLogsTheKeys()
            => Assert.Contains("[BodyRigTools] BodyRigTools loaded. F6 dump rig | F7/F8 body mass | F9 reset mass | "
                + "F10 show body+hands colliders | F11 show nearby world colliders\n", Run(""));

        [Fact]
        public void F6DumpsTheRigHierarchy()
            => Assert.Contains("\nRig hierarchy:\nRig\n  Body\n    Head\n    Feet\n  LeftHand\n  RightHand\n", Run("load\nF6"));

        [Fact]
        public void F7AndF8ScaleTheFirstSeenMassWithinTheCaps()
        {
            // The expected log fits F7 stepping the scale by 1.25 and F8 by 0.8, kept between 0.25
            // and 4: six F7 give 1.25^6 ≈ 3.81, the seventh caps at 4.00, and the first F8 gives
            // 3.20; the twelfth F8 gives 4·0.8^12 ≈ 0.27, and the last two stay at 0.25.
            var log = Run("load" + string.Concat(Enumerable.Repeat("\nF7", 7)) + string.Concat(Enumerable.Repeat("\nF8", 14)));
            Assert.Matches(@"x3\.81 .*\n.*x4\.00 .*\n.*x3\.20 ", log);
            Assert.Matches(@"x0\.27 .*\n.*x0\.25 .*\n.*x0\.25 ", log);
            // 60 × 0.25 = 15, which is the host's body mass times the final scale.
            Assert.Equal(15f, Mass("Body"));
        }

        [Fact]
        public void F9ResetsTheMass()
            => Assert.Contains("Body mass scale x1.00 applied to 3 rigidbodies.", Run("load\nF8\nF8\nF9"));

        [Fact]
        public void F10TogglesGreenShapesOnTheBodyAndHandColliders()
        {
            // The first F10 shows the shapes and the first F6 lists them, then F10 hides them and
            // the second F6 lists none, and the last F10 shows them again, so the name count of 4
            // comes from one dump only.
            var log = Run("load\nF10\nF6\nF10\nF6\nF10");
            // The four shapes are the body capsule, the head sphere, the palm box and the
            // right-hand capsule; the feet mesh collider is the one skipped.
            Assert.Equal(2, Count(log, "Showing 4 body/hand colliders (green). Skipped 1 mesh colliders."));
            Assert.Contains("Body/hand colliders hidden.", log);
            Assert.Equal(4, Count(log, "BRT_ColliderViz"));
            var palm = Shape("LeftHand");
            Assert.Equal(new Vector3(0f, 0f, 0.05f), palm.localPosition);
            Assert.Equal(new Vector3(0.1f, 0.04f, 0.2f), palm.localScale);
            Assert.Equal(new Color(0.1f, 1f, 0.2f), palm.gameObject.GetComponent<Renderer>().material.color);
            Assert.Null(palm.gameObject.GetComponent<Collider>());
        }

        [Fact]
        public void F11TogglesOrangeShapesOnNearbyWorldCollidersOnly()
        {
            // Among the world colliders, Floor is the mesh that is skipped and FarRock, 10 m out,
            // lies beyond the range; the rig's own colliders are left out.
            Assert.Contains("Showing 3 nearby colliders (orange, within 4 m). Skipped 1 mesh colliders.\n"
                + "[BodyRigTools] World colliders hidden.", Run("load\nF11\nF11"));
            Run("load\nF11");
            var parents = GameObject.Scene.Where(go => go.name == "BRT_ColliderViz").Select(go => go.transform.parent.name);
            Assert.Equal(new[] { "Ball", "Crate", "Log" }, parents.OrderBy(n => n));
            Assert.Equal(new Color(1f, 0.6f, 0.1f), Shape("Crate").gameObject.GetComponent<Renderer>().material.color);
        }

        [Fact]
        public void LoadingALevelResetsTheState()
        {
            var log = Run("load\nF7\nF10\nF11\nload\nF7\nF10\nF11");
            Assert.Equal(2, Count(log, "x1.25 applied"));
            Assert.Equal(75f, Mass("Body"));
            Assert.Equal(2, Count(log, "Showing 4 body/hand"));
            Assert.Equal(2, Count(log, "Showing 3 nearby"));
        }

        [Fact]
        public void EveryKeyWarnsWhenThereIsNoRig()
        {
            GameObject.Scene.Clear();
            Assert.Equal(6, Count(Run("F6\nF7\nF8\nF9\nF10\nF11"), "[WARNING] No RigManager found (are you in a level?)."));
        }

        [Fact]
        public void CapsuleShapesKeepTheDiameterAndTurnToTheirAxis()
        {
            Run("load\nF10\nF11");
            // The expected sizes fit a height scale of max(height, diameter) / 2: the body's 1.4
            // gives 0.7, while the right hand's 0.08 is raised to its 0.1 diameter and gives 0.05;
            // direction 0 turns 90° on Z, and direction 2 turns on X.
            Assert.Equal(new Vector3(0.1f, 0.05f, 0.1f), Shape("RightHand").localScale);
            Assert.Equal(Quaternion.Euler(0f, 0f, 90f), Shape("RightHand").localRotation);
            Assert.Equal(new Vector3(0.4f, 0.7f, 0.4f), Shape("Body").localScale);
            Assert.Equal(Quaternion.identity, Shape("Body").localRotation);
            Assert.Equal(Quaternion.Euler(90f, 0f, 0f), Shape("Log").localRotation);
        }

        [Fact]
        public void OnePressShowsAtMost400WorldShapes()
        {
            Run("load");
            // The pebbles sit at the origin, and the crate, ball and log are also in range, so 403
            // colliders qualify and one press shows 400.
            for (int i = 0; i < 400; i++) new GameObject("Pebble").AddComponent<SphereCollider>().radius = 0.1f;
            Assert.Contains("Showing 400 nearby colliders", Run("F11"));
        }
    }
}
