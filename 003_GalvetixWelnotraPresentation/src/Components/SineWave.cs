using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Presentation.Setup;
using UnityEngine;
using UnityEngine.Serialization;

namespace Galvetix.Welnotra.Presentation.Components
{
    /// <summary>
    /// Draws one sine period across the line, scrolling by the metronome while audio plays and held
    /// still when stopped.
    /// </summary>
    public class SineWave : MonoBehaviour
    {
        // Reference to the LineRenderer component
        public LineRenderer lineRenderer;

        // Number of points in the sine wave
        public int points;

        // Amplitude of the sine wave
        public float amplitude = 1f;

        // Number of beats per minute
        public int bpm = 60;

        // Number of beats per sine wave
        public int beats = 16;

        // Offset between 0 and 1 to offset the position of the beginning of the wave
        public float position;

        // Scaling factor to adjust the size of the sine wave
        public Vector2 scale = new(100f, 100f);

        private Vector3[] _positions;

        private void Start()
        {
            // Enable the LineRenderer component
            lineRenderer.enabled = true;

            // Initialize the array of points
            _positions = new Vector3[points];
        }

        private void Update()
        {
            // Check if the LineRenderer component is assigned
            if (lineRenderer != null)
            {
                // Draw the sine wave
                Draw(App.Cells.Audio.Cells.State.Value.Playing ? PersistentGameObjectSingleton<Metronome>.Instance.SecondsSinceStart : 0f);
            }
        }

        private void OnValidate()
        {
            _positions = new Vector3[points];
            // OnValidate can run before Start, so the renderer is looked up here and the point
            // array rebuilt at the new size.
            if (lineRenderer == null) lineRenderer = GetComponent<LineRenderer>();

            // Check if the LineRenderer component is assigned
            if (lineRenderer != null)
            {
                // Set the number of points in the LineRenderer component
                lineRenderer.positionCount = points;

                // Draw the sine wave
                Draw(0f);
            }
        }

        private void Draw(float time)
        {
            // Duration of the sine wave
            var duration = 60f / bpm * beats;

            // Offset within the duration scaled between 0 and 1
            var offset = (time % duration) / duration;

            // Loop through each point in the sine wave
            for (var i = 0; i < points; i++)
            {
                // Calculate the normalized position of the point
                var t = i / (float)(points - 1);

                // Calculate the x-coordinate of the point
                var x = Mathf.Lerp(0, 1, t);

                // Calculate the y-coordinate of the point
                var y = amplitude * Mathf.Sin(2f * Mathf.PI * (x + offset) + 2f * Mathf.PI * position);

                // Set the position of the current point in the LineRenderer component
                _positions[i] = new Vector3(x * scale.x, y * scale.y);
            }

            // Set the positions of the LineRenderer component
            lineRenderer.SetPositions(_positions);
        }
    }
}
