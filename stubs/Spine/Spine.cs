// Stand-in for the Spine runtime (namespace Spine): skeleton data with named skins and animations, and an animation state advanced by time.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skin
	{
		// Public here: the skin panel reads `name`, which the real runtime keeps internal to its own assembly.
		public string name;

		public Skin(string name)
		{
			this.name = name;
		}
	}

	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		internal string Name { get; private set; }
		internal float Duration { get; private set; }
	}

	public class SkeletonData
	{
		public SkeletonData(IEnumerable<Skin> skins, IEnumerable<Animation> animations)
		{
			Skins = new List<Skin>(skins);
			Animations = new List<Animation>(animations);
		}

		public List<Skin> Skins { get; private set; }
		internal List<Animation> Animations { get; private set; }

		public Skin FindSkin(string skinName)
		{
			return Skins.Find(s => s.name == skinName);
		}

		internal Animation FindAnimation(string animationName)
		{
			return Animations.Find(a => a.Name == animationName);
		}
	}

	public class Skeleton
	{
		internal Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }

		public void SetSkin(string skinName)
		{
			if (Data.FindSkin(skinName) == null)
				throw new ArgumentException("Skin not found: " + skinName, "skinName");
		}
	}

	public class TrackEntry
	{
		internal Animation Animation { get; set; }
		internal bool Loop { get; set; }
		internal float TrackTime { get; set; }

		// Fires at the end of each loop, or once at the end of a non-looping animation.
		public event AnimationState.TrackEntryDelegate Complete;

		internal void OnComplete()
		{
			if (Complete != null)
				Complete(this);
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		private readonly SkeletonData data;
		private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		internal AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName);
			if (animation == null)
				throw new ArgumentException("Animation not found: " + animationName, "animationName");
			TrackEntry entry = new TrackEntry { Animation = animation, Loop = loop };
			tracks[trackIndex] = entry;
			return entry;
		}

		internal void Update(float delta)
		{
			foreach (TrackEntry entry in new List<TrackEntry>(tracks.Values))
			{
				float duration = entry.Animation.Duration;
				int before = (int)(entry.TrackTime / duration);
				entry.TrackTime += delta;
				if ((int)(entry.TrackTime / duration) > before && (entry.Loop || before == 0))
					entry.OnComplete();
			}
		}
	}
}
