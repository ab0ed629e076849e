/*
 * Simulates and draws simple 2D particles. A Particle holds a position, a velocity, a color and a
 * fading alpha; it advances one step per Update call and returns true when it should be removed.
 * Emitters own their own particle lists and spawn particles on a frame schedule. They apply wind,
 * follow-the-emitter offsets and bounds culling, and drop any particle whose Update returns true.
 * Subclasses change only where particles spawn or which sprite each one gets. ParticleEngine keeps
 * a normal layer and an overlay layer of free particles and emitters, and it can save and load
 * emitter settings as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework
{
    /// <summary>
    /// A single particle that moves either in a straight line (UpdateLinear, reached through
    /// Update) or along a fixed parabola (UpdateQuadratic), fades through alpha, and draws as a
    /// sprite or as a filled rectangle.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// Origin for UpdateQuadratic, which computes each position as an offset from this point
        /// instead of adding up steps.
        /// </summary>
        Vector2 startlocation;
        /// <summary>
        /// Exact floating-point position; public so emitters can shift particles directly while
        /// following the emitter.
        /// </summary>
        public Vector2 location;
        /// <summary>
        /// Per-update displacement, already scaled by 1/60 in the constructors; emitters adjust its
        /// X component for wind.
        /// </summary>
        public Vector2 velocity;
        /// <summary>
        /// Position truncated toward zero to whole units, e.g. (12.7, -3.4) becomes (12, -3);
        /// copied into drawRect on each step.
        /// </summary>
        Vector2 drawlocation;
        Color color;
        SpriteStruct sprite;
        /// <summary>
        /// Opacity multiplier applied to color when drawing; the particle is removed once this
        /// reaches 0 or below.
        /// </summary>
        float alpha;
        float decayrate;
        /// <summary>
        /// Parameter of the parabola in UpdateQuadratic; it starts at -10 and grows by framesinc on
        /// each call.
        /// </summary>
        float frames;
        /// <summary>
        /// Number of updates over which alpha ramps up from 0; 0 leaves the ramp off.
        /// SpriteParticleEmitter sets it.
        /// </summary>
        public int alphaInFrames;
        /// <summary>
        /// Counts the updates performed by UpdateLinear and drives the fade-in ramp.
        /// </summary>
        int frameCount;
        /// <summary>
        /// Screen rectangle the particle draws into: 4x4 by default, resized by SetSize or
        /// AdjustSizeToSprite, and moved on each update.
        /// </summary>
        Rectangle drawRect = new Rectangle(0, 0, 4, 4);
        float framesinc = 0.5f;
        /// <summary>
        /// Vertical offset subtracted in UpdateQuadratic; two constructors replace it with the
        /// start X.
        /// </summary>
        int start = 300;

        /// <summary>
        /// Remaining updates before removal; -1 means unlimited.
        /// </summary>
        int lifespan = -1;
        bool alphaout = false;

        /// <summary>
        /// Creates a white particle with zero velocity, so UpdateLinear leaves it in place.
        /// </summary>
        public Particle(Vector2 startpos, int lifespan = -1, bool alphaout = false)
        {
            startlocation = startpos;
            location = startpos;
            // When fading is tied to a finite lifespan, alpha drops by 1/lifespan per update, so
            // it reaches 0 around the update where the lifespan runs out. For example, lifespan
            // 120 gives 1/120 per update; otherwise the particle fades over 60 updates.
            if (alphaout && lifespan != -1)
                decayrate = 1 / (float)lifespan;
            else
                decayrate = 1 / 60.0f;
            this.alphaout = alphaout;
            this.lifespan = lifespan;
            alpha = 1.0f;
            frames = -10;
            color = Color.White;
            sprite = new SpriteStruct();
        }

        /// <summary>
        /// Main constructor used by the emitters. Velocity is given per second and divided by 60
        /// into a per-update step, e.g. (120, -60) becomes (2, -1).
        /// </summary>
        public Particle(Vector2 startpos, Vector2 velocity, Color partcolor, float inDecayrate = (1 / 60.0f), int lifespan = -1, bool alphaout = false, int spriteidx = -1)
        {
            InitialiseLocation(startpos);

            this.lifespan = lifespan;

            decayrate = inDecayrate;
            if (alphaout && lifespan != -1)
                decayrate = 1 / (float)lifespan;
            else
                decayrate = 1 / 60.0f;
            //convert velocity into a "per second" basis
            this.velocity = velocity * (1 / 60.0f);
            this.alphaout = alphaout;
            alpha = 1.0f;
            frames = -10;
            // The parabola offset uses the start X, so the vertical term in UpdateQuadratic is
            // frames squared minus this value.
            start = (int)startpos.X;

            color = partcolor;
            sprite = new SpriteStruct(spriteidx, SpriteTypes.Auto);
        }

        /// <summary>
        /// Constructor used by SplineParticleEmitter. Velocity is scaled by about 1/60 as in the
        /// main constructor. Each color channel is drawn independently from 0 to 255, which gives a
        /// random opaque color.
        /// </summary>
        public Particle(Vector2 startpos, Vector2 velocity, Vector2 sp0, Vector2 sp1, Vector2 sp2, Vector2 sp3, bool alphaout = false)
        {
            InitialiseLocation(startpos);
            decayrate = 0.0166667f;
            this.velocity = velocity * decayrate;
            this.alphaout = alphaout;
            alpha = 1.0f;
            frames = -10;
            start = (int)startpos.X;

            color = Color.White;
            color.B = (byte)BaseGame.randgenerator.Next(256);
            color.R = (byte)BaseGame.randgenerator.Next(256);
            color.G = (byte)BaseGame.randgenerator.Next(256);
        }

        public void SetSprite(int id, SpriteTypes type)
        {
            sprite = new SpriteStruct(id, type);
        }

        public void SetSprite(SpriteStruct sprite)
        {
            this.sprite = sprite;
        }

        /// <summary>
        /// Sets both the current position and the parabola origin to the start, and primes
        /// drawlocation so it is valid before the first update.
        /// </summary>
        private void InitialiseLocation(Vector2 startpos)
        {
            startlocation = startpos;
            location = startpos;

            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;
        }

        /// <summary>
        /// Advances one step and returns true when the particle should be removed. A finite
        /// lifespan is counted down first. For example, with lifespan 3 the first two calls move
        /// the particle and the third returns true without moving it.
        /// </summary>
        public bool Update(GameTime gametime)
        {
            //Lifespan -1 means infinite in Frames
            if (lifespan != -1)
            {
                lifespan--;
                if (lifespan == 0)
                    return true;
            }

            return UpdateLinear(gametime);
        }

        //straight line, no curves
        public bool UpdateLinear(GameTime gametime)
        {
            // Counts updates for the fade-in. With alphaInFrames 4, calls 1 to 3 set alpha to
            // 0.25, 0.5 and 0.75, and from call 4 on the alphaout branch takes over.
            frameCount++;
            if (frameCount < alphaInFrames)
                alpha = frameCount / (float)alphaInFrames;
            else if (alphaout)
            {
                alpha -= decayrate;
            }

            // Removal is decided before moving, so a particle whose alpha has just reached 0 keeps
            // its last drawn position.
            if (alpha <= 0)
            {
                return true;
            }

            // Moves by a fixed step per call, whatever gametime holds.
            location += velocity;
            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;

            drawRect.X = (int)drawlocation.X;
            drawRect.Y = (int)drawlocation.Y;
            return false;
        }

        /// <summary>
        /// Places the particle on a parabola around startlocation. With start 300, the first call
        /// makes frames -9.5 and gives an offset of (-9.5, 90.25 - 300) = (-9.5, -209.75). The X
        /// offset grows by 0.5 per call, while Y reaches its minimum at frames 0 and then rises
        /// again.
        /// </summary>
        public bool UpdateQuadratic(GameTime gametime)
        {
            if (alphaout)
                alpha -= decayrate;
            if (alpha <= 0)
                return true;

            frames += framesinc;

            location = startlocation + new Vector2(frames, frames * frames - start);
            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;

            drawRect.X = (int)drawlocation.X;
            drawRect.Y = (int)drawlocation.Y;
            return false;
        }

        /// <summary>
        /// Uses the sprite when it has an id or a name, otherwise a filled rectangle. Color * alpha
        /// scales all four channels, so fading dims the color as well as its alpha.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (sprite.Id >= 0 || sprite.Name != null)
            {
                sprite.Color = color * alpha;
                sprite.Draw(drawRect);
            }
            else
            {
                game.DrawColoredRectangle(drawRect, color * alpha);
            }
        }

        internal void SetSize(Point particleSize)
        {
            drawRect.Size = particleSize;
        }

        /// <summary>
        /// Sizes the particle to twice its sprite frame, e.g. an 8x6 frame draws as 16x12.
        /// Particles without a sprite id keep their current size.
        /// </summary>
        public void AdjustSizeToSprite()
        {
            if (sprite.Id < 0)
                return;

            var size = SpriteSheets.GetSpriteFrame(sprite.Id, sprite.Type).Frame.Size;
            drawRect.Width = size.X * 2;
            drawRect.Height = size.Y * 2;
        }
    }

    /// <summary>
    /// Spawns particles from a point across a range of directions, then updates, culls and draws
    /// them. Update is meant to run once per frame; frameLifespan counts those calls and decides
    /// when spawning stops and when the emitter reports it is finished.
    /// </summary>
    public class ParticleEmitter
    {
        /// <summary>
        /// Written into saved files; LoadEmitter logs files with a lower version but still reads
        /// them.
        /// </summary>
        private static int CURRENT_EMITTER_VERSION = 1;
        /// <summary>
        /// Folder that LoadEmitter and SaveEmitter put in front of the emitter name; it ends in a
        /// separator, so the name plus .xml is appended directly.
        /// </summary>
        private static string CentralEmitterDirectory = @"D:\Perforce\Workspace\Pritevio-PC\Emitters\";

        protected Vector2 location;
        /// <summary>
        /// Location at the previous Update, used to measure how far the emitter moved.
        /// </summary>
        Vector2 LastFrameLocation;
        /// <summary>
        /// Movement since the previous Update. When KeepParticlesRelativeToLocation is set, it is
        /// added to every particle so they travel with the emitter.
        /// </summary>
        Vector2 LocationDelta;

        /// <summary>
        /// Step per update by which each particle's X velocity is moved toward the wind value
        /// passed to Update; 0 turns wind off.
        /// </summary>
        public float WindInfluence; // Affected by the wind

        public Vector2 Location
        {
            get { return location; }

            set { location = value; }
        }

        public float LocationX
        {
            get { return location.X; }

            set { location.X = value; }
        }

        public float LocationY
        {
            get { return location.Y; }

            set { location.Y = value; }
        }

        /// <summary>
        /// Saved and loaded with the emitter. SplineParticleEmitter uses it as the base particle
        /// velocity, while the base spawning code aims by angle instead.
        /// </summary>
        protected Vector2 direction;

        /// <summary>
        /// When true, an emitter whose lifespan has run out stays alive until all of its particles
        /// are gone.
        /// </summary>
        protected bool waittilldead;
        protected float decayrate;
        /// <summary>
        /// Remaining emitter updates: -1 runs forever, a positive value is decremented on each
        /// Update, and 0 means spawning has stopped.
        /// </summary>
        protected int frameLifespan;
        /// <summary>
        /// Lifespan handed to each new particle; -1 means particles end only by fading or culling.
        /// </summary>
        protected int particle_lifespan;
        protected int speed;
        protected int angle;
        protected int angle_variation;
        /// <summary>
        /// Number of particles created on each spawning update.
        /// </summary>
        protected int frequency;
        public bool AlphaOut { get; set; }

        protected SpriteStruct sprite;

        public float DecayRate
        {
            get { return decayrate; }
            set { decayrate = value; }
        }

        public int Lifespan
        {
            get { return frameLifespan; }
            set { frameLifespan = value; }
        }

        public int ParticleLifespan
        {
            get { return particle_lifespan; }
            set { particle_lifespan = value; }
        }

        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public int Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        public int AngleVariation
        {
            get { return angle_variation; }
            set { angle_variation = value; }
        }

        public int Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public int ParticleCount
        {
            get { return particles.Count; }
        }

        /// <summary>
        /// Registers the debug counters and then lets Update refresh them every frame. Turning it
        /// off stops the refresh but does not unregister the counters.
        /// </summary>
        public void ToggleDebugInfo(bool on)
        {
            if (on)
            {
                ShowDebugInfo = true;
                BaseGame.debugmanager.InitCounter("Particle Count", "Particles:{0}", ParticleCount);
                BaseGame.debugmanager.InitCounter("Decay Rate", "Decay Rate:{0}", decayrate);
                BaseGame.debugmanager.InitCounter("Lifespan", "Lifespan:{0}", frameLifespan);
                BaseGame.debugmanager.InitCounter("Frequency", "Frequency:{0}", frequency);
                BaseGame.debugmanager.InitCounter("Speed", "Speed:{0}", speed);
            }
            else
            {
                ShowDebugInfo = false;
            }
        }

        public void SetSprite(int id, SpriteTypes type)
        {
            sprite = new SpriteStruct(id, type);
        }

        public void SetSprite(string group, string name)
        {
            sprite = new SpriteStruct(group, name);
        }

        /// <summary>
        /// Tint for spawned particles; white unless passed to the first full constructor.
        /// </summary>
        protected Color emitterColor = Color.White;

        /// <summary>
        /// When true, particles outside the rectangle from (0,0) to the game window size are
        /// removed before they update.
        /// </summary>
        public bool DoBoundsCheck = false;
        /// <summary>
        /// Draw size given to each spawned particle; the sprite emitters replace it using their
        /// first sprite.
        /// </summary>
        public Point particleSize = new Point(4, 4);
        public bool KeepParticlesRelativeToLocation = false;

        protected List<Particle> particles = new List<Particle>();
        /// <summary>
        /// Updates since the last spawn, compared with EmitterRate in Update.
        /// </summary>
        public int EmitterFrameCount = 0;
        /// <summary>
        /// Spawning period: a spawn happens when EmitterFrameCount equals this value. So 0 spawns
        /// on every update, 1 on every second update, and in general there is one spawn every
        /// EmitterRate + 1 updates.
        /// </summary>
        public int EmitterRate = 1;

        private bool ShowDebugInfo = false;

        /// <summary>
        /// Spawn radius: -1 spawns at the emitter location, while other values spread spawns over a
        /// disc (see ParticleCreationUpdate).
        /// </summary>
        private int Radius = -1;

        /// <summary>
        /// Minimal constructor used by LoadEmitter and the subclasses; every other setting keeps
        /// its default until set.
        /// </summary>
        public ParticleEmitter(bool alphaout = false)
        {
            AlphaOut = alphaout;
        }
        /// <summary>
        /// Full constructor. Angle 180 with variation 180 gives angles from 0 to 359. emitterRate
        /// defaults to 0 here, so particles spawn on every update.
        /// </summary>
        public ParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int life, int angle, int angle_variation, int particlelife, Color emitterCol, int speed = 200, bool waittillalldead=true, bool alphaout = true, int emitterRate = 0)
        {            
            direction = dir;
            this.speed = speed;
            this.decayrate = decayrate;
            frameLifespan = life;
            particle_lifespan = particlelife;
            this.angle = angle;
            this.angle_variation = angle_variation;
            waittilldead = waittillalldead;
            frequency = 1;
            AlphaOut = alphaout;
            EmitterRate = emitterRate;
            emitterColor = emitterCol;
            sprite = new SpriteStruct();

            // Runs last so the first Update sees no movement and adds no offset to particles.
            InitialiseLocation(loc);
        }

        /// <summary>
        /// Like the constructor above but without a color. emitterColor stays white, EmitterRate
        /// keeps its field default of 1 (a spawn every second update), and the sprite is left
        /// unset.
        /// </summary>
        public ParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int emitterFramesActive, int angle, int angle_variation, int particleFramesActive, int speed = 200, bool waittillalldead = true, bool alphaout = true)
        {
            InitialiseLocation(loc);

            direction = dir;
            this.speed = speed;
            this.decayrate = decayrate;
            frameLifespan = emitterFramesActive;
            particle_lifespan = particleFramesActive;
            this.angle = angle;
            this.angle_variation = angle_variation;
            waittilldead = waittillalldead;
            frequency = 1;
            AlphaOut = alphaout;
        }

        /// <summary>
        /// Reads emitter settings from the name plus .xml in the central folder and returns null if
        /// that file does not exist. Each Emitter element found overwrites the same emitter, so
        /// when there are several, the last one wins.
        /// </summary>
        public static ParticleEmitter LoadEmitter(string name)
        {
            ParticleEmitter emitter = new ParticleEmitter();

            string filepath = CentralEmitterDirectory + name + ".xml";
            if (!File.Exists(filepath))
                return null;

            int version = 0;

            using (XmlTextReader textReader = new XmlTextReader(filepath))
            {
                // DTDs are skipped and no resolver is set, so reading the file fetches no external
                // resources.
                textReader.DtdProcessing = DtdProcessing.Ignore;
                textReader.XmlResolver = null;
                while (textReader.Read())
                {
                    // if node type is an element 
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        if (textReader.Name.Equals("Emitter"))
                        {
                            version = UtilityFunctions.ParseInt(textReader.GetAttribute("Version"));
                            // An older version is only reported; its attributes are still read
                            // with the current layout.
                            if (version < CURRENT_EMITTER_VERSION)
                            {
                                Console.WriteLine("Emitter found with less than current version of file format: " + filepath);
                            }
                            emitter.direction.X = UtilityFunctions.ParseFloat(textReader.GetAttribute("DirectionX"));
                            emitter.direction.Y = UtilityFunctions.ParseFloat(textReader.GetAttribute("DirectionY"));
                            emitter.decayrate = UtilityFunctions.ParseFloat(textReader.GetAttribute("DecayRate"));

                            // bool.Parse throws if any of these four attributes is missing or does
                            // not read True or False. Files written by SaveEmitter store bool
                            // ToString output, which parses back.
                            emitter.waittilldead = bool.Parse(textReader.GetAttribute("WaitTillDead"));
                            emitter.AlphaOut = bool.Parse(textReader.GetAttribute("AlphaOut"));
                            emitter.DoBoundsCheck = bool.Parse(textReader.GetAttribute("DoBoundsCheck"));
                            emitter.KeepParticlesRelativeToLocation = bool.Parse(textReader.GetAttribute("KeepRelativeToLocation"));

                            emitter.frameLifespan = UtilityFunctions.ParseInt(textReader.GetAttribute("Lifespan"));
                            emitter.particle_lifespan = UtilityFunctions.ParseInt(textReader.GetAttribute("PLifespan"));
                            emitter.speed = UtilityFunctions.ParseInt(textReader.GetAttribute("Speed"));
                            emitter.angle = UtilityFunctions.ParseInt(textReader.GetAttribute("Angle"));
                            emitter.angle_variation = UtilityFunctions.ParseInt(textReader.GetAttribute("AngleVariation"));
                            emitter.frequency = UtilityFunctions.ParseInt(textReader.GetAttribute("Frequency"));
                        }
                    }
                }
            }

            return emitter;
        }

        /// <summary>
        /// Writes the settings as attributes of a single Emitter element in UTF-16, replacing any
        /// file with the same name. It also stores the source rectangle of the current sprite
        /// frame, looked up through SpriteSheets.
        /// </summary>
        public void SaveEmitter(string name)
        {
            using (XmlTextWriter textWriter = new XmlTextWriter(CentralEmitterDirectory + name + ".xml", Encoding.Unicode))
            {
                textWriter.WriteStartDocument();
                textWriter.WriteWhitespace("\r\n");
                textWriter.WriteStartElement("Emitter");
                textWriter.WriteStartAttribute("Version");
                textWriter.WriteString(CURRENT_EMITTER_VERSION.ToString());
                textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("DirectionX");
                textWriter.WriteString(direction.X.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("DirectionY");
                textWriter.WriteString(direction.Y.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("DecayRate");
                textWriter.WriteString(decayrate.ToString());
                textWriter.WriteEndAttribute();

                var source = SpriteSheets.GetSpriteFrame(sprite.Id, sprite.Type).Frame;
                textWriter.WriteStartAttribute("SourceX");
                textWriter.WriteString(source.X.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceY");
                textWriter.WriteString(source.Y.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceWidth");
                textWriter.WriteString(source.Width.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceHeight");
                textWriter.WriteString(source.Height.ToString());
                textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("WaitTillDead");
                textWriter.WriteString(waittilldead.ToString());
                textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("AlphaOut");
                textWriter.WriteString(AlphaOut.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("DoBoundsCheck");
                textWriter.WriteString(DoBoundsCheck.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("KeepRelativeToLocation");
                textWriter.WriteString(KeepParticlesRelativeToLocation.ToString());
                textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("Lifespan");
                textWriter.WriteString(frameLifespan.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("PLifespan");
                textWriter.WriteString(particle_lifespan.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("Speed");
                textWriter.WriteString(speed.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("Angle");
                textWriter.WriteString(angle.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("AngleVariation");
                textWriter.WriteString(angle_variation.ToString());
                textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("Frequency");
                textWriter.WriteString(frequency.ToString());
                textWriter.WriteEndAttribute();

                textWriter.WriteWhitespace("\r\n");
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
            }
        }

        private void InitialiseLocation(Vector2 loc)
        {
            location = loc;
            LastFrameLocation = loc;
            LocationDelta = Vector2.Zero;
        }

        /// <summary>
        /// Same decision as the start of Update, but without decrementing. The emitter is alive
        /// while unlimited or still counting down; after that, it stays alive only while
        /// waittilldead is set and particles remain.
        /// </summary>
        public bool IsDead()
        {
            if (frameLifespan == -1)
            {
                return false;
            }
            else if (frameLifespan > 0)
            {
                return false;
            }
            else if (waittilldead && particles.Count != 0)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Advances the emitter by one frame and returns true when it should be discarded. With
        /// life 3 and EmitterRate 0, calls 1 and 2 spawn, and call 3 decrements to 0 and no longer
        /// spawns. Later calls either just update the leftover particles (waittilldead) or return
        /// true.
        /// </summary>
        public bool Update(GameTime gametime, float wind = 0.0f)
        {
            if (frameLifespan == -1)
            {
            }
            else if (frameLifespan > 0)
            {
                frameLifespan--;
            }
            else if (waittilldead && particles.Count != 0)
            {
            }
            else
                return true;

            // Measured on every frame, including frames without a spawn, so the follow offset
            // matches the emitter's actual movement.
            LocationDelta = location - LastFrameLocation;
            LastFrameLocation = location;

            // Once the lifespan reaches 0 there is no spawning, though the counter still advances.
            if (frameLifespan != 0 && EmitterRate == EmitterFrameCount)
            {
                EmitterFrameCount = 0;
                ParticleCreationUpdate();
            }
            else
            {
                EmitterFrameCount++;
            }
            
            // Spawning happens before this, so new particles take their first step in the same
            // frame they are created.
            UpdateParticles(gametime, wind);

            if (ShowDebugInfo)
            {
                BaseGame.debugmanager.UpdateCounter("Particle Count", ParticleCount);
                BaseGame.debugmanager.UpdateCounter("Decay Rate", decayrate);
                BaseGame.debugmanager.UpdateCounter("Lifespan", frameLifespan);
                BaseGame.debugmanager.UpdateCounter("Frequency", frequency);
                BaseGame.debugmanager.UpdateCounter("Speed", speed);
            }
            return false;
        }

        /// <summary>
        /// Creates frequency particles. With a radius set, each one starts at a random angle from 0
        /// to 359 and a distance from 0 to Radius - 1 from the location, so Radius 0 puts them all
        /// at the centre. Negative values other than -1 make Random.Next throw.
        /// </summary>
        protected virtual void ParticleCreationUpdate()
        {
            for (int i = 0; i < frequency; i++)
            {
                var newloc = new Vector2(location.X, location.Y);
                if (Radius != -1)
                {
                    newloc = VectorMath.GetPositionOnCircle(location, BaseGame.randgenerator.Next(360), BaseGame.randgenerator.Next(Radius));
                }
                var newParticle = CreateParticleForEmitter(newloc);
                newParticle.SetSize(particleSize);
                particles.Add(newParticle);
            }
        }

        /// <summary>
        /// Velocity comes from speed and from angle plus a random offset between -angle_variation
        /// and angle_variation - 1; angle 90 with variation 10 gives 80 to 99. The particle
        /// constructor then divides by 60, so speed 200 moves about 3.33 units per update. A
        /// negative variation makes Random.Next throw.
        /// </summary>
        protected virtual Particle CreateParticleForEmitter(Vector2 newloc)
        {
            var newParticle = new Particle(newloc,
                VectorMath.GetVectorForAngleInDegreesAndLength(speed, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation)),
                emitterColor, decayrate, particle_lifespan, AlphaOut);
            newParticle.SetSprite(sprite);

            return newParticle;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift particles that have not been visited
        /// yet.
        /// </summary>
        private void UpdateParticles(GameTime gametime, float wind)
        {
            if (particles.Count != 0)
            {
                for (int i = particles.Count - 1; i >= 0; i--)
                {
                    //change particle velocity due to wind
                    if (WindInfluence != 0.0f && wind != 0.0f)
                    {
                        // Moves the X velocity one WindInfluence step toward wind, e.g. 1.0 with
                        // wind 2.0 and influence 0.5 becomes 1.5. The two checks run one after the
                        // other on the updated value.
                        if (particles[i].velocity.X < wind)
                            particles[i].velocity.X += WindInfluence;
                        if (particles[i].velocity.X > wind)
                            particles[i].velocity.X -= WindInfluence;
                    }

                    if (KeepParticlesRelativeToLocation && !LocationDelta.Equals(Vector2.Zero))
                    {
                        particles[i].location.X += LocationDelta.X;
                        particles[i].location.Y += LocationDelta.Y;
                    }

                    // Culling happens before Update, so an out-of-bounds particle is removed
                    // without taking another step.
                    if (DoBoundsCheck && (particles[i].location.X < 0 || particles[i].location.Y < 0 ||
                        particles[i].location.X > BaseGame.GameWindowWidth || particles[i].location.Y > BaseGame.GameWindowHeight))
                    {
                        particles.RemoveAt(i);
                    }
                    else if (particles[i].Update(gametime))
                    {
                        particles.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Draws in list order, so later particles cover earlier ones.
        /// </summary>
        public virtual void Draw(BaseGame game)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Draw(game);
            }
        }

        /// <summary>
        /// -1 turns disc spawning off again; see ParticleCreationUpdate for the values accepted.
        /// </summary>
        public void SetRadius(int inRadius)
        {
            Radius = inRadius;
        }
    }

    /// <summary>
    /// Emitter whose particles start on a circle around the location and travel toward it.
    /// </summary>
    public class ParticleEmitterInward : ParticleEmitter
    {
        protected float radius;
        /// <summary>
        /// Takes AlphaOut false from base(false). Unless AlphaOut is set, these particles, with
        /// lifespan -1, are never removed by their own Update, and only DoBoundsCheck culls them.
        /// </summary>
        public ParticleEmitterInward(Vector2 loc, float decayrate, int life, int freq, int angle, int angle_variation, float radius)
            : base(false)
        {
            location = loc;
            this.decayrate = decayrate;
            frameLifespan = life;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.radius = radius;
            frequency = freq;
        }

        public ParticleEmitterInward(Vector2 loc, float decayrate, int life, int freq, int angle, int angle_variation, float radius, Rectangle source)
            : base(false)
        {
            location = loc;
            this.decayrate = decayrate;
            frameLifespan = life;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.radius = radius;            
            frequency = freq;
        }

        /// <summary>
        /// Each particle starts at distance radius from the location, at the angle plus a random
        /// offset, with a velocity twice the vector to the centre. After the division by 60 it
        /// covers 1/30 of the way per update; for example, radius 90 moves 3 units per update and
        /// reaches the centre after 30 updates.
        /// </summary>
        protected override void ParticleCreationUpdate()
        {
            for (int i = 0; i < frequency; i++)
            {
                var newloc = VectorMath.GetPositionOnCircle(location,
                    angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation),
                    radius);

                var dir = (location - newloc) * 2;

                // The fade rate is 1/60 with unlimited lifespan, so with AlphaOut a particle fades
                // over 60 updates, about twice the time it needs to reach the centre.
                particles.Add(new Particle(newloc,
                    dir,
                    emitterColor, 1 / 60.0f, -1, AlphaOut));
            }
        }
    }

    /// <summary>
    /// Emitter whose particles start at the location and move along direction, each with a random
    /// color from the four-point Particle constructor, which receives p0 to p3.
    /// </summary>
    public class SplineParticleEmitter : ParticleEmitter
    {
        public Vector2 p0 = new Vector2(10, 10);
        public Vector2 p1 = new Vector2(100, 50);
        public Vector2 p2 = new Vector2(253, 5);
        public Vector2 p3 = new Vector2(500, 200);

        public SplineParticleEmitter() : base(false)
        {
        }

        protected override void ParticleCreationUpdate()
        {
            for (int i = 0; i < frequency; i++)
            {
                // Only X is jittered, by -5 to 4, before the particle's 1/60 scaling.
                particles.Add(new Particle(location, new Vector2(direction.X + BaseGame.randgenerator.Next(-5, 5), direction.Y), p0, p1, p2, p3, AlphaOut));
            }
        }
    }

    /// <summary>
    /// Emitter that gives each particle one sprite from a list and avoids picking the same sprite
    /// twice in a row.
    /// </summary>
    public class SpriteParticleEmitter : ParticleEmitter
    {
        private List<int> sprites;
        private int lastSprite;
        public int AlphaInFrames;

        public SpriteParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int emitterFramesActive, int angle, int angle_variation, int particleFramesActive,
            List<int> spriteList, int speed = 200, bool waittillalldead = true, bool alphaout = true) :
            base(loc, dir, decayrate, emitterFramesActive, angle, angle_variation, particleFramesActive, speed, waittillalldead, alphaout)
        {
            sprites = spriteList;
            // The list must not be empty. Particle size is twice the first sprite's source size,
            // and every sprite in the list is drawn at that size.
            particleSize = SpriteSheets.GetSpriteFrame(sprites[0], SpriteTypes.Particle).SourceSize * new Point(2);
        }

        protected override Particle CreateParticleForEmitter(Vector2 newloc)
        {
            var newParticle = new Particle(newloc,
                VectorMath.GetVectorForAngleInDegreesAndLength(speed, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation)),
                emitterColor, decayrate, particle_lifespan, AlphaOut);
            newParticle.SetSprite(GetRandomSprite(), SpriteTypes.Particle);
            // Passes the fade-in length to the particle, which ramps alpha up over that many
            // updates.
            newParticle.alphaInFrames = AlphaInFrames;

            return newParticle;
        }

        /// <summary>
        /// Draws again until the pick differs from the previous one; lists with fewer than two
        /// entries accept the first draw.
        /// </summary>
        private int GetRandomSprite()
        {
            int usesprite;
            while (true)
            {
                usesprite = sprites[BaseGame.randgenerator.Next(sprites.Count)];
                if (usesprite != lastSprite || sprites.Count < 2)
                {
                    break;
                }
            }
            lastSprite = usesprite;

            return usesprite;
        }
    }

    /// <summary>
    /// Like SpriteParticleEmitter, except that sprites use SpriteTypes.Auto, are drawn at their
    /// unscaled source size, and may repeat.
    /// </summary>
    public class ExpandedSpriteParticleEmitter : ParticleEmitter
    {
        private List<int> sprites;

        public ExpandedSpriteParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int emitterFramesActive, int angle, int angle_variation, int particleFramesActive,
            List<int> spriteList, int speed = 200, bool waittillalldead = true, bool alphaout = true) :
            base(loc, dir, decayrate, emitterFramesActive, angle, angle_variation, particleFramesActive, speed, waittillalldead, alphaout)
        {
            sprites = spriteList;
            // Needs a non-empty list; every particle is sized from the first sprite.
            particleSize = SpriteSheets.GetSpriteFrame(sprites[0], SpriteTypes.Auto).SourceSize;
        }

        protected override Particle CreateParticleForEmitter(Vector2 newloc)
        {
            var newParticle = new Particle(newloc,
                VectorMath.GetVectorForAngleInDegreesAndLength(speed, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation)),
                emitterColor, decayrate, particle_lifespan, AlphaOut);
            newParticle.SetSprite(GetRandomSprite(), SpriteTypes.Auto);

            return newParticle;
        }

        private int GetRandomSprite()
        {
            return sprites[BaseGame.randgenerator.Next(sprites.Count)];
        }
    }

    /// <summary>
    /// Owns free particles and emitters in two layers, normal and overlay; both are updated
    /// together but drawn through separate calls.
    /// </summary>
    public class ParticleEngine
    {
        private List<Particle> particles;
        private List<ParticleEmitter> emitters;

        private List<Particle> overlayparticles;
        private List<ParticleEmitter> overlayemitters;

        /// <summary>
        /// Emitter created when edit mode is turned on.
        /// </summary>
        private ParticleEmitter particlestoedit;

        public List<ParticleEmitter> Emitters
        {
            get { return emitters; }
        }

        private bool EditParticlesMode = false;

        public ParticleEngine()
        {
            particles = new List<Particle>();
            emitters = new List<ParticleEmitter>();

            overlayparticles = new List<Particle>();
            overlayemitters = new List<ParticleEmitter>();
        }

        /// <summary>
        /// Turns on edit mode, after which Update calls UpdateEditMode at the end of every frame.
        /// </summary>
        public void SetParticleEditMode()
        {
            EditParticlesMode = true;
            particlestoedit = new ParticleEmitter();
        }

        /// <summary>
        /// Adds 10000 free white particles starting at 200 to 899 on each axis, with velocities of
        /// -700 to 699 per axis before the 1/60 scaling. They have unlimited lifespan and no
        /// fading, so they stay until ClearAllParticles.
        /// </summary>
        public void AddParticles()
        {
            for (int i = 0; i < 10000; i++)
            {
                particles.Add(new Particle(new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),                                
                                    new Vector2(BaseGame.randgenerator.Next(-700, 700), BaseGame.randgenerator.Next(-700, 700)),
                                           Color.White, 1 / 60.0f));
            }

        }

        /// <summary>
        /// Sizes the particle from its sprite before storing it; particles added to the overlay
        /// below keep their own size.
        /// </summary>
        public void AddParticle(Particle particle)
        {
            particle.AdjustSizeToSprite();
            particles.Add(particle);
        }

        public void AddOverlayParticle(Particle particle)
        {
            overlayparticles.Add(particle);
        }

        /// <summary>
        /// Adds an emitter at a random spot that never ends (life -1). It spawns one particle per
        /// update in all directions (angle 180, variation 180, EmitterRate 0) and fades each
        /// particle over 60 updates, so roughly 60 particles are alive at a time.
        /// </summary>
        public void AddEmitter()
        {
            emitters.Add(new ParticleEmitter(
                new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),                                
                new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),
                2.0f, -1, 180, 180, -1, Color.White)); 
        }

        public void AddOverlayEmitter()
        {
            overlayemitters.Add(new ParticleEmitter(
                new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)), 
                new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)), 
                2.0f, -1, 180, 180, -1,
                Color.White)); 
        }

        public void AddOverlayEmitter(ParticleEmitter emitter)
        {
            overlayemitters.Add(emitter);
        }

        /// <summary>
        /// Removing an emitter also drops its particles, since they live in the emitter's own list.
        /// </summary>
        public void RemoveEmitter(ParticleEmitter emitter)
        {
            if (emitters.Contains(emitter))
                emitters.Remove(emitter);
        }

        public void RemoveOverlayEmitter(ParticleEmitter emitter)
        {
            if (overlayemitters.Contains(emitter))
                overlayemitters.Remove(emitter);
        }

        public void AddEmitter(ParticleEmitter emitter)
        {
            emitters.Add(emitter);
        }

        /// <summary>
        /// Drops every emitter and free particle in both layers.
        /// </summary>
        public void ClearAllParticles()
        {
            emitters.Clear();
            particles.Clear();

            overlayemitters.Clear();
            overlayparticles.Clear();
        }

        /// <summary>
        /// Adds together the free normal particles and the particles of every emitter in both
        /// layers.
        /// </summary>
        public int ParticleCount()
        {
            int count = particles.Count;

            for (int i = 0; i < emitters.Count; i++)
            {
                count += emitters[i].ParticleCount;
            }

            for (int i = 0; i < overlayemitters.Count; i++)
            {
                count += overlayemitters[i].ParticleCount;
            }

            return count;
        }
             
        /// <summary>
        /// Updates normal emitters, overlay emitters, normal particles and overlay particles, in
        /// that order. Each list is walked back to front so removals inside the loop skip nothing.
        /// No wind is passed here, so WindInfluence has no effect along this path.
        /// </summary>
        public void Update(GameTime gametime)
        {            
            if (emitters.Count != 0)
            {
                for (int i = emitters.Count - 1; i >= 0; i--)
                {
                    if (emitters[i].Update(gametime))
                    {
                        emitters.RemoveAt(i);
                    }
                }
            }

            if (overlayemitters.Count != 0)
            {
                for (int i = overlayemitters.Count - 1; i >= 0; i--)
                {
                    if (overlayemitters[i].Update(gametime))
                    {
                        overlayemitters.RemoveAt(i);
                    }
                }
            }

            if (particles.Count != 0)
            {
                for (int i = particles.Count - 1; i >= 0; i--)
                {
                    if (particles[i].Update(gametime))
                    {
                        particles.RemoveAt(i);
                    }
                }
            }

            if (overlayparticles.Count != 0)
            {
                for (int i = overlayparticles.Count - 1; i >= 0; i--)
                {
                    if (overlayparticles[i].Update(gametime))
                    {
                        overlayparticles.RemoveAt(i);
                    }
                }
            }
            

            if (EditParticlesMode)
                UpdateEditMode();
        }

        private void UpdateEditMode()
        {
        }

        /// <summary>
        /// Draws normal emitters first and free particles over them. With useState, the batch
        /// switches to additive blending for this drawing and is reset afterwards. The overlay
        /// layer needs a separate DrawOverlay call.
        /// </summary>
        public void Draw(BaseGame game, bool useState)
        {
            if (useState)
            {
                game.SetSpriteBatchState(BlendState.Additive, true);
            }
            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Draw(game);
            }         

            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Draw(game);
            }


            if (useState)
            {
                game.SetSpriteBatchState(null, false);
            }
        }

        /// <summary>
        /// Draws the overlay layer with whatever sprite batch state is current; calling it after
        /// Draw puts it above the normal layer.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {

            for (int i = 0; i < overlayemitters.Count; i++)
            {
                overlayemitters[i].Draw(game);
            }

            for (int i = 0; i < overlayparticles.Count; i++)
            {
                overlayparticles[i].Draw(game);
            }
        }
    }
}
