using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// Base class for an action the player can perform on an entity that targets it, determining the effect onit.
    /// </summary>
    public class PlayerAction
    {
        public ActionType TypeOfAction = ActionType.DAMAGE;

        public double minimumcharge = 0.8;
        public double maximimcharge;
        public double Duration = 10;
        public int RawDamage = 5;

        /// <summary>
        /// Far in the past, so the action is usable from the first Update.
        /// </summary>
        public double lastusetime = -999999;

        public bool IsEnabled = true;
        public PlayerAction(int Dmg, double mincharge, ActionType actionType)
        {
            this.RawDamage = Dmg;
            this.minimumcharge = mincharge;
            this.TypeOfAction = actionType;
        }

        /// <summary>
        /// Recalculates charge based on last ability time.
        /// </summary>
        public void Update()
        {
            // Usable once more than minimumcharge seconds have passed since the last use, e.g.
            // used at 10.0 s with 0.8 it is enabled after 10.8 s.
            if (lastusetime + minimumcharge < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }
        /// <summary>
        /// Draws a rectangle based on the slot provided for the action.
        /// </summary>
        public void Draw(BaseGame game, Rectangle slotlocation, string key)
        {
            // Seconds left on the cooldown, shown with one decimal, e.g. 0.43 as "0.4". Hidden
            // once it reaches 0.
            double remainingcharge= (this.lastusetime +this.minimumcharge)- BaseGame.gametime.TotalGameTime.TotalSeconds;

            // Disabled slots draw at 40% alpha.
            game.DrawColoredRectangle(slotlocation, GetColorForActionType()* (IsEnabled?1:0.4f));

            Vector2 pos = new Vector2(slotlocation.X, slotlocation.Y);
            game.DrawNumberString(key, pos, Color.White *0.7f);
            if (remainingcharge > 0)
            {
                pos.X = slotlocation.X + slotlocation.Width/4;
                pos.Y = slotlocation.Y + slotlocation.Height/3;
                game.DrawNumberString(remainingcharge.ToString("F1"), pos, Color.White);
            }
    

        }

        private Color GetColorForActionType()
        {
            switch(this.TypeOfAction)
            {
                case ActionType.DAMAGE:
                    return Color.Red;
                case ActionType.DOT:
                    return Color.MediumPurple;
                case ActionType.HEAL:
                    return Color.Green;
                case ActionType.STATUS:
                    return Color.Yellow;
            }
            // Any type not listed draws black.
            return Color.Black;
        }
        /// <summary>
        /// If possible use this ability on the target entity
        /// </summary>
        public void TryAbility(ExileGameEntity target)
        {

            // IsEnabled is only recomputed in Update, so the cooldown blocks use from the next
            // Update. When disabled or the target is null, nothing happens and no cooldown starts.
            if (this.IsEnabled)
            {
                if (target != null)
                {
                    this.lastusetime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    target.AffectedByAction(this);
                   
                }
            }




        }
    }
}
