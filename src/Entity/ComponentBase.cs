/*
 * Base for entity components, which are attached by SetParent and then driven through Init, Update
 * and Draw.
 */
namespace MonoProtoFramework.Entity
{
    public abstract class ComponentBase
    {
       protected MonoProtoFramework.Entity.Entity parent = null; 
       abstract public void Draw(BaseGame game);
       abstract public void Update();
       abstract public void Init();
       public void SetParent(Entity parent)
       {
           this.parent = parent;
       }
    }
}
