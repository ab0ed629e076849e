/*
 * Eases its element's offset toward TargetOffset on each enabled update and reports arrival. The
 * field offset holds the unrounded position, and the element receives it rounded to whole points.
 */
using Microsoft.Xna.Framework;
using System;
namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// When enabled, this automaticallys smoothens an element to the desired position
    /// </summary>
    public class UIFeature_AutoGoTo : UIFeatureBase {
        public bool ArrivedAtTarget { get; private set; }
        public event Action OnArriveAtTarget;
        public Vector2 TargetOffset;
        private Vector2 offset;
        public Vector2 Offset {
            get {
                return offset;
            }
            set {
                // Setting Offset moves both the position and the target, so the element jumps
                // there without easing.
                offset = value;
                TargetOffset = value;
            }
        }
        public float DistanceFromTarget {
            get {
                return Vector2.Distance(TargetOffset, offset);
            }
        }
        public float Strength {
            get; set;
        }
        public UIFeature_AutoGoTo(UIElementBase element, float strength = 0.2f) : base(element) {
            Strength = strength;
        }
        protected override void EnabledUpdate(bool awaitClose) {
            // Moves a Strength fraction of the remaining gap each update: from 0 toward 100 with
            // 0.2 this gives 20, 36, 48.8, approaching the target without reaching it exactly.
            offset += (TargetOffset - offset) * Strength;
            Element.Offset.Location = VectorMath.RoundToPoint(offset);
            // Arrival means within 0.5 units. OnArriveAtTarget fires once per arrival and can fire
            // again after the target moves away.
            if (DistanceFromTarget > 0.5f) {
                ArrivedAtTarget = false;
            } else if (!ArrivedAtTarget) {
                ArrivedAtTarget = true;
                OnArriveAtTarget?.Invoke();
            }
        }
        protected override void DisabledUpdate(bool awaitClose) {
            // Follows the element while disabled, so enabling resumes from wherever it currently
            // is.
            offset = Element.Offset.Location.ToVector2();
        }
    }
}
