using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    public class Entity
    {
        protected Vector3 position = new Vector3();
        protected Vector3 size;
        public Vector3 facing;
        protected Vector3 up;
        public List<ComponentBase> components = new List<ComponentBase>();
        /// <summary>
        /// Overwritten each frame by HealthComponent.Draw with the projected position; only Width
        /// and Height persist.
        /// </summary>
        public Rectangle HealthDisplay = new Rectangle(100,100,30,10);
        public bool IsDying = false;
        
        
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Size
        {
            get { return size; }
        }

        /// <summary>
        /// Used for collision detection
        /// </summary>
        public Vector3 leftcorner
        {
            // Position is the box centre, so this is the minimum corner, e.g. position (10,0,0)
            // and size (4,2,2) give (8,-1,-1).
            get { return position - (size/2);}
        }

        protected int angle = 0;

        /// <summary>
        /// Creates a blank entity
        /// </summary>
        public Entity()
        {
         
        }
        /// <summary>
        /// Creates an entity from a list of components positions and size
        /// </summary>
        public Entity(List<ComponentBase> list,Vector3 pos,Vector3 size)
        {
            // Components are initialised before position and size are set, so Init sees a zero
            // Position and Size.
            this.InitComponents(list);
            this.position = pos;
            this.size = size;
        }
        /// <summary>
        /// Sets the components of this entity to those provided, associates each object in the list with this object.
        /// </summary>
        public void InitComponents(List<ComponentBase> list)
        {
            // Keeps the caller's list rather than a copy, so later changes to that list change
            // this entity's components.
            this.components = list;
            foreach(ComponentBase comp in this.components)
            {
                comp.SetParent(this);
                comp.Init();
            }
            
        }
        /// <summary>
        /// Adds another component to this list of objects.
        /// </summary>
        public  void AddComponent( ComponentBase comp)
        {
            // Init is not called here, unlike in InitComponents.
            components.Add(comp);
            comp.SetParent(this);
        }
        /// <summary>
        /// Calls Update on each of the components. Called in the relative Update method of BaseGame
        /// </summary>
        public virtual void Update()
        {
           
            // Outlines the collision box on every Update, before the components run.
            Debug3DLines.AddNewBox(leftcorner,size.X,size.Y,size.Z);

            foreach(ComponentBase component in this.components)
            {
                component.Update();
            }
        }
        /// <summary>
        /// Calls Draw on each of the components. Called in the relative Draw method of BaseGame
        /// </summary>
        public virtual void Draw(BaseGame game )
        {
            foreach (ComponentBase component in this.components)
            {
                component.Draw(game);
            }
        }
        /// <summary>
        /// Gets the first collision component in this entity
        /// </summary>
        public CollisionComponent GetCollisionComponent()
        {
            foreach (ComponentBase component in components)
            {
                if (component is CollisionComponent)
                    return component as CollisionComponent;
            }
            return null;
        }
        
        /// <summary>
        /// Returns the first component it finds with the given type. Its recommended that you don't use this that much, only if needed due to performance overhead.
        /// </summary>
        public T GetComponent<T>() where T : ComponentBase 
        {
            foreach (ComponentBase component in components)
            {
                if (component is T)
                    return component as T;
            }
            // Null when no component of type T is present. Subclasses of T also match.
            return null;
        }
    }
}
