// Stand-in for AnySync's SyncBuffer: keeps the keyframes received over the network and plays them
// back, interpolating position and rotation over each keyframe's interval (an interval of 0 jumps).
using System.Collections.Generic;
using UnityEngine;

namespace AnySync
{
    public class SyncBuffer : MonoBehaviour
    {
        public struct Keyframe
        {
            public float InterpolationTime;
            public Vector3 Position;
            public Quaternion Rotation;
        }

        // keyframes[0] is the one last reached; playbackTime runs from it towards keyframes[1].
        private readonly List<Keyframe> keyframes = new List<Keyframe>();
        private float playbackTime;

        public bool HasKeyframes { get { return keyframes.Count > 0; } }
        public Keyframe LastReceivedKeyframe { get; private set; }
        public Vector3 Position { get; private set; }
        public Quaternion Rotation { get; private set; }

        public void AddKeyframe(float interpolationTime, Vector3 position, Quaternion rotation)
        {
            LastReceivedKeyframe = new Keyframe { InterpolationTime = Mathf.Max(0f, interpolationTime), Position = position, Rotation = rotation };
            keyframes.Add(LastReceivedKeyframe);
            if (keyframes.Count == 1)
            {
                playbackTime = 0f;
                Position = position;
                Rotation = rotation;
            }
        }

        public void UpdatePlayback(float deltaTime)
        {
            if (keyframes.Count == 0)
                return;
            playbackTime += deltaTime;
            while (keyframes.Count > 1 && playbackTime >= keyframes[1].InterpolationTime)
            {
                playbackTime -= keyframes[1].InterpolationTime;
                keyframes.RemoveAt(0);
            }
            if (keyframes.Count == 1)
            {
                // Out of keyframes: hold the last one until the next arrives.
                playbackTime = 0f;
                Position = keyframes[0].Position;
                Rotation = keyframes[0].Rotation;
                return;
            }
            float t = playbackTime / keyframes[1].InterpolationTime;
            Position = Vector3.Lerp(keyframes[0].Position, keyframes[1].Position, t);
            Rotation = Quaternion.Slerp(keyframes[0].Rotation, keyframes[1].Rotation, t);
        }
    }
}
