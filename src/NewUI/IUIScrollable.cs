/*
 * Interface for scrollable UI with two Vector2 scroll methods, each taking an optional snap flag,
 * plus read-only scroll position, viewport size and content size.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    public interface IUIScrollable
    {
	    void Scroll(Vector2 amount, bool snap = false);
	    void SetScroll(Vector2 amount, bool snap = false);
	    
		Vector2 ScrollPosition { get; }

		Point ViewPortSize { get; }

	    Point ContentSize { get; }
    }
}
