// Stand-in for the Spine runtime's skeleton data and JSON reader (not on NuGet): reads bones, slots, skins of region attachments, events and animations (bone rotate/translate keys, events) from a skeleton .json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class BoneData
    {
        public string name;
        public BoneData parent;
        public float x, y, rotation, scaleX = 1, scaleY = 1;
    }

    public class SlotData
    {
        public string name;
        public BoneData boneData;
        public string attachmentName;
    }

    public class EventData
    {
        public string name;
        public string stringValue;
    }

    public class Skin
    {
        public string name;
        internal readonly Dictionary<(int slot, string name), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        internal Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment;
            attachments.TryGetValue((slotIndex, name), out attachment);
            return attachment;
        }
    }

    public class SkeletonData
    {
        public readonly List<BoneData> bones = new List<BoneData>();
        public readonly List<SlotData> slots = new List<SlotData>();
        public readonly List<Skin> skins = new List<Skin>();
        public readonly List<EventData> events = new List<EventData>();
        public readonly List<Animation> animations = new List<Animation>();
        public Skin defaultSkin;

        public Skin FindSkin(string name) { return skins.Find(s => s.name == name); }
        public Animation FindAnimation(string name) { return animations.Find(a => a.Name == name); }
    }

    /// <summary>Makes region attachments from the atlas regions they are named after.</summary>
    public class AttachmentLoader
    {
        readonly Atlas atlas;

        public AttachmentLoader(Atlas atlas)
        {
            this.atlas = atlas;
        }

        public RegionAttachment NewRegionAttachment(string name, string path)
        {
            AtlasRegion region = atlas.FindRegion(path);
            if (region == null)
                throw new ArgumentException("Region not found in atlas: " + path + " (region attachment: " + name + ")");
            return new RegionAttachment(name) { region = region };
        }
    }

    public class SkeletonJson
    {
        readonly AttachmentLoader attachmentLoader;

        public SkeletonJson(Atlas atlas)
        {
            attachmentLoader = new AttachmentLoader(atlas);
        }

        public SkeletonData ReadSkeletonData(string path)
        {
            JObject root = JObject.Parse(File.ReadAllText(path));
            var data = new SkeletonData();

            foreach (JObject b in root["bones"])
            {
                string parentName = (string)b["parent"];
                BoneData parent = null;
                if (parentName != null)
                {
                    parent = data.bones.Find(x => x.name == parentName);
                    if (parent == null)
                        throw new FormatException("Parent bone not found: " + parentName);
                }
                data.bones.Add(new BoneData
                {
                    name = (string)b["name"],
                    parent = parent,
                    x = Float(b, "x", 0),
                    y = Float(b, "y", 0),
                    rotation = Float(b, "rotation", 0),
                    scaleX = Float(b, "scaleX", 1),
                    scaleY = Float(b, "scaleY", 1)
                });
            }

            if (root["slots"] != null)
            {
                foreach (JObject s in root["slots"])
                {
                    string boneName = (string)s["bone"];
                    BoneData bone = data.bones.Find(x => x.name == boneName);
                    if (bone == null)
                        throw new FormatException("Slot bone not found: " + boneName);
                    data.slots.Add(new SlotData { name = (string)s["name"], boneData = bone, attachmentName = (string)s["attachment"] });
                }
            }

            if (root["skins"] != null)
            {
                foreach (JProperty skinEntry in ((JObject)root["skins"]).Properties())
                {
                    var skin = new Skin { name = skinEntry.Name };
                    foreach (JProperty slotEntry in ((JObject)skinEntry.Value).Properties())
                    {
                        int slotIndex = data.slots.FindIndex(x => x.name == slotEntry.Name);
                        if (slotIndex < 0)
                            throw new FormatException("Skin slot not found: " + slotEntry.Name);
                        foreach (JProperty attachmentEntry in ((JObject)slotEntry.Value).Properties())
                        {
                            var a = (JObject)attachmentEntry.Value;
                            string path2 = (string)a["path"] ?? (string)a["name"] ?? attachmentEntry.Name;
                            // Every attachment entry becomes a region attachment here, since the
                            // "type" field is not read; the Spine runtime builds mesh, bounding
                            // box and other attachment kinds from that field.
                            RegionAttachment attachment = attachmentLoader.NewRegionAttachment(attachmentEntry.Name, path2);
                            attachment.x = Float(a, "x", 0);
                            attachment.y = Float(a, "y", 0);
                            attachment.rotation = Float(a, "rotation", 0);
                            attachment.width = Float(a, "width", attachment.region.width);
                            attachment.height = Float(a, "height", attachment.region.height);
                            skin.attachments[(slotIndex, attachmentEntry.Name)] = attachment;
                        }
                    }
                    data.skins.Add(skin);
                    if (skin.name == "default")
                        data.defaultSkin = skin;
                }
            }

            if (root["events"] != null)
            {
                foreach (JProperty e in ((JObject)root["events"]).Properties())
                    data.events.Add(new EventData { name = e.Name, stringValue = (string)e.Value["string"] ?? "" });
            }

            if (root["animations"] != null)
            {
                foreach (JProperty a in ((JObject)root["animations"]).Properties())
                    data.animations.Add(ReadAnimation(a.Name, (JObject)a.Value, data));
            }
            return data;
        }

        static Animation ReadAnimation(string name, JObject map, SkeletonData data)
        {
            var animation = new Animation(name);
            float duration = 0;

            if (map["bones"] != null)
            {
                foreach (JProperty boneEntry in ((JObject)map["bones"]).Properties())
                {
                    int boneIndex = data.bones.FindIndex(b => b.name == boneEntry.Name);
                    if (boneIndex < 0)
                        throw new FormatException("Animated bone not found: " + boneEntry.Name);
                    foreach (JProperty timelineEntry in ((JObject)boneEntry.Value).Properties())
                    {
                        bool rotate = timelineEntry.Name == "rotate";
                        // Only rotate and translate timelines are accepted, and any other bone
                        // timeline throws in this stub; the Spine runtime also reads scale and
                        // shear timelines.
                        if (!rotate && timelineEntry.Name != "translate")
                            throw new FormatException("Unsupported bone timeline: " + timelineEntry.Name);
                        var keys = (JArray)timelineEntry.Value;
                        var timeline = new BoneTimeline(boneIndex, rotate, keys.Count);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            var key = (JObject)keys[i];
                            // Each key's "curve" is not read, so keys here carry only a time and
                            // values; the Spine runtime also reads the curve to choose stepped or
                            // Bezier interpolation.
                            timeline.times[i] = Float(key, "time", 0);
                            if (rotate)
                                timeline.values[i, 0] = Float(key, "angle", 0);
                            else
                            {
                                timeline.values[i, 0] = Float(key, "x", 0);
                                timeline.values[i, 1] = Float(key, "y", 0);
                            }
                        }
                        animation.timelines.Add(timeline);
                        duration = Math.Max(duration, timeline.times[keys.Count - 1]);
                    }
                }
            }

            if (map["events"] != null)
            {
                foreach (JObject e in map["events"])
                {
                    string eventName = (string)e["name"];
                    EventData eventData = data.events.Find(x => x.name == eventName);
                    if (eventData == null)
                        throw new FormatException("Event not found: " + eventName);
                    var ev = new Event(eventData, Float(e, "time", 0));
                    ev.stringValue = (string)e["string"] ?? eventData.stringValue;
                    animation.events.Add(ev);
                    duration = Math.Max(duration, ev.Time);
                }
                animation.events.Sort((x, y) => x.Time.CompareTo(y.Time));
            }

            animation.Duration = duration;
            return animation;
        }

        static float Float(JObject o, string key, float defaultValue)
        {
            JToken t = o[key];
            return t == null ? defaultValue : (float)t;
        }
    }
}
