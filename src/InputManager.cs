/*
 * Maps input bindings to callbacks and fires them once per frame. Bindings are added with
 * AddKeyAction and removed singly, by ID or all at once. Each Update asks every binding whether it
 * triggered, queues the matching actions, then invokes them, so an action can add or remove
 * bindings without the dictionary changing while it is enumerated. Setting SuspendKeysForFrame
 * skips exactly one Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class InputManager
    {
        /// <summary>
        /// Holds one action per binding; a second add for the same binding is refused rather than
        /// chained.
        /// </summary>
        private Dictionary<KeyBinding, Action> KeysAndAction = new Dictionary<KeyBinding, Action>();
        private List<Action> actionsToProcess = new List<Action>();

        /// <summary>
        /// Every defined gamepad Buttons value, gathered once from Enum.GetValues.
        /// </summary>
        public static readonly Buttons[] AllButtons = Enum.GetValues(typeof(Buttons)) as Buttons[];

        public bool SuspendKeysForFrame { get; set; }

        /// <summary>
        /// add a key and action to the listener, has to be called every time a new game state or scene class becomes active it clears the previous keys though
        /// </summary>
        /// <param name="key"></param>
        /// <param name="action"></param>
        public void AddKeyAction(KeyBinding key, Action action)
        {
            // A new binding gets a null entry, and += then leaves just this action. A binding the
            // dictionary already holds shows a banner naming it and its UID and keeps the existing
            // action.
            if (!KeysAndAction.ContainsKey(key))
            {
                //init the dictionary entry

                KeysAndAction.Add(key, null);

                //add the listener
                KeysAndAction[key] += action;
            }
            else
            {
                foreach (var k in KeysAndAction)
                {
                    if (k.Key.Equals(key))
                    {
                        BaseGame.AddBanner($"Duplicate key action found for {key.ToString()} with ID {k.Key.UID}");
                    }
                }
            }
        }

        /// <summary>
        /// clear out the registered keys AND actions, used when setting a new game state etc
        /// </summary>
        public void ClearAllKeys()
        {
            KeysAndAction.Clear();
        }

        public void RemoveAllKeyActionsForID(int UID)
        {
            int totalremoved = 0;

            // Matches are collected first and removed afterwards, because removing from a
            // Dictionary while enumerating it throws.
            List<KeyBinding> bindings_to_remove = new List<KeyBinding>();

            foreach (var k in KeysAndAction)
            {
                if (k.Key.UID == UID)
                {
                    bindings_to_remove.Add(k.Key);
                    totalremoved++;
                }
            }



            for (int i = 0; i < bindings_to_remove.Count; i++)
            {
                KeysAndAction.Remove(bindings_to_remove[i]);
            }

            if (BaseGame.IsDebugEnabled)
                Command.Print("Removed " + totalremoved + " key actions");
        }

        /// <summary>
        /// Matches on the keyboard key and an equal delegate; UID appears only in the not-found
        /// banner. The method returns right after the removal, so enumeration doesn't continue over
        /// the changed dictionary.
        /// </summary>
        public void RemoveKeyAction(int UID, Keys key, Action action)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.key == key && k.Value == action)
                {
                    KeysAndAction.Remove(k.Key);
                    return;
                }
            }

            BaseGame.AddBanner($"Couldn't find key {UID} to remove " + key.ToString());
        }

        /// <summary>
        /// Same as the keyboard overload, matching the gamepad button.
        /// </summary>
        public void RemoveKeyAction(int UID, Buttons button, Action action)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.button == button && k.Value == action)
                {
                    KeysAndAction.Remove(k.Key);
                    return;
                }
            }

            BaseGame.AddBanner($"Couldn't find key {UID} to remove " + button.ToString());
        }

        /// <summary>
        /// Same as the keyboard overload, matching the mouse button.
        /// </summary>
        public void RemoveKeyAction(int UID, MouseButton mousebutton, Action action)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.mousebutton == mousebutton && k.Value == action)
                {
                    KeysAndAction.Remove(k.Key);
                    return;
                }
            }

            BaseGame.AddBanner($"Couldn't find key {UID}  to remove " + mousebutton.ToString());
        }

        /// <summary>
        /// Same as the keyboard overload, matching the stick direction.
        /// </summary>
        public void RemoveKeyAction(int UID, StickDirectionType stick, Action action)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.stick == stick && k.Value == action)
                {
                    KeysAndAction.Remove(k.Key);
                    return;
                }
            }

            BaseGame.AddBanner($"Couldn't find key {UID}  to remove " + stick.ToString());
        }

        public void Update()
        {
            // The flag is cleared by the frame it skips, so it suppresses one Update only.
            if (SuspendKeysForFrame)
            {
                SuspendKeysForFrame = false;
                return;
            }

            foreach (var k in KeysAndAction)
            {
                if (k.Value != null && k.Key.ShouldActionHappen())
                {
                    actionsToProcess.Add(k.Value);
                }
            }

            // Invokes and removes from the front, stepping i back so the list drains each frame;
            // an action that throws stays queued, along with those after it, for the next Update.
            for (int i = 0; i < actionsToProcess.Count; i++)
            {
                actionsToProcess[i].Invoke();
                actionsToProcess.RemoveAt(i);
                i--;
            }
        }


        public void DrawAllActions(BaseGame game)
        {
            // One line per binding, starting at y = 30 and x = 500 and spaced 20 pixels apart,
            // showing the binding and its action's method name.
            int y = 30;

            foreach (var k in KeysAndAction)
            {
                game.DrawStyledString(k.Key.ToString() + " - " + k.Value.Method.Name, new Vector2(500, y), TextStyleEnum.OUTLINED_PARTIAL, TextAlignment.Default);
                y += 20;
            }
        }

        /// <summary>
        /// True if any binding uses this keyboard key, whatever its action.
        /// </summary>
        public bool IsKeyUsed(Keys key)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.key == key)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsKeyActionPresent(Keys key, Action action)
        {
            foreach (var k in KeysAndAction)
            {
                if (k.Key.key == key && k.Value == action)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
