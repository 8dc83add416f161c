using System;
using System.Linq;
using System.Reflection;
using Five;
using UnityEngine;
using UnityEngine.Events;
using Water.Flows.Views;
using Water.Items;
using Object = UnityEngine.Object;

namespace Water.Player
{
    /// <summary>
    /// The prefabs the code loads: Items/&lt;piece&gt; for every level piece, Views/&lt;class&gt; for every play mode, and
    /// the Spawner's pooled objects under Spawner/&lt;name&gt;.
    /// </summary>
    public static class Prefabs
    {
        public const int WaterLayer = 4;

        public static readonly string[] SpawnerPrefabs = { "drop", "steam", "line", "line_collider", "hint" };

        public static void Register()
        {
            foreach (var type in typeof(Item).Assembly.GetTypes().Where(t => typeof(Item).IsAssignableFrom(t) && !t.IsAbstract))
            {
                Host.RegisterPrefab("Items/" + type.Name, () => Piece(type));
            }

            Host.RegisterPrefab("Views/main", () => View<MainFlowView>("main"));
            Host.RegisterPrefab("Views/dont_drop", () => View<DontDropFlowView>("dont_drop"));
            Host.RegisterPrefab("Views/turn_on", () => View<TurnOnFlowView>("turn_on"));
            Host.RegisterPrefab("Views/flip", () => View<FlipFlowView>("flip"));

            Host.RegisterPrefab("Spawner/drop", Drop);
            Host.RegisterPrefab("Spawner/steam", () => Build.Object("steam").AddComponent<ParticleTimer>().Also(t => t.duration = 1f));
            Host.RegisterPrefab("Spawner/line", Line);
            Host.RegisterPrefab("Spawner/line_collider", () => Build.Object("line_collider").AddComponent<BoxCollider2D>());
            Host.RegisterPrefab("Spawner/hint", () =>
            {
                var hint = Build.Object("hint").AddComponent<Hint>();
                hint.lineRenderer = hint.gameObject.AddComponent<LineRenderer>();
                hint.boxCollider = hint.gameObject.AddComponent<BoxCollider2D>();
                hint.boxCollider.isTrigger = true;
                return hint;
            });
        }

        /// <summary>A drop of water: a dynamic body with a small circle on the water layer, tagged "Drop", pooled back once it falls off screen.</summary>
        private static Object Drop()
        {
            var go = Build.Object("drop");
            go.layer = WaterLayer;
            go.tag = "Drop";
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 0.1f;
            go.AddComponent<Rigidbody2DStopper>().unSpawnOnDisabled = true;
            return go;
        }

        /// <summary>A drawn line: a body that stays where it is drawn and a renderer; its segment colliders come from the Spawner.</summary>
        private static Object Line()
        {
            var line = Build.Object("line").AddComponent<Line>();
            line.rb = line.gameObject.AddComponent<Rigidbody2D>();
            line.rb.isKinematic = true;
            line.lineRenderer = line.gameObject.AddComponent<LineRenderer>();
            return line;
        }

        private static readonly string[] Dynamic = { "Ball1", "Ball2", "Board", "Triangle1" };
        private static readonly string[] Pinned = { "PinBoard1", "PinShape", "PinwheelPower1" };

