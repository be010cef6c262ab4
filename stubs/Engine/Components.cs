// Stand-in for the Unity engine's camera, animation, audio, sprite, texture and collider components and assets (state only: nothing is drawn or heard).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The first active and enabled camera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Orthographic projection looking down +z from the camera's position (rotation ignored).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float pixelWidth = Screen.width * rect.width;
            float pixelHeight = Screen.height * rect.height;
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            float sx = Screen.width * rect.x + pixelWidth * (0.5f + d.x / (2f * halfWidth));
            float sy = Screen.height * rect.y + pixelHeight * (0.5f + d.y / (2f * halfHeight));
            return new Vector3(sx, sy, d.z);
        }
    }

    // No animation controller: parameters are kept, nothing plays.
    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName, int layer, float normalizedTime) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
    }

    // No clips: Play does nothing and isPlaying stays false.
    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public void Stop() { }
    }

    public class AudioClip : Object
    {
    }

    // State only, no sound.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Not Unity's: how many one-shots were played, so a host or a test can see them.
        public int oneShotCount;

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { oneShotCount++; }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // The screen is never read: the answer is a red pixel, so a wait for the splash ends.
        public Color GetPixel(int x, int y) { return new Color(1f, 0f, 0f, 1f); }
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }
}
