/*
 * Averages the frame rate over windows of just over one second of real time; Update must run once
 * per frame to count frames, and each result is reported through OnCalculated.
 */
using System;

namespace Garvetra.Unity
{
    public class MeasureFPS
    {
        private int frameCount = 0;
        private float dt = 0.0f;
        private float fps = 0.0f;
        private float updateDeltaTime = 1.0f;
        
        private float prevTime = UnityEngine.Time.realtimeSinceStartup;

        public event Action<float> OnCalculated = delegate {};

        public MeasureFPS()
        {
            if (UnityEngine.Time.unscaledDeltaTime > 0)
            {
                fps = (1.0f / UnityEngine.Time.unscaledDeltaTime);
            }
            else
            {
                fps = 60;
            }
        }

        public float FPS
        {
            get { return fps; }
        }

        public void Update()
        {
            float curTime = UnityEngine.Time.realtimeSinceStartup;
            float timePassed = curTime - prevTime;
            prevTime = curTime;
            
            ++frameCount;
            dt += timePassed;

            // Example: 61 frames over 1.02 s give 61 / 1.02 ≈ 59.8; the 0.02 s surplus carries
            // into the next window while the frame count restarts at zero. Whole windows of
            // surplus, after a frame of several seconds, are dropped.
            if (dt > updateDeltaTime)
            {
                fps = frameCount / dt;
                frameCount = 0;
                dt %= updateDeltaTime;
                OnCalculated(fps);
            }
        }
    }
}
