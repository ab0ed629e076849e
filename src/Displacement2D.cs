/*
 * Computes motion under constant acceleration measured from a start time: displacement is ut +
 * ½at² and velocity is u + at, where t is current_time minus start_time.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    internal class Displacement2D
    {
        public Displacement2D(Vector2 vel, Vector2 acc, double starttime)
        {
            initial_velocity = vel;
            constant_acceleration = acc;
            start_time = starttime;
        }
        public Vector2 GetChangeInPosition(double current_time)
        {
            double timeTillNow = current_time - start_time;
            // Example: velocity (2, 0) and acceleration (0, 10), one second after the start, give
            // a displacement of (2, 5) and a velocity of (2, 10).
            return initial_velocity * (float)timeTillNow +
                        .5f * constant_acceleration *
                         (float)timeTillNow * (float)timeTillNow;
        }
        public Vector2 GetFinalVelocity(double current_time)
        {
            float timeTillNow = (float)(current_time - start_time);
            return initial_velocity + constant_acceleration * timeTillNow;
        }

        private Vector2 initial_velocity;
        private Vector2 constant_acceleration;
        private double start_time;
    }
}
