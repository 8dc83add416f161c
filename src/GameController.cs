/*
 * Runs one level inside the additively loaded "Game" scene. Start reads the class and level stored
 * by SetGameInfo, builds the flow, view and level through LevelController, and listens for its
 * completion and failure. Update enforces the simulation time limit and resumes a retry that was
 * put off while a fade was running. Retry and Home both block input, fade, clear water and unload
 * the scene; Retry then reloads it, carrying hint state across through the static showHintOnRetry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Five;
using Albeza;
using Water.Items;
using Water.Flows;
using Water.Flows.Views;

namespace Water
{
	public class GameController : SceneSingleton<GameController>
	{
		/// <summary>
		/// Static so the choice survives the scene reload; SetGameInfo has to run before the Game
		/// scene's Start reads these.
		/// </summary>
		private static string selectedGameClass;
		private static long selectedLevel;

		public static void SetGameInfo(string gameClass, long level)
		{
			selectedGameClass = gameClass;
			selectedLevel = level;
		}

		/// <summary>
		/// Set just before a retry reloads the scene, then read and cleared by the next Start, so a
		/// hint is shown at most once per retry.
		/// </summary>
		public static bool showHintOnRetry = false;

		private bool isRetrying;
		private bool retryHalted;
		private bool isCompleted;
		private bool isTimerDisabled;

		private long currentLevel;
		private BaseFlowView view;
		public BaseFlowView View { get { return this.view; } }
		public string CurrentGameClass { get { return selectedGameClass; } }
		public long CurrentLevel { get { return this.currentLevel; } }

		public bool IsRetrying { get { return this.isRetrying; } }
		public bool IsCompleted { get { return this.isCompleted; } }

		private float simulationMaxDuration;
		private float simulationMinResetDuration;
		/// <summary>
		/// Example: a max duration of 20 with 18.5 seconds simulated leaves 1.5; once this reaches
		/// zero, Update retries the level.
		/// </summary>
		public float TimeRemaining { get { return this.simulationMaxDuration - LevelController.Instance.SimulationTime; } }
		public float SimulationMaxDuration { get { return this.simulationMaxDuration; } }
		public float SimulationMinResetDuration { get { return this.simulationMinResetDuration; } }
		private void Start()
		{
			PanelFade.Hide();
			this.simulationMaxDuration = RemoteVars.Get<float>("game", "sim_max_duration");
			this.simulationMinResetDuration = RemoteVars.Get<float>("game", "sim_min_reset_duration");

			WaterCamera.Instance.SetColor(Cosmetics.GetUsedWater().color);

			this.currentLevel = selectedLevel;

			LevelController.Instance.Initialize(AppController.Instance.LoadFlow(selectedGameClass));
			this.view = Instantiate(AppController.Instance.LoadView(selectedGameClass));
			this.view.Initialize();

			LevelController.Instance.onCompleted.AddListener(this.LevelController_onComplete);
			LevelController.Instance.onFailed.AddListener(this.LevelController_onFailed);

			LevelController.Instance.Deserialize(AppController.Instance.LoadLevel(selectedGameClass, this.currentLevel).text);
			LevelController.Instance.Ready();

			if (!DrawController.Instance.IsTutorial && showHintOnRetry)
			{
				DrawController.Instance.Hint();
			}

			showHintOnRetry = false;

			AlbezaController.Instance.RefreshAllAds();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Resources.UnloadUnusedAssets();

			if (this.view != null)
			{
				Destroy(this.view.gameObject);
			}
		}

		private void Update()
		{
			// Resumes a retry that Retry deferred because a fade was running; it also waits until
			// exactly two scenes are loaded.
			if (this.retryHalted && !PanelFade.Instance.isFading && SceneManager.sceneCount == 2)
			{
				this.Retry();
			}

			// The isRetrying and isCompleted checks keep a time-out from firing again while a
			// retry or a completion is already underway.
			if (LevelController.Instance.IsSimulated && !this.isRetrying && !this.isCompleted && !this.isTimerDisabled && this.TimeRemaining <= 0)
			{
				if (selectedGameClass == "main")
				{
					((MainFlow)LevelController.Instance.Flow).LogFailureEvent();
				}

				this.Retry();
			}
		}

		public void EnableTimer()
		{
			this.isTimerDisabled = false;
		}

		public void DisableTimer()
		{
			this.isTimerDisabled = true;
		}

		public void TryToResetSimulationTimer()
		{
			// Example: with a minimum reset duration of 3, a reset happens at 5 seconds left but
			// not at 2.
			if (this.TimeRemaining > this.simulationMinResetDuration)
			{
				LevelController.Instance.ResetSimulationTimer();
			}
		}

		public void Home()
		{
			AlbezaController.Instance.DisableInput();

			PanelFade.Show(() => 
			{
				AlbezaController.Instance.EnableInput();

				Pipe.ClearWaters();

				SceneManager.UnloadSceneAsync("Game");

				MainController.Instance.Start();
			});
		}

		public void Retry()
		{
			// The first call marks the retry; if a fade is running it only flags retryHalted and
			// returns. The later call from Update skips this block because isRetrying is already
			// true, and goes on to reload.
			if (!this.isRetrying)
			{
				this.isRetrying = true;

				if (PanelFade.Instance.isFading)
				{
					this.retryHalted = true;

					return;
				}
			}

			AppController.Instance.ChooseLevel(selectedGameClass, this.currentLevel);

			AlbezaController.Instance.DisableInput();

			PanelFade.Show(() => 
			{
				AlbezaController.Instance.EnableInput();

				Pipe.ClearWaters();

				// Read before the scene is unloaded so the next Start can show the hint again.
				showHintOnRetry = DrawController.Instance.IsHintShown;

				SceneManager.UnloadSceneAsync("Game");
				SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			});
		}

		private void LevelController_onComplete()
		{
			// A level that is being reloaded cannot count as completed.
			if (this.isRetrying)
			{
				return;
			}

			if (DrawController.Instance != null)
			{
				DrawController.Instance.UpdateDrawings(true);
				DrawController.Instance.SetDrawMode(DrawController.DrawMode.Disabled);
			}


			this.isCompleted = true;

			this.view.OnCompleted();
		}

		private void LevelController_onFailed()
		{
			// A failure that arrives while a retry is underway is ignored; otherwise it starts
			// one.
			if (this.isRetrying)
			{
				return;
			}

			this.Retry();
		}
	}
}
