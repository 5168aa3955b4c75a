// Plain stand-in for the Spine runtime (spine-unity): plays named animations, each lasting one second.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour {
	public Spine.AnimationState state = new Spine.AnimationState ();
	public Spine.Skeleton skeleton = new Spine.Skeleton ();

	// a new state and skeleton: handlers added before are dropped
	public void Reset () {
		state = new Spine.AnimationState ();
		skeleton = new Spine.Skeleton ();
	}

	void Update () {
		state.Update (Time.deltaTime);
	}
}

namespace Spine {
	public class AnimationState {
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;
		public string animation;//the current animation's name
		bool loop;
		float time;
		int loops;

		public void ClearTracks () {
			animation = null;
		}

		public void SetAnimation (int trackIndex, string animationName, bool loop) {
			animation = animationName;
			this.loop = loop;
			time = 0;
			loops = 0;
		}

		// Complete is raised when the animation ends (each loop when looping)
		internal void Update (float delta) {
			if (animation == null || (!loop && loops > 0)) {
				return;
			}
			time += delta;
			if (time >= 0.999f) {
				time = 0;
				loops++;
				if (Complete != null) {
					Complete (this, 0, loops);
				}
			}
		}
	}

	public class Skeleton {
		public void SetToSetupPose () {
		}
	}
}
