// Stand-in for Five's small helpers: Wait, AudioManager, CameraEx and the vector extensions.
using UnityEngine;

namespace Five
{
    public static class Wait
    {
        public static readonly WaitForEndOfFrame ForEndOfFrame = new WaitForEndOfFrame();

        public static WaitForSeconds For(float seconds)
        {
            return new WaitForSeconds(seconds);
        }
    }

    /// <summary>Sound effects and music. There is no sound device, so nothing plays.</summary>
    public class AudioManager : Singleton<AudioManager>
    {
        public void Play(AudioClip clip, float pitch = 1f)
        {
        }

        public void PlayMusic(AudioClip clip)
        {
        }
    }

    /// <summary>The scene's main camera object.</summary>
    public class CameraEx : SceneSingleton<CameraEx>
    {
        public Camera Camera
        {
            get { return GetComponent<Camera>(); }
        }
    }

    public static class VectorExtensions
    {
        public static Vector2 ToVector2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static Vector3 ToVector3(this Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }
}