        /// <summary>
        /// A level piece: its component, a body where it moves (falling pieces sleep until the simulation starts,
        /// pinned ones are held), a circle or box collider, and what the editor's Reset would wire. The pinwheel has
        /// two crossed blades and its hinge (PinwheelHinge); the glass and the falling pieces come to rest where they land (RestOnLanding).
        /// </summary>
        private static Object Piece(Type type)
        {
            var go = Build.Object(type.Name);
            var name = type.Name;
            if (name == "Metadata" || name == "Label") return Build.Fill((Item)go.AddComponent(type));
            if (typeof(PinShapeBase).IsAssignableFrom(type))
            {
                var shape = Build.Object("shape", go.transform);
                shape.AddComponent<SpriteRenderer>();
                shape.AddComponent<Rigidbody2D>().isKinematic = true;
                shape.AddComponent<BoxCollider2D>();
                go.AddComponent<FixedJoint2D>();
            }
            else if (name != "Pipe" && name != "PowerGenerator" && name != "LightBulb")
            {
                go.AddComponent<SpriteRenderer>();
                Collider2D collider = name.Contains("Ball") ? go.AddComponent<CircleCollider2D>() : (Collider2D)go.AddComponent<BoxCollider2D>();
                collider.isTrigger = name == "DisabledZone1";
                if (Dynamic.Contains(name)) go.AddComponent<SleepStart>().gameObject.AddComponent<RestOnLanding>();
                else if (Pinned.Any(name.StartsWith) || name == "Glass") go.AddComponent<Rigidbody2D>().isKinematic = true;
                if (name.StartsWith("PinBoard")) go.AddComponent<FixedJoint2D>();
            }

            if (name == "Pipe") go.AddComponent<AudioSource>();
            if (name == "Glass")
            {
                ((BoxCollider2D)go.GetComponent<Collider2D>()).size = new Vector2(1.2f, 1.6f);
                go.AddComponent<FlipGlass>();
                go.AddComponent<RestOnLanding>();
                for (var i = 0; i < 3; i++)
                {
                    var trigger = Build.Object("trigger" + i, go.transform).AddComponent<CircleCollider2D>();
                    trigger.isTrigger = true;
                    trigger.radius = 0.3f;
                    trigger.transform.localPosition = new Vector3(0, -0.5f + 0.5f * i);
                }
            }

            if (name == "PinwheelPower1")
            {
                ((BoxCollider2D)go.GetComponent<Collider2D>()).size = new Vector2(2.4f, 0.4f);
                go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 2.4f);
                go.AddComponent<PinwheelHinge>();
            }

            var item = (Item)go.AddComponent(type);
            var reset = type.GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic);
            if (reset != null) reset.Invoke(item, null);
            var rb = type.GetField("rb");
            if (rb != null && rb.GetValue(item) == null) rb.SetValue(item, go.GetComponentInChildren<Rigidbody2D>(true));

            if (item is Glass glass) glass.waterLayerMask = 1 << WaterLayer;
            if (item is Turbine1 turbine) turbine.data = new Turbine1.Data(-80);
            if (item is HotItem hot) hot.audioSource = go.AddComponent<AudioSource>();
            return Build.Fill(item);
        }

        /// <summary>
        /// The play view of a class: its texts and panels are blank placeholders named after their fields; the texts of
        /// a challenge view's result and revive panels sit on those panels, so they show with them, and so do their
        /// buttons. Retry, Home and Hint sit on the view; Next on the completion panel, where the view has one.
        /// </summary>
        private static Object View<T>(string levelClass) where T : BaseFlowView
        {
            var view = Build.Ui("View " + levelClass).gameObject.AddComponent<T>();
            if (view is MainFlowView main)
            {
                var tutorial = Build.Ui("tutorialChallenges", view.transform).gameObject;
                main.tutorialChallenges = tutorial.AddComponent<TutorialChallengesController>();
                main.tutorialChallenges.tutorialController = tutorial.AddComponent<TutorialController>();
                Build.Text(tutorial.transform, "tutorialChallenges", "Challenges unlocked: PlayChallenges or Skip");
                Build.Button(tutorial.transform, main.tutorialChallenges.PlayChallenges);
                Build.Button(tutorial.transform, main.tutorialChallenges.Skip);
                tutorial.SetActive(false);
            }

            Build.Fill(view);
            foreach (var handler in new UnityAction[] { view.Retry, view.Home, view.Hint }) Build.Button(view.transform, handler);
            if (view is MainFlowView completed) Build.Button(completed.panelCompleted, view.Next);
            if (view is DontDropFlowView dontDrop)
            {
                dontDrop.rewardText.transform.SetParent(dontDrop.panelResult, false);
                dontDrop.rewardVideoText.transform.SetParent(dontDrop.panelResult, false);
                foreach (var handler in new UnityAction[] { dontDrop.Claim, dontDrop.ClaimVideo, view.Next }) Build.Button(dontDrop.panelResult, handler);
            }

            if (view is FlipFlowView flip)
            {
                flip.starsText.transform.SetParent(flip.panelCompleted, false);
                flip.revivePriceText.transform.SetParent(flip.panelRevive, false);
                Build.Button(flip.panelCompleted, view.Next);
                Build.Button(flip.panelRevive, flip.Revive);
                Build.Button(flip.panelRevive, flip.GiveUp);
            }

            return view;
        }

        private static T Also<T>(this T value, Action<T> set)
        {
            set(value);
            return value;
        }
    }
}
