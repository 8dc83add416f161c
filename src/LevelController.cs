/*
 * Builds a level from a pipe-delimited string, spawns each item as a child of this object, and
 * drives the simulation through an optional BaseFlow. Initialize should supply the flow before
 * Deserialize so the flow is told about every spawned item. Deserialize records the Metadata item
 * and any SleepStart components; StartSimulation wakes those sleepers and starts the clock. Update
 * then polls the flow each frame until it reports Completed or Failed, raising onCompleted or
 * onFailed. Serialize writes the children back in the same triplet format.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Water.Items;
using Water.Flows;
using Five;

namespace Water {
    public class LevelController : SceneSingleton<LevelController> {
        public Metadata Metadata {
            get { return metadata; }
        }

        /// <summary>
        /// Seconds since StartSimulation or the last ResetSimulationTimer, or 0 before the
        /// simulation has started.
        /// </summary>
        public float SimulationTime {
            get {
                if (!isSimulated) {
                    return 0;
                }

                return Time.time - simulationStartTime;
            }
        }

        public bool IsSimulated {
            get { return isSimulated; }
        }

        public bool IsFinished {
            get { return isFinished; }
        }

        public BaseFlow Flow {
            get { return flow; }
        }

        public string ThumbnailPrefix {
            get {
                if (flow == null)
                    return string.Empty;

                return flow.GetThumbnailPrefix();
            }
        }

        private Metadata metadata;
        /// <summary>
        /// Collected as items spawn, then all woken together by StartSimulation.
        /// </summary>
        private List<SleepStart> sleepStarts = new List<SleepStart>();
        private float simulationStartTime;
        private bool isSimulated;
        private bool isFinished;
        private BaseFlow flow;
        
        [HideInInspector]
        public UnityEvent onCompleted = new UnityEvent();
        [HideInInspector]
        public UnityEvent onFailed = new UnityEvent();
        [SerializeField, HideInInspector]
        public string editorGameClass;

        public void Initialize( BaseFlow flow ) {
            this.flow = flow;
            if ( flow != null ) {
                flow.OnInitialized();
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            if ( flow != null ) {
                flow.OnDestroyed();
            }
        }

        public void Ready() {
            flow.OnReady();
        }

        /// <summary>
        /// Restarts the SimulationTime clock without changing isSimulated.
        /// </summary>
        public void ResetSimulationTimer() {
            simulationStartTime = Time.time;
        }

        /// <summary>
        /// Start simulate gameplay
        /// </summary>
        public void StartSimulation() {
            // Repeat calls are ignored, so the sleepers are woken and the flow is notified only
            // once.
            if (isSimulated) {
                return;
            }

            // enable sleeping start
            for (int i = 0; i < sleepStarts.Count; i++) {
                sleepStarts[i].Simulate();
            }

            // enable tracking
            isSimulated = true;
            simulationStartTime = Time.time;

            if ( flow != null ) {
                flow.OnSimulationStarted();
            }
        }

        private void Update() {
            if ( isSimulated == false ) {
                return;
            }

            // Once an outcome is reported the flow is no longer polled, so only one of onCompleted
            // and onFailed fires, once.
            if ( isFinished ) {
                return;
            }

            if ( flow == null ) {
                return;
            }
                
            // Any other returned state keeps the level running.
            switch ( flow.OnUpdate() ) {
            case BaseFlow.State.Completed:
                onCompleted.Invoke();
                isFinished = true;
                break;
            case BaseFlow.State.Failed:
                onFailed.Invoke();
                isFinished = true;
                break;
            }
        }

        /// <summary>
        /// Loads the prefab by name from the items resources path and parents it here, so Serialize
        /// later finds it among the children. Renaming to the bare prefab name drops Unity's
        /// "(Clone)" suffix, which the name check in OnItemSpawned relies on.
        /// </summary>
        private void SpawnItem(string prefabName, string transformData, string itemData) {
            // deserialize and spawn the item
            var prefab = Resources.Load<Item>(AppController.ResourcesItemsPath + prefabName);
            var item = Instantiate(prefab, transform);
            item.name = prefabName;
            item.DeserializeTransform(transformData);
            item.Deserialize(itemData);

            OnItemSpawned(item);
        }

        private void OnItemSpawned(Item item) {
            // keep special reference
            if ( item.name == "Metadata" ) {
                metadata = item as Metadata;
            }

            // keep sleep start reference
            var sleepStart = item.GetComponent<SleepStart>();
            if (sleepStart != null) {
                this.sleepStarts.Add(sleepStart);
            }

            if ( flow != null ) {
                flow.OnItemSpawned(item);
            }
        }

        /// <summary>
        /// Fields are consumed in triplets of prefab name, transform data and item data, and each
        /// item spawns as soon as its third field is read. A trailing incomplete triplet is
        /// ignored; e.g. "A|t1|d1|B|t2" spawns only A. Because the split is on every '|', no field
        /// may itself contain one.
        /// </summary>
        public void Deserialize(string data) {
            // items
            var fields = data.Split('|');
            int mode = 0;
            string prefabName = string.Empty;
            string transformData = string.Empty;
            string itemData = string.Empty;
            for (int i = 0; i < fields.Length; i++) {
                if (mode == 0) {
                    prefabName = fields[i];
                    mode = 1;
                } else if (mode == 1) {
                    transformData = fields[i];
                    mode = 2;
                } else if (mode == 2) {
                    itemData = fields[i];

                    SpawnItem(prefabName, transformData, itemData);

                    mode = 0;
                }
            }

            if ( flow != null ) {
                flow.OnDeserialized();
            }
        }

        /// <summary>
        /// Uses the runtime type name as the prefab name, so an Item class and its prefab must
        /// share a name for Deserialize to load it back.
        /// </summary>
        public string Serialize() {
            var sb = new StringBuilder();

            var items = GetComponentsInChildren<Item>();
            for (int i = 0; i < items.Length; i++) {
                // prefab name
                sb.Append(items[i].GetType().Name);
                sb.Append("|");
                // transform
                sb.Append(items[i].SerializeTransform());
                sb.Append("|");
                // item data
                sb.Append(items[i].Serialize());

                // No separator after the last item, so the split in Deserialize yields exactly
                // three fields per item.
                if (i < items.Length - 1) {
                    sb.Append("|");
                }
            }

            return sb.ToString();
        }
    }
}
