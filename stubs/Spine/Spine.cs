// Stand-in for the Spine runtime (namespace Spine; skeleton data is not here): placeholder skeletons, slots and skins, and an AnimationState that plays a made-up timeline per animation name.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public string Name { get; private set; }

        public EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public EventData Data { get; private set; }
        public float Time { get; private set; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; private set; }
        // Events at fixed times, sorted.
        internal readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        // The made-up timelines: a length per name and, at the end (or mid-swing for the hit), the events the game's handlers dispatch on.
        internal static Animation MadeUp(string name)
        {
            switch (name)
            {
                case "attack":
                case "attack2":
                    return Make(name, 0.6f, 0.3f, "AttackDamage", 0.6f, "CheckAttackState");
                case "skill":
                    return Make(name, 0.8f, 0.4f, "SkillEffect", 0.8f, "CheckSkillState");
                case "damage":
                    return Make(name, 0.4f, 0.4f, "CheckDamageState");
                case "die":
                    return Make(name, 1f, 1f, "CheckDieState");
                case "ceremony":
                    return Make(name, 1f, 1f, "CheckCeremonyState");
                case "warp_in":
                    return Make(name, 0.6f, 0.6f, "CheckPInState");
                case "warp_out":
                    return Make(name, 0.6f, 0.6f, "CheckWarp_outState", 0.6f, "CheckPOutState");
                case "move":
                    return Make(name, 0.8f);
                case "rush":
                    return Make(name, 0.5f);
                default:
                    return Make(name, 1f);
            }
        }

        static Animation Make(string name, float duration, params object[] timeAndNames)
        {
            var a = new Animation(name, duration);
            for (int i = 0; i + 1 < timeAndNames.Length; i += 2)
                a.events.Add(new Event((float)timeAndNames[i], new EventData((string)timeAndNames[i + 1])));
            return a;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        internal int loopsDone;
        internal int nextEvent;
        internal bool completed;
    }

    /// <summary>Plays one made-up animation per track; raises its events and Complete as time passes.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryEventDelegate Event;
        public event TrackEntryDelegate Complete;

        public float TimeScale { get; set; } = 1f;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// Any name is accepted here, where the Spine runtime throws ArgumentException for an
        /// animation the skeleton data lacks; the old entry is replaced at once with no mixing.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry { Animation = Animation.MadeUp(animationName), Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        /// <summary>
        /// Raises Event and Complete during Update itself, whereas the Spine runtime queues them
        /// and fires them only when Apply is called.
        /// </summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            if (delta <= 0f) return;
            var snapshot = tracks.ToArray();
            for (int i = 0; i < snapshot.Length; ++i)
            {
                var entry = snapshot[i];
                if (entry == null || GetCurrent(i) != entry) continue;
                Advance(i, entry, delta * entry.TimeScale);
            }
        }

        void Advance(int track, TrackEntry entry, float dt)
        {
            var anim = entry.Animation;
            float d = anim.Duration;
            entry.TrackTime += dt;
            while (!entry.completed)
            {
                float local = entry.TrackTime - entry.loopsDone * d;
                while (entry.nextEvent < anim.events.Count && anim.events[entry.nextEvent].Time <= local)
                {
                    var e = anim.events[entry.nextEvent++];
                    Event?.Invoke(entry, e);
                    if (GetCurrent(track) != entry) return;
                }
                if (local < d) return;
                Complete?.Invoke(entry);
                if (GetCurrent(track) != entry) return;
                if (!entry.Loop || d <= 0f)
                {
                    entry.completed = true;
                    return;
                }
                ++entry.loopsDone;
                entry.nextEvent = 0;
            }
        }
    }

    public class SlotData
    {
        public int Index { get; private set; }
        public string Name { get; private set; }

        public SlotData(int index, string name)
        {
            Index = index;
            Name = name;
        }
    }

    public class Attachment
    {
        public string Name { get; private set; }

        public Attachment(string name)
        {
            Name = name;
        }
    }

    public class Skin
    {
        public string Name { get; private set; }
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            Name = name;
        }

        public override string ToString() { return Name; }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        /// <summary>The attachment set for that slot and name; a placeholder one when the skin has none yet.</summary>
        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            if (!attachments.TryGetValue((slotIndex, name), out a))
            {
                a = new Attachment(name);
                attachments[(slotIndex, name)] = a;
            }
            return a;
        }

        public void AddSkin(Skin skin)
        {
            if (skin == null) return;
            foreach (var kv in skin.attachments) attachments[kv.Key] = kv.Value;
        }

        internal Skin CopyAs(string name)
        {
            var s = new Skin(name);
            s.AddSkin(this);
            return s;
        }
    }

    /// <summary>Placeholder skeleton data: any slot or skin asked for exists.</summary>
    public class SkeletonData
    {
        public string Name { get; set; }
        public Skin DefaultSkin { get; private set; }
        readonly Dictionary<string, SlotData> slots = new Dictionary<string, SlotData>();
        readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public SkeletonData()
        {
            DefaultSkin = new Skin("default");
            skins["default"] = DefaultSkin;
        }

        public SlotData FindSlot(string slotName)
        {
            SlotData s;
            if (!slots.TryGetValue(slotName, out s))
            {
                s = new SlotData(slots.Count, slotName);
                slots[slotName] = s;
            }
            return s;
        }

        public Skin FindSkin(string skinName)
        {
            Skin s;
            if (!skins.TryGetValue(skinName, out s))
            {
                s = new Skin(skinName);
                skins[skinName] = s;
            }
            return s;
        }
    }

    public class Slot
    {
        public SlotData Data { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public Attachment Attachment { get; set; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;

        public Slot(SlotData data, Skeleton skeleton)
        {
            Data = data;
            Skeleton = skeleton;
        }
    }

    /// <summary>A placeholder skeleton: FindSlot never returns null, colours and skin are kept.</summary>
    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        /// <summary>
        /// A null data gives a placeholder SkeletonData here, where Spine's constructor throws
        /// ArgumentNullException.
        /// </summary>
        public Skeleton(SkeletonData data)
        {
            Data = data ?? new SkeletonData();
        }

        public Slot FindSlot(string slotName)
        {
            Slot s;
            if (!slots.TryGetValue(slotName, out s))
            {
                s = new Slot(Data.FindSlot(slotName), this);
                slots[slotName] = s;
            }
            return s;
        }

        /// <summary>
        /// Only stores the skin; Spine's SetSkin also puts the new skin's attachments on the slots.
        /// </summary>
        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        /// <summary>
        /// Empty here; in the Spine runtime this resets each slot's attachment and colour to the
        /// setup pose.
        /// </summary>
        public void SetSlotsToSetupPose()
        {
        }

        /// <summary>
        /// Empty here; Spine resets bones, constraints and slots to the setup pose.
        /// </summary>
        public void SetToSetupPose()
        {
        }
    }
}
