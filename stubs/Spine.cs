// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton holds its skin, slots and
// attachments by name and exists from the frame after Awake; AnimationState plays named
// animations on tracks on the game clock, and a non-looping one completes after one second.
// Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[16];
        public int Count;

        internal void Set(int index, T item)
        {
            if (index >= Items.Length) Array.Resize(ref Items, index + 8);
            Items[index] = item;
            Count = Math.Max(Count, index + 1);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Take(Count).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Attachment
    {
        public string Name { get; }

        public Attachment(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }
    }

    public class AtlasRegion
    {
        public string name;
    }

    public class Atlas
    {
        readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        public AtlasRegion FindRegion(string name)
        {
            // The region list is never filled here, so FindRegion always gives null, while Spine
            // returns the region of that name from the loaded atlas.
            return regions.FirstOrDefault(r => r.name == name);
        }
    }

    public class SlotData
    {
        public string Name { get; internal set; }
    }

    public class Slot
    {
        public SlotData Data { get; } = new SlotData();
        public Attachment Attachment { get; set; }
    }

    public class Skin
    {
        internal readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public string Name { get; }

        /// <summary>The skin this one was cloned from, for the host's `show`.</summary>
        internal string SourceName { get; set; }

        public Skin(string name)
        {
            Name = name;
            SourceName = name;
        }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            return attachments.TryGetValue((slotIndex, name), out Attachment a) ? a : null;
        }
    }

    public class Skeleton
    {
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();
        public Skin Skin { get; private set; }

        public void SetSkin(string skinName)
        {
            // Any name makes a new empty skin here; Spine looks the name up in the skeleton data
            // and throws ArgumentException when no skin has it.
            SetSkin(new Skin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
            SetSlotsToSetupPose();
        }

        /// <summary>Slots are made on first use by name.</summary>
        public int FindSlotIndex(string slotName)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (Slots.Items[i].Data.Name == slotName) return i;
            }
            // Spine's FindSlotIndex returns -1 for an unknown name; here a new slot is appended
            // instead, so FindSlot never gives null.
            Slot slot = new Slot();
            slot.Data.Name = slotName;
            Slots.Set(Slots.Count, slot);
            return Slots.Count - 1;
        }

        public Slot FindSlot(string slotName)
        {
            return Slots.Items[FindSlotIndex(slotName)];
        }

        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            // Spine returns null unless the skin or default skin holds that attachment; here any
            // non-null name yields a fresh RegionAttachment of that name.
            return attachmentName == null ? null : new RegionAttachment(attachmentName);
        }

        public void SetSlotsToSetupPose()
        {
            for (int i = 0; i < Slots.Count; i++) SetSlotAttachmentToSetupPose(i);
        }

        public void SetSlotAttachmentToSetupPose(int slotIndex)
        {
            Slot slot = Slots.Items[slotIndex];
            slot.Attachment = Skin?.GetAttachment(slotIndex, slot.Data.Name);
        }

        /// <summary>
        /// Empty here; Spine's Skeleton.Update adds delta to the skeleton's time.
        /// </summary>
        public void Update(float delta)
        {
        }

        /// <summary>What the character wears, for the host's `show`.</summary>
        public override string ToString()
        {
            string worn = string.Join(", ", Slots.Where(s => s.Attachment != null).Select(s => s.Data.Name + "=" + s.Attachment.Name));
            return "skin " + (Skin == null ? "none" : Skin.SourceName) + (worn.Length > 0 ? " [" + worn + "]" : "");
        }
    }

    public class EventData
    {
        public string name;

        public string Name { get { return name; } }
    }

    public class Event
    {
        public EventData Data { get; }

        public Event(EventData data)
        {
            Data = data;
        }
    }

    public class Animation
    {
        public string Name { get; }

        public Animation(string name)
        {
            Name = name;
        }
    }

    public class TrackEntry
    {
        public const float CycleSeconds = 1f;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public int TrackIndex { get; internal set; }
        internal float time;
        internal float delay;
        internal TrackEntry next;

        public event AnimationState.TrackEntryDelegate Complete;

        internal void FireComplete()
        {
            Complete?.Invoke(this);
        }

        public override string ToString()
        {
            return Animation == null ? "<empty>" : Animation.Name;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();

        /// <summary>
        /// Never raised in this stub; Spine raises it for events keyed in a playing animation.
        /// </summary>
        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any animation name is accepted here; Spine throws ArgumentException when the
            // skeleton data has no animation by that name.
            TrackEntry entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop, TrackIndex = trackIndex };
            Tracks.Set(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry current = trackIndex < Tracks.Count ? Tracks.Items[trackIndex] : null;
            if (current == null) return SetAnimation(trackIndex, animationName, loop);
            while (current.next != null) current = current.next;
            // The delay is stored but never read; Spine starts a queued entry after its delay,
            // while here it replaces the current entry only when that one is non-looping and
            // completes in Update.
            current.next = new TrackEntry { Animation = new Animation(animationName), Loop = loop, TrackIndex = trackIndex, delay = delay };
            return current.next;
        }

        TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex };
            Tracks.Set(trackIndex, entry);
            return entry;
        }

        public void SetEmptyAnimations(float mixDuration)
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                if (Tracks.Items[i] != null) SetEmptyAnimation(i, mixDuration);
            }
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < Tracks.Items.Length) Tracks.Items[trackIndex] = null;
        }

        public void ClearTracks()
        {
            Array.Clear(Tracks.Items, 0, Tracks.Items.Length);
        }

        /// <summary>Plays every track on by delta; an animation completes at the end of each cycle.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                TrackEntry entry = Tracks.Items[i];
                if (entry == null || entry.Animation == null) continue;
                float before = entry.time;
                entry.time += delta;
                if (Math.Floor(entry.time / TrackEntry.CycleSeconds) <= Math.Floor(before / TrackEntry.CycleSeconds)) continue;
                if (!entry.Loop && before >= TrackEntry.CycleSeconds) continue;
                entry.FireComplete();
                if (!entry.Loop && entry.next != null && Tracks.Items[i] == entry) Tracks.Items[i] = entry.next;
            }
        }
    }
}

