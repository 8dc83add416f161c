/*
 * Emits water drops from the pipe's position while it is opened. Each drop leaves at a fixed
 * interval, with random jitter, pushed in the pipe's facing direction, and a splash sound plays on
 * a quarter-second cadence. Deserialize loads the JSON data; Start then applies it through
 * UpdatePipeData, which picks the visible pipe sprite and derives the direction vector, and copies
 * the configured drop count into the live counter. Open and Close gate Update. Drops from all
 * pipes are parented to one static container, created by the first Awake and emptied by
 * ClearWaters.
 */
using System;
using UnityEngine;
using Five;

namespace Water.Items {
    public class Pipe : Item {
        public enum Direction {
            Top,
            Right,
            Bottom,
            Left
        }

        [Serializable]
        public struct Data {
            public Direction direction;
            public float velocity;
            public float spawnRadius;
            public float waterInterval;
            public int waterCount;
        }

        public Data data;
        /// <summary>
        /// Remaining drops for this run, reset from data.waterCount in Start; -1 means unlimited
        /// and 0 stops emission.
        /// </summary>
        [HideInInspector]
        public int waterCount;
        [Header("Pipes")]
        public GameObject pipeHorizontal;
        public GameObject pipeVertical;

        /// <summary>
        /// Static, so it is shared by every pipe; the first Awake creates it and later pipes reuse
        /// it.
        /// </summary>
        private static Transform waterContainer;
        private AudioSource audioSource;
        private Vector3 directionVector;
        /// <summary>
        /// Time accumulated toward the next drop; the overshoot past waterInterval is carried over,
        /// not discarded.
        /// </summary>
        private float interval;
        private float soundInterval;
        private bool isOpened;
        private float directionAngle;

        public static Transform WaterContainer {
            get { return waterContainer; }
        }

        /// <summary>
        /// Always takes child 0 and detaches it before Destroy, because Destroy only takes effect
        /// at the end of the frame; without SetParent(null), childCount would never fall and the
        /// loop would not end.
        /// </summary>
        public static void ClearWaters() {
            while (waterContainer.childCount > 0) {
                var drop = waterContainer.GetChild(0);
                drop.SetParent(null);
                Destroy(drop.gameObject);
            }
        }

        private void Awake() {
            if (waterContainer == null) {
                waterContainer = new GameObject("Water Container").transform;
            }

            audioSource = GetComponent<AudioSource>();
        }

        private void Start() {
            UpdatePipeData();
            
            waterCount = data.waterCount;
        }

        private void Update() {
            if (!isOpened) {
                return;
            }

            // A count of -1 means endless flow; any other non-positive count stops both drops and
            // sound.
            if (waterCount > 0 || waterCount == -1) {
                interval += Time.deltaTime;
                // At most one drop per frame: if a frame covers several intervals, the surplus
                // stays in interval and drains over later frames. E.g. waterInterval 0.1 and
                // deltaTime 0.25 give one drop now, leave 0.15, and give another drop next frame.
                if (interval >= data.waterInterval) {
                    if (waterCount > 0 || waterCount == -1) {
                        // spawn one
                        var water = Spawner.Instance.Spawn("drop");
                        water.transform.SetParent(waterContainer);
                        // The jitter is a square of side 2 × spawnRadius around the pipe, with no
                        // z offset.
                        water.transform.position = transform.position + new Vector3(
                            UnityEngine.Random.Range(-data.spawnRadius, data.spawnRadius), 
                            UnityEngine.Random.Range(-data.spawnRadius, data.spawnRadius));
                        // directionVector has unit length, so data.velocity is the drop speed in
                        // world units per second.
                        water.GetComponent<Rigidbody2D>().velocity = directionVector.ToVector2() * data.velocity;

                        interval -= data.waterInterval;
                        // An unlimited count of -1 is never decremented.
                        if (waterCount > 0) {
                            waterCount--;
                        }
                    }
                }

                soundInterval += Time.deltaTime;
                // While water remains, the sound replays every 0.25 s at a random pitch between
                // 0.8 and 1.2; when SFX are muted the sound is skipped but the timer still
                // advances.
                if (soundInterval >= .25f) {
                    if (Albeza.AlbezaController.Instance.IsSFXMuted == false)
                    {
                        audioSource.pitch = UnityEngine.Random.Range(.8f, 1.2f);
                        audioSource.Play();
                    }
                    soundInterval -= .25f;
                }
            }
        }

        /// <summary>
        /// Maps the direction to an angle counterclockwise from up (Top 0, Left 90, Bottom 180,
        /// Right 270) and shows the matching sprite rotated to face it. It then rotates Vector2.up
        /// by that angle; e.g. Right's 270° turns (0,1) into (1,0).
        /// </summary>
        private void UpdatePipeData() {
            // Both sprites are hidden first so only the chosen one stays visible.
            pipeHorizontal.SetActive(false);
            pipeVertical.SetActive(false);
            switch (data.direction) {
                case Direction.Top:
                    directionAngle = 0;
                    pipeVertical.SetActive(true);
                    pipeVertical.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    break;
                case Direction.Right:
                    directionAngle = 270;
                    pipeHorizontal.SetActive(true);
                    pipeHorizontal.transform.localRotation = Quaternion.identity;
                    break;
                case Direction.Bottom:
                    directionAngle = 180;
                    pipeVertical.SetActive(true);
                    pipeVertical.transform.localRotation = Quaternion.identity;
                    break;
                case Direction.Left:
                    directionAngle = 90;
                    pipeHorizontal.SetActive(true);
                    pipeHorizontal.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    break;
            }
            directionVector = Quaternion.Euler(0, 0, directionAngle) * Vector2.up;
        }

        public void Open() {
            isOpened = true;
        }

        public void Close() {
            isOpened = false;
        }

        public override void OnDataUpdatedInEditor() {
            UpdatePipeData();
        }

        /// <summary>
        /// Recomputes the direction on every gizmo draw, so the red line follows data edited in the
        /// Inspector, even outside play mode.
        /// </summary>
        private void OnDrawGizmos() {
            Gizmos.color = Color.red;
            UpdatePipeData();
            Gizmos.DrawLine(transform.position, transform.position + directionVector);
        }

        #region Serialization

        /// <summary>
        /// Only replaces data; the sprite, direction vector and waterCount are applied later, in
        /// Start or through OnDataUpdatedInEditor.
        /// </summary>
        public override void Deserialize(string data) {
            this.data = JsonUtility.FromJson<Data>(data);
        }

        public override string Serialize() {
            return JsonUtility.ToJson(data);
        }
        #endregion
    }
}
