using System.Collections.Generic;
using UnityEngine;
using Water.Items;
using Five;

namespace Water.Flows {
	/// <summary>
	/// The rules of one level class. LevelController forwards its lifecycle here and asks every
	/// simulated frame whether the level is still playing, completed or failed.
	/// </summary>
	public class BaseFlow {
		public enum State {
			Playing,
			Completed,
			Failed
		}

		protected string levelClass;
		protected long level;
		protected List<Pipe> pipes = new List<Pipe>();

		private float attemptStartTime;
		private bool isCompleted;
		private int stars;

		/// <summary>
		/// The stars recorded by the completion, 0 until the level completes.
		/// </summary>
		public int Stars {
			get { return stars; }
		}

		/// <summary>
		/// The level is taken from GameController here, so the flow still knows it while the scene is
		/// torn down.
		/// </summary>
		public virtual void OnInitialized() {
			levelClass = GameController.Instance.CurrentGameClass;
			level = GameController.Instance.CurrentLevel;
			attemptStartTime = Time.time;
		}

		/// <summary>
		/// An attempt that ends without completing (retry, home) still adds its time, so the playtime
		/// of a level keeps adding up over retries until a win logs it.
		/// </summary>
		public virtual void OnDestroyed() {
			if (!isCompleted) {
				AppController.Instance.IncrementLevelPlaytime(levelClass, level, Time.time - attemptStartTime);
			}
		}

		public virtual void OnReady() {
		}

		public virtual void OnSimulationStarted() {
			OpenPipes();
		}

		public virtual State OnUpdate() {
			return State.Playing;
		}

		public virtual void OnItemSpawned(Item item) {
			var pipe = item as Pipe;
			if (pipe != null) {
				pipes.Add(pipe);
			}
		}

		public virtual void OnDeserialized() {
		}

		/// <summary>
		/// Opening a pipe that is already open changes nothing, so a set may open them earlier.
		/// </summary>
		protected void OpenPipes() {
			for (int i = 0; i < pipes.Count; i++) {
				pipes[i].Open();
			}
		}

		/// <summary>
		/// The main set keeps the default prefix that level select reads. Any other set gets its own,
		/// e.g. "thumbs_dont_drop_", so its previews never overwrite those of the main levels.
		/// </summary>
		public virtual string GetThumbnailPrefix() {
			if (levelClass == "main") {
				return AppController.DefaultThumbnailPrefix;
			}

			return AppController.DefaultThumbnailPrefix + levelClass + "_";
		}

		/// <summary>
		/// Records the win: the stars, the playtime of every attempt so far, and the next level of the
		/// set as the one to play. The main set stays on its last level; a challenge set moves past
		/// it, which is how ChallengesController counts every level done before it starts over. A
		/// retry that is already running wins over a late completion, as in GameController, so
		/// nothing is recorded then.
		/// </summary>
		protected State Complete() {
			if (GameController.Instance.IsRetrying) {
				return State.Playing;
			}

			var app = AppController.Instance;
			stars = CountStars();
			isCompleted = true;

			var playtime = app.IncrementLevelPlaytime(levelClass, level, Time.time - attemptStartTime);
			app.CompleteLevel(levelClass, level, stars, playtime);
			app.ResetLevelPlaytime(levelClass, level);

			// Choose next level
			if (level < app.GetLevelCount(levelClass) || levelClass != "main") {
				app.ChooseLevel(levelClass, level + 1);
			}

			return State.Completed;
		}

		/// <summary>
		/// Stars from the share of ink left: 3 above two thirds, 2 above one third, else 1. A level
		/// without ink to spend earns all 3.
		/// </summary>
		private int CountStars() {
			var metadata = LevelController.Instance.Metadata;
			if (metadata == null || metadata.data.ink <= 0f) {
				return 3;
			}

			var ratio = DrawController.Instance.InkLeft / metadata.data.ink;
			if (ratio > 2f / 3f) {
				return 3;
			}
			if (ratio > 1f / 3f) {
				return 2;
			}
			return 1;
		}
	}
}