namespace Spine.Unity
{
    public class SpineSlot : Attribute
    {
    }

    public class SpineAtlasRegion : Attribute
    {
    }

    public class SpineAttachment : Attribute
    {
        public SpineAttachment(bool currentSkinOnly = true) { }
    }

    public class SpineAnimation : Attribute
    {
    }

    public class SpineEvent : Attribute
    {
    }

    public class AtlasAsset : ScriptableObject
    {
        readonly Atlas atlas = new Atlas();

        public Atlas GetAtlas()
        {
            return atlas;
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public float scale = 0.01f;
    }

    public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

    public class SkeletonRenderer : MonoBehaviour
    {
        static readonly List<SkeletonRenderer> pending = new List<SkeletonRenderer>();

        public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
        public Skeleton skeleton;
        public event SkeletonRendererDelegate OnRebuild;

        public Skeleton Skeleton { get { return skeleton; } }

        public bool valid { get { return skeleton != null; } }

        protected virtual void Awake()
        {
            pending.Add(this);
        }

        internal static void Reset()
        {
            pending.Clear();
            SkeletonGraphic.Reset();
        }

        /// <summary>The host calls this at the start of each frame: skeletons awoken before now appear.</summary>
        public static void BuildPending()
        {
            foreach (SkeletonRenderer r in pending.ToList())
            {
                pending.Remove(r);
                if (r == null) continue;
                r.skeleton = new Skeleton();
                r.OnRebuild?.Invoke(r);
            }
            SkeletonGraphic.BuildPending();
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        readonly AnimationState animationState = new AnimationState();

        public AnimationState AnimationState { get { return animationState; } }

        void Update()
        {
            animationState.Update(Time.deltaTime);
        }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        static readonly List<SkeletonGraphic> pending = new List<SkeletonGraphic>();
        readonly AnimationState animationState = new AnimationState();
        Skeleton skeletonRef;

        public AnimationState AnimationState { get { return animationState; } }

        public Skeleton Skeleton { get { return skeletonRef; } }

        void Awake()
        {
            pending.Add(this);
        }

        void Update()
        {
            animationState.Update(Time.deltaTime);
        }

        internal static void Reset()
        {
            pending.Clear();
        }

        internal static void BuildPending()
        {
            foreach (SkeletonGraphic g in pending.ToList())
            {
                pending.Remove(g);
                if (g != null) g.skeletonRef = new Skeleton();
            }
        }
    }

    /// <summary>Waits until the track entry fires Complete; a null entry does not wait.</summary>
    public class WaitForSpineAnimationComplete : IEnumerator
    {
        bool fired;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            if (trackEntry == null || trackEntry.Animation == null)
            {
                Debug.LogWarning("WaitForSpineAnimationComplete was given no animation to wait for.");
                fired = true;
                return;
            }
            trackEntry.Complete += entry => fired = true;
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !fired;
        }

        public void Reset()
        {
        }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class SkinUtilities
    {
        public static Skin GetClonedSkin(this Skeleton skeleton, string newSkinName, bool includeDefaultSkinInNewSkin = false,
                                         bool cloneAttachments = false, bool cloneMeshesAsLinked = true)
        {
            // includeDefaultSkinInNewSkin is ignored here, so default-skin attachments are never
            // copied, unlike Spine's GetClonedSkin.
            Skin clone = new Skin(newSkinName);
            if (skeleton.Skin != null)
            {
                clone.SourceName = skeleton.Skin.SourceName;
                foreach (KeyValuePair<(int, string), Attachment> pair in skeleton.Skin.attachments)
                {
                    clone.attachments[pair.Key] = pair.Value;
                }
            }
            return clone;
        }

        public static bool RemoveAttachment(Skin skin, int slotIndex, string keyName)
        {
            return skin.attachments.Remove((slotIndex, keyName));
        }
    }

    public static class AttachmentRegionExtensions
    {
        public static Attachment GetRemappedClone(this Attachment o, AtlasRegion atlasRegion, bool cloneMeshAsLinked = true,
                                                  bool useOriginalRegionSize = false, float scale = 0.01f)
        {
            // Returns a new RegionAttachment named after the region whatever the source attachment
            // is, while Spine returns a clone of the same kind, such as a mesh, remapped to the
            // region.
            return new RegionAttachment(atlasRegion.name);
        }

        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string attachmentName, float scale = 0.01f)
        {
            return new RegionAttachment(attachmentName);
        }
    }
}
