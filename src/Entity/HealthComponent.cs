/*
 * Tracks an entity's health, draws a bar above it, and applies instant damage, healing, damage
 * over time and status effects. Each constructed instance takes a sequential DisplayIndex from a
 * static counter shared by all instances. ProcessDamage, ProcessHealing and each Update all end in
 * CheckHealthState. That call marks the parent as dying at zero health or below, and keeps health
 * between 0 and MaxHealth. Damage over time and status effects get through only at random. When
 * they get through they are stored with an absolute game-time expiry, and Update drops them once
 * that time has passed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.Entity
{
    public class HealthComponent: ComponentBase
    {
        private int Health;
        public int CurrentHealth { get { return Health; } }
        private int _MaxHealth;
        public int MaxHealth { get { return _MaxHealth; } }
        private int DisplayIndex;
        
        public bool Dead = false;
        public List<DmgOverTime> DOTs = new List<DmgOverTime>();
        public List<StatusEffect> StatusEffects = new List<StatusEffect>();

        /// <summary>
        /// Never decremented or reset, so the indexes count up across every HealthComponent ever
        /// created: 0, 1, 2 and so on.
        /// </summary>
        public static int OnscreenIndex = 0;
        public HealthComponent(int maxhealth, int currenthealth)
        {
            this.Health = currenthealth;
            this._MaxHealth = maxhealth;
            DisplayIndex = OnscreenIndex;
            OnscreenIndex++;
        }

        public override void Init()
        {
           
        }

        public override void Draw(MonoProtoFramework.BaseGame game )
        {   
            //Ideally this is drawn attached to the top right of most ordinary entities
          Point screenpoint =   BaseGame.camera3d.GetProjectPoint(parent.Position);
          // Moving the parent's HealthDisplay here also moves other drawing anchored to it, such
          // as the BehaviourComponent label and the "Immune" text.
          parent.HealthDisplay.X = screenpoint.X;
          parent.HealthDisplay.Y = screenpoint.Y;
          game.DrawColoredRectangle(parent.HealthDisplay, Color.Black);
          //Health bar
          game.DrawColoredRectangle(new Rectangle(screenpoint.X,screenpoint.Y, (int)((this.Health/ (float)this.MaxHealth)*((parent.HealthDisplay.Width)-2)),parent.HealthDisplay.Height-4), Color.Red);

        }

        /// <summary>
        /// Expired entries are collected first and removed afterwards, because removing from a List
        /// during its own foreach throws an InvalidOperationException.
        /// </summary>
        public override void Update()
        {     //Remove old items
            List<StatusEffect> statustoremove = new List<StatusEffect>();
             foreach (  StatusEffect se in StatusEffects)
             {
                 if(se.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                 {
                     statustoremove.Add(se);
                 }
                
             }

             foreach(StatusEffect stateffect in statustoremove)
             {
                 StatusEffects.Remove(stateffect);
             }

            // Status effects expire even after death, but damage over time is neither applied nor
            // expired once Dead is set.
            if (!Dead)
            {
            //Remove old dots
                List<DmgOverTime> dotstoremove = new List<DmgOverTime>();
                foreach (DmgOverTime dot in this.DOTs)
                {
                    if (dot.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                    { dotstoremove.Add(dot); }
                    else
                    {
                        // This damage is applied once per Update call, not once per second. For
                        // example, a DOT of 5 lasting 10 seconds removes 5 health on every update
                        // until it expires.
                        this.Health -= dot.damage;
                    }
                }

                foreach (DmgOverTime dot in dotstoremove)
                {
                    DOTs.Remove(dot);
                }

                this.CheckHealthState();
            }
        }
        /// <summary>
        /// Processes damage and then checks the health state.
        /// </summary>
        public void ProcessDamage(DamageComponent dmgcomp)
        {
            this.Health -= dmgcomp.DamageAmount;
            this.CheckHealthState();
        }

      
        /// <summary>
        /// Adds Healing and then checks the health state.
        /// </summary>
        public void ProcessHealing(DamageComponent dmgcomp)
        {
            this.Health += dmgcomp.DamageAmount;
            this.CheckHealthState();
        }
        /// <summary>
        /// Sets the healthstate of this component to dying if its health runs out.
        /// </summary>
        private void CheckHealthState()
        {
            
            // Health of zero or below counts as death. Dead stays true even if ProcessHealing
            // raises health again later.
            if ( !(this.Health > 0 ))
            {
                // The null check lets damage be processed before SetParent has attached the
                // component to an entity.
                if (parent != null)
                {
                    parent.IsDying = true;
                }
                this.Dead = true;
                this.Health = 0;
            }
          
            
            // The cap is applied after the death check, so healing that goes past the maximum is
            // cut back to MaxHealth.
            if (Health > MaxHealth)
                Health = MaxHealth;
        }
       
        public void AddDOT(DmgOverTime dmgoverTime)
        {
            // Next(100) returns 0 to 99, and only 91 to 99 pass. So 9 of every 100 attempts are
            // applied and the rest show "Immune" floating down from the health bar.
            if (BaseGame.randgenerator.Next(100) > 90)
            {
                DOTs.Add(dmgoverTime);
            }
            else
            {
                BaseGame.AddTempText(new MovingText( "Immune",new Vector2(parent.HealthDisplay.X,parent.HealthDisplay.Y),TextDirection.DOWN,2,FadeSetting.FADE_OUT,TextStyleEnum.ERROR));
            }
        }

        public void AddStatusEffect(StatusEffect statuseffect)
        {
            // Uses the same 9-in-100 acceptance as AddDOT.
            if (BaseGame.randgenerator.Next(100) > 90)
            {
                StatusEffects.Add(statuseffect);
            }
            else
            {
                BaseGame.AddTempText(new MovingText( "Immune", new Vector2(parent.HealthDisplay.X, parent.HealthDisplay.Y), TextDirection.DOWN, 2, FadeSetting.FADE_OUT,TextStyleEnum.ERROR));
            }
        }
    }
}
