using System.Collections.Generic;
using UnityEngine;
using Five;
using Water.Items;

namespace Water
{
	/// <summary>
	/// Turns the pointer into ink strokes in the "Game" scene. Each finished stroke becomes a Line
	/// with one box collider per segment, and the first one starts the simulation.
	/// </summary>
	public class DrawController : SceneSingleton<DrawController>
	{
		public enum DrawMode
		{
			Disabled,
			Enabled
		}

		/// <summary>
		/// A drag shorter than this, in world units, adds no point, so a still finger does not
		/// pile up zero-length segments.
		/// </summary>
		private const float MinPointDistance = 0.1f;
		private const float LineWidth = 0.15f;

		private DrawMode drawMode = DrawMode.Enabled;
		private float inkLeft;
		private bool isInkLoaded;
		private bool isHintShown;

		private Line line;
		private List<Vector2> points = new List<Vector2>();
		private List<Line> lines = new List<Line>();
		private List<Hint> hints = new List<Hint>();

		/// <summary>
		/// Read on first use, because the level data may be deserialized after this controller
		/// starts.
		/// </summary>
		public float InkLeft
		{
			get
			{
				this.LoadInk();
				return this.inkLeft;
			}
		}

		public bool IsHintShown { get { return this.isHintShown; } }

		public bool IsTutorial
		{
			get
			{
				if (GameController.Instance == null || GameController.Instance.View == null)
				{
					return false;
				}

				var tutorial = GameController.Instance.View.GetComponentInChildren<TutorialController>();
				return tutorial != null && tutorial.IsRunning;
			}
		}

		public void SetDrawMode(DrawMode mode)
		{
			this.drawMode = mode;
		}

		private void LoadInk()
		{
			if (this.isInkLoaded || LevelController.Instance == null || LevelController.Instance.Metadata == null)
			{
				return;
			}

			this.inkLeft = LevelController.Instance.Metadata.data.ink;
			this.isInkLoaded = true;
		}

		/// <summary>
		/// Shows the level's hint strokes once. Later calls do nothing, so a paid hint is never
		/// spawned twice.
		/// </summary>
		public void Hint()
		{
			if (this.isHintShown)
			{
				return;
			}

			var metadata = LevelController.Instance.Metadata;
			if (metadata == null)
			{
				return;
			}

			this.isHintShown = true;

			if (metadata.data.hints == null)
			{
				return;
			}

			for (var i = 0; i < metadata.data.hints.Length; i++)
			{
				var data = metadata.data.hints[i];
				var hint = Spawner.Instance.Spawn("hint").GetComponent<Hint>();
				hint.SetData(data.points);
				hint.transform.position = data.position;
				hint.transform.rotation = Quaternion.Euler(0, 0, data.rotation);
				this.hints.Add(hint);
			}
		}

		/// <summary>
		/// With capture, the current drawing is saved as the level's preview for level select.
		/// </summary>
		public void UpdateDrawings(bool capture)
		{
			if (capture && ThumbnailCapturer.Instance != null)
			{
				ThumbnailCapturer.Instance.Capture(GameController.Instance.CurrentLevel, LevelController.Instance.ThumbnailPrefix);
			}
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				this.BeginStroke(this.GetPointer());
			}
			else if (Input.GetMouseButton(0) && this.line != null)
			{
				this.ExtendStroke(this.GetPointer());
			}

			if (Input.GetMouseButtonUp(0) && this.line != null)
			{
				this.EndStroke();
			}
		}

		private Vector2 GetPointer()
		{
			return CameraEx.Instance.Camera.ScreenToWorldPoint(Input.mousePosition).ToVector2();
		}

		private void BeginStroke(Vector2 point)
		{
			this.LoadInk();

			if (this.drawMode == DrawMode.Disabled || LevelController.Instance.IsFinished || this.inkLeft <= 0)
			{
				return;
			}

			// A zero-direction raycast tests only the collider under the point.
			var hit = Physics2D.Raycast(point, Vector2.zero);
			if (hit.collider != null && hit.collider.GetComponentInParent<DisabledZone1>() != null)
			{
				return;
			}

			this.line = Spawner.Instance.Spawn("line").GetComponent<Line>();
			this.line.Init();
			// The stroke hangs still while it is drawn and only falls once released.
			this.line.rb.simulated = false;

			var color = Cosmetics.GetUsedPencil().inkColor;
			this.line.lineRenderer.startColor = color;
			this.line.lineRenderer.endColor = color;

			this.lines.Add(this.line);

			this.points.Clear();
			this.points.Add(point);
			this.UpdateLineRenderer();
		}

		/// <summary>
		/// Spends ink by the segment's length. The segment that runs out is cut short to the ink
		/// left, and the stroke grows no further.
		/// </summary>
		private void ExtendStroke(Vector2 point)
		{
			if (this.inkLeft <= 0)
			{
				return;
			}

			var last = this.points[this.points.Count - 1];
			var distance = Vector2.Distance(last, point);
			if (distance < MinPointDistance)
			{
				return;
			}

			if (distance > this.inkLeft)
			{
				point = last + (point - last).normalized * this.inkLeft;
				distance = this.inkLeft;
			}

			this.inkLeft = Mathf.Max(0, this.inkLeft - distance);
			this.points.Add(point);
			this.UpdateLineRenderer();
		}

		private void EndStroke()
		{
			var finished = this.line;
			this.line = null;

			// A tap spent no ink, so there is nothing to refund.
			if (this.points.Count < 2)
			{
				this.lines.Remove(finished);
				finished.ClearColliders();
				Spawner.Instance.UnSpawn(finished.gameObject);
				return;
			}

			for (var i = 1; i < this.points.Count; i++)
			{
				var a = this.points[i - 1];
				var b = this.points[i];
				var segment = b - a;

				var segmentObject = Spawner.Instance.Spawn("line_collider");
				segmentObject.transform.SetParent(finished.transform);
				segmentObject.transform.position = (a + b) * 0.5f;
				segmentObject.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(segment.y, segment.x) * Mathf.Rad2Deg);

				var boxCollider = segmentObject.GetComponent<BoxCollider2D>();
				boxCollider.size = new Vector2(segment.magnitude, LineWidth);
				finished.colliders.Add(boxCollider);
			}

			finished.rb.simulated = true;

			// Only the first stroke counts, because StartSimulation ignores later calls.
			LevelController.Instance.StartSimulation();
		}

		private void UpdateLineRenderer()
		{
			var positions = new Vector3[this.points.Count];
			for (var i = 0; i < positions.Length; i++)
			{
				positions[i] = this.points[i].ToVector3();
			}

			this.line.lineRenderer.positionCount = positions.Length;
			this.line.lineRenderer.SetPositions(positions);
		}

		/// <summary>
		/// Lines and hints are pooled outside this scene, so they are handed back to the Spawner
		/// before the scene goes. Ones already recycled are inactive and skipped.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			for (var i = 0; i < this.lines.Count; i++)
			{
				var line = this.lines[i];
				if (line != null && line.gameObject.activeSelf)
				{
					line.ClearColliders();

					if (Spawner.Instance != null)
					{
						Spawner.Instance.UnSpawn(line.gameObject);
					}
				}
			}

			for (var i = 0; i < this.hints.Count; i++)
			{
				if (this.hints[i] != null && this.hints[i].gameObject.activeSelf && Spawner.Instance != null)
				{
					Spawner.Instance.UnSpawn(this.hints[i].gameObject);
				}
			}

			this.lines.Clear();
			this.hints.Clear();
		}
	}
}
