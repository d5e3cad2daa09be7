using System;
using System.Reflection;
using HarmonyLib;

namespace PeglinMaxSpeed
{
    // Generic tools for reaching into the game's classes by name, used where they hide
    // things this mod needs that the game's own scripts don't hand out.
    internal static class GameAccess
    {
        // A handle to one of a class's private variables which can be read and written like
        // an ordinary field. Gives null (so the code that uses it can tell it isn't there)
        // when the class no longer has a variable by that name, and when the class can't be
        // read at all.
        internal static AccessTools.FieldRef<TOwner, TField> Field<TOwner, TField>(string name)
            where TOwner : class
        {
            // The lookup runs first so a missing name gives the warning below, not an exception
            // from FieldRefAccess.
            try
            {
                if (AccessTools.Field(typeof(TOwner), name) != null)
                    return AccessTools.FieldRefAccess<TOwner, TField>(name);
            }
            catch (Exception error)
            {
                // A class whose members can't be enumerated ends up here; the caller gets null
                // just as it would for a missing name.
                Plugin.Log.LogWarning($"Couldn't read {typeof(TOwner).Name}.{name}: {error.Message}");
                return null;
            }

            // After a game update this usually means the name moved or was renamed, so say so.
            Plugin.Log.LogWarning($"{typeof(TOwner).Name}.{name} wasn't found; " +
                                  "the part of the mod that uses it is off.");
            return null;
        }

        // A parameterless method (including a coroutine-starting one) by name, as something
        // that can be called on any object of the class, or null if it isn't there.
        internal static Action<TOwner> Method<TOwner>(string name)
        {
            try
            {
                // Type.EmptyTypes keeps an overload that takes arguments from matching, since the
                // delegate passes none.
                MethodInfo method = AccessTools.Method(typeof(TOwner), name, Type.EmptyTypes);
                if (method != null)
                    return AccessTools.MethodDelegate<Action<TOwner>>(method);
            }
            catch (Exception error)
            {
                Plugin.Log.LogWarning($"Couldn't call {typeof(TOwner).Name}.{name}: {error.Message}");
                return null;
            }

            Plugin.Log.LogWarning($"{typeof(TOwner).Name}.{name} wasn't found; " +
                                  "the part of the mod that uses it is off.");
            return null;
        }
    }
}
