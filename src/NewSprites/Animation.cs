/*
 * Builds and plays frame-by-frame sprite animations whose frames are names of sprite frames held
 * by SpriteSheets. Load must run first, because Get reads the two dictionaries it fills. Load
 * makes one template per numbered sprite series found in the sheets, then reads each file directly
 * in Data/Animations/ as either a standalone animation or a list of frame lengths for those
 * templates. Get hands out a new copy of a template, so each caller owns its own timer and frame
 * index. Update counts ticks, NextFrame moves the index when the count reaches the frame length,
 * and UpdateSpriteFrame resolves the current, possibly directional, frame name to a SpriteFrame.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using System.Linq;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewSprites
{
    public class Animation
    {
        /// <summary>
        /// Number of Update calls each frame is shown when neither a config line nor a file sets
        /// another length.
        /// </summary>
        public const int DEFAULT_FRAME_LENGTH = 12;

        /// <summary>
        /// Frame names in play order; each name's index is the number parsed from its sprite name's
        /// suffix.
        /// </summary>
        private Frame[] frames;
        public string Name { get; private set; }
        public SpriteFrame SpriteFrame { get; private set; }

        /// <summary>
        /// Update calls spent on the current frame; set back to 0 whenever the frame changes.
        /// </summary>
        private int count;
        private int frame;
        public int CurrentFrame { get { return frame; } }
        /// <summary>
        /// Frame index before the latest Update, so HitFrame can tell whether that Update entered a
        /// frame.
        /// </summary>
        private int lastFrame;

        //number of frames to stay on each frame. If 0, the animation does not advance
        public int DefaultFrameLength;
        //number of frames to stay on each frame. If null, DefaultFrameLength is used
        public int? OverrideFrameLength;

        public int TotalFrames { get { return frames.Length; } }

        public bool Loop { get; set; }

        public bool Paused { get; private set; }
        public bool Ended { get; private set; }

        public string Group { get; private set; }

        public int Timer { get { return count; } }

        private struct Frame
        {
            public string FrameName { get; private set; }

            public Frame(string frameName) : this()
            {
                FrameName = frameName;
            }
        }

        private const string PATH = "Data/Animations/";

        /// <summary>
        /// Animations read from files, keyed by file name including its extension, as passed to Get
        /// with a null group.
        /// </summary>
        private static Dictionary<string, Animation> animations;
        /// <summary>
        /// Templates built from numbered sprite series, keyed by sheet group and then by series
        /// name without its numeric suffix.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Animation>> autoAnimations;
        

        public static void Load()
        {
            autoAnimations = new Dictionary<string, Dictionary<string, Animation>>();

            //auto load animations from folders.
            foreach (KeyValuePair<string, Dictionary<string, SpriteFrame>> pair in SpriteSheets.SpritesByName)
            {
                // Groups whose names begin with Font are skipped, so no animations are made from
                // them.
                if (!pair.Key.StartsWith("Font"))
                {
                    foreach (KeyValuePair<string, SpriteFrame> frame in pair.Value)
                    {
                        // Only the first frame of a series, ending _0 or _00, creates a template;
                        // the template finds its other frames itself in Init.
                        if (frame.Key.EndsWith("_0") || frame.Key.EndsWith("_00"))
                        {
                            if (!autoAnimations.ContainsKey(pair.Key))
                                autoAnimations.Add(pair.Key, new Dictionary<string, Animation>());

                            // Example: run_00 becomes run, the key that Get and the config files
                            // use. Two series that strip to the same name in one group make Add
                            // throw.
                            string name = frame.Key.Replace("_00", "").Replace("_0", "");
                            autoAnimations[pair.Key].Add(name, new Animation(pair.Key, name));
                        }
                    }
                }
            }



            // The auto templates already exist at this point, which config files need because they
            // assign into them.
            FileInfo[] allAnimations = new DirectoryInfo(PATH).GetFiles();
            animations = new Dictionary<string, Animation>(allAnimations.Length);

            foreach (FileInfo file in allAnimations)
            {
                using (StreamReader sr = file.OpenText())
                {
                    // A file whose first character is a dash configures the auto templates instead
                    // of defining an animation; ConfigureAutoAnimations reopens it, so this reader
                    // is only used to peek.
                    if (sr.Peek() == '-')
                    {
                        ConfigureAutoAnimations(file);
                        continue;
                    }

                    animations.Add(file.Name, new Animation(sr, file.Name));
                }
            }
        }

        /// <summary>
        /// Reads lines such as -Player to pick a group, then lines such as run 6 to set that
        /// group's run template to 6 ticks per frame. Empty lines are skipped; a name line before
        /// any group line, or a group or name that Load did not build, throws.
        /// </summary>
        private static void ConfigureAutoAnimations(FileInfo file)
        {
            string group = null;

            using (StreamReader sr = file.OpenText())
            {
                while (!sr.EndOfStream)
                {
                    string text = sr.ReadLine();
                    if (text.Length == 0)
                        continue;

                    if (text[0] == '-')
                    {
                        group = text.Substring(1);
                        continue;
                    }

                    string[] parts = text.Split(' ');
                    autoAnimations[group][parts[0]].DefaultFrameLength = UtilityFunctions.ParseInt(parts[1]);
                }
            }
        }

        /// <summary>
        /// Copy constructor used by Get: the frame arrays are new, so the copy's playback state is
        /// independent, and the Frame structs are copied by value. The optional length becomes
        /// OverrideFrameLength, which outranks DefaultFrameLength in Update.
        /// </summary>
        private Animation(Animation clone, int? defaultFrameLength = null)
        {
            frames = new Frame[clone.frames.Length];

            if (clone.directionalFrames != null)
            {
                directionalFrames = new Dictionary<Directions, Frame[]>();
                directionalFrames.Add(Directions.Up, new Frame[clone.frames.Length]);
                directionalFrames.Add(Directions.Down, new Frame[clone.frames.Length]);
            }

            for (int i = 0; i < clone.frames.Length; ++i)
            {
                frames[i] = clone.frames[i];
                if (directionalFrames != null)
                {
                    directionalFrames[Directions.Up][i] = clone.directionalFrames[Directions.Up][i];
                    directionalFrames[Directions.Down][i] = clone.directionalFrames[Directions.Down][i];
                }
            }

            OverrideFrameLength = defaultFrameLength;
            DefaultFrameLength = clone.DefaultFrameLength;
            Name = clone.Name;
            Group = clone.Group;
            UpdateSpriteFrame();
        }

        private Animation(StreamReader sr, string name)
        {
            Init(sr, name);
        }

        private Animation(string group, string name)
        {
            Init(null, name, group);
        }

        /// <summary>
        /// With no reader the frames are the group's sprites named name_N; with a reader, the
        /// file's Key:Value lines give Group, FrameLength and a Frame prefix whose numbered sprites
        /// form the animation. Type, Frame and Group must be present in a file, since they are read
        /// by key.
        /// </summary>
        private void Init(StreamReader sr, string name, string group = null)
        {
            Name = name;
            DefaultFrameLength = DEFAULT_FRAME_LENGTH;

            Dictionary<string, string> data = null;

            if (sr == null)
            {
                Group = group;
            }
            else
            {
                data = new Dictionary<string, string>();
                string[] parts;
                
                while (!sr.EndOfStream)
                {
                    // Each line must contain a colon, and a repeated key makes Add throw.
                    parts = sr.ReadLine().Split(':');
                    data.Add(parts[0], parts[1]);
                }

                foreach (KeyValuePair<string, string> kvp in data)
                {
                    switch (kvp.Key)
                    {
                        case "Group":
                            Group = kvp.Value;
                            break;
                        case "FrameLength":
                            DefaultFrameLength = (UtilityFunctions.ParseInt(kvp.Value));
                            break;
                    }
                }
            }

            string thisType = data == null ? "" : data["Type"];

            Dictionary<int, string> frameNames = new Dictionary<int, string>();

            //folder animation =  all names are numbered
            if (data == null)
            {
                string matchName = name;
                foreach (KeyValuePair<string, SpriteFrame> kvp in SpriteSheets.SpritesByName[Group])
                {
                    // Allows at most two characters after the underscore, so for run the names
                    // run_0 to run_99 match while run_up_0 is too long and stays out of the plain
                    // frames.
                    if (kvp.Key.StartsWith(matchName + "_") && kvp.Key.Length <= matchName.Length + 3)
                    {
                        frameNames.Add(UtilityFunctions.ParseInt(kvp.Key.Substring(matchName.Length+1)), kvp.Key);
                    }
                }
            }
            //file animation = names are numbered in a file
            else
            {
                string matchName = data["Frame"];
                foreach (KeyValuePair<string, SpriteFrame> kvp in SpriteSheets.SpritesByName[Group])
                {
                    // Here the number follows the prefix directly, with up to three characters;
                    // for Frame:walk, walk0 to walk999 would match.
                    if (kvp.Key.StartsWith(matchName) && kvp.Key.Length <= matchName.Length + 3)
                    {
                        frameNames.Add(UtilityFunctions.ParseInt(kvp.Key.Substring(matchName.Length)), kvp.Key);
                    }
                }
            }

            //add frame from every available frame name
            frames = new Frame[frameNames.Count];
            // Frame numbers must run from 0 to Count-1 with no gaps, since the array is sized by
            // the count and indexed by the number.
            foreach (KeyValuePair<int, string> pair in frameNames)
            {
                frames[pair.Key] = new Frame(pair.Value);

                // For folder names the vertical variant name gets a part inserted before the
                // number: run_3 gives run_up_3 and then run_down_3. Only the up sprite is checked;
                // the down name is used without a check.
                List<string> parts = pair.Value.Split('_').ToList();
                parts.Insert(parts.Count - 1, "up");
                string up = string.Join("_", parts);

                if (SpriteSheets.HasSpriteFrame(Group, up))
                {
                    parts[parts.Count - 2] = "down";
                    string down = string.Join("_", parts);

                    // The directional arrays are created on the first frame that has an up variant
                    // and are sized for the whole animation.
                    if (directionalFrames == null)
                    {
                        directionalFrames = new Dictionary<Directions, Frame[]>();
                        directionalFrames[Directions.Up] = new Frame[frames.Length];
                        directionalFrames[Directions.Down] = new Frame[frames.Length];
                    }

                    directionalFrames[Directions.Up][pair.Key] = new Frame(up);
                    directionalFrames[Directions.Down][pair.Key] = new Frame(down);
                }
            }
        }

        /// <summary>
        /// A null group selects a file animation by file name, otherwise an auto template; either
        /// way the caller gets a new copy. An unknown key throws.
        /// </summary>
        public static Animation Get(string group, string name, int? defaultFrameLength = null)
        {
            if (group == null)
                return new Animation(animations[name], defaultFrameLength);
            else
                return new Animation(autoAnimations[group][name], defaultFrameLength);
        }

        public enum Directions { Side, Up, Down }
        private Dictionary<Directions, Frame[]> directionalFrames;
        private Directions? direction;

        /// <summary>
        /// UP and DOWN map to the vertical variants, every other stick direction to Side, and null
        /// stays null.
        /// </summary>
        public static Directions? GetDirection(StickDirection? dir)
        {
            if (dir == null)
                return null;

            return dir == StickDirection.UP ? Directions.Up : (dir == StickDirection.DOWN ? Directions.Down : Directions.Side);
        }

        public void Reset()
        {
            // Loop is cleared too, so a caller that wants looping must set it again after Reset.
            Loop = false;
            Ended = false;
            count = 0;
            frame = 0;
            // After a reset the current DefaultFrameLength becomes the override (or none when it is 0),
            // which replaces any length that was passed to Get.
            OverrideFrameLength = DefaultFrameLength != 0 ? DefaultFrameLength : (int?)null;

            UpdateSpriteFrame();
        }

        /// <summary>
        /// Jumps to a frame clamped into range, restarts the tick count and pushes the resulting
        /// SpriteFrame to the sprite at once. Ended and lastFrame keep their values.
        /// </summary>
        public void SetFrame(int frame, NewSprite sprite)
        {
            frame = MathHelper.Clamp(frame, 0, frames.Length - 1);
            count = 0;
            this.frame = frame;

            UpdateSpriteFrame();
            sprite.SpriteFrame = SpriteFrame;
        }

        /// <summary>
        /// Use with @see MathHelper.Lerp(value1, value2, amount)
        /// </summary>
        public void SetFrameLerp(float value, NewSprite sprite, bool floorRounding = false)
        {
            // Maps a value from 0 to 1 onto frame indices: with 5 frames, 0.7 gives 2.8, which
            // rounds to 3 or floors to 2.
            if (floorRounding)
                SetFrame((int)Math.Floor(MathHelper.Clamp((frames.Length - 1) * MathHelper.Clamp(value, 0, 1), 0, frames.Length-1)), sprite);
            else
                SetFrame((int)Math.Round(MathHelper.Clamp((frames.Length - 1) * MathHelper.Clamp(value, 0, 1), 0, frames.Length - 1)), sprite);
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }

        /// <summary>
        /// Call once per tick with the facing direction. With a frame length of 4 the index
        /// advances on every fourth call. A DefaultFrameLength of 0 with no override holds the
        /// frame, but an override of 0 advances on every call, since count is at least 1 after the
        /// increment.
        /// </summary>
        public void Update(Directions? direction = null)
        {
            //animation 'frozen', but still current frame can be modified
            if (Paused)
                return;

            // Stored only here, so Reset and SetFrame keep using the direction from the last
            // unpaused Update.
            this.direction = direction;

            lastFrame = frame;
            if (OverrideFrameLength != null)
            {
                count++;
                if (count >= OverrideFrameLength)
                    NextFrame();
            }
            else if(DefaultFrameLength != 0)
            {
                count++;
                if (count >= DefaultFrameLength)
                    NextFrame();
            }

            UpdateSpriteFrame();
        }

        /// <summary>
        /// True only for the Update that moved onto the given frame; later Updates on the same
        /// frame return false.
        /// </summary>
        public bool HitFrame(int frame)
        {
            return this.frame == frame && lastFrame != frame;
        }

        private void NextFrame()
        {
            count = 0;
            frame++;

            // Past the end, a looping animation wraps to 0; otherwise it holds the last frame and
            // sets Ended, which stays true while later Updates keep trying to advance.
            if (frame >= frames.Length)
            {
                if (Loop)
                {
                    frame = 0;
                    Ended = false;
                }
                else
                {
                    frame = frames.Length - 1;
                    Ended = true;
                }
            }
            else
                Ended = false;

            UpdateSpriteFrame();
        }

        public SpriteFrame UpdateSpriteFrame()
        {
            // Up and Down use the directional arrays when the animation has them; Side, no
            // direction, or an animation without variants use the plain frames.
            if (direction != null && directionalFrames != null && direction != Directions.Side)
                SpriteFrame = SpriteSheets.GetSpriteFrame(Group, directionalFrames[direction.Value][frame].FrameName, false);
            else
                SpriteFrame = SpriteSheets.GetSpriteFrame(Group, frames[frame].FrameName, false);
            
            return SpriteFrame;
        }
    }
}
